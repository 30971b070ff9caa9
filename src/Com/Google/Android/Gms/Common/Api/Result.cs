/*
 * Interface for any result that can report its Status through getStatus.
 */
using UnityEngine;


namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        #region Methods
        Status getStatus();
        #endregion
    }
}
