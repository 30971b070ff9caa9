/*
 * Generic callback whose onResult receives a result of type R, which must implement Result.
 */
using UnityEngine;


namespace Com.Google.Android.Gms.Common.Api
{
    public interface ResultCallback<R>
        where R : Com.Google.Android.Gms.Common.Api.Result
    {
        #region Methods
        void onResult(R arg_Result_1);
        #endregion
    }
}
