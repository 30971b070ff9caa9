/*
 * Stats interface whose loadPlayerStats takes an API client and a bool and returns a PendingResult
 * wrapping the player stats result.
 */
using UnityEngine;


namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        #region Methods
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1
            , bool arg_bool_2);
        #endregion
    }
}
