/*
 * Result interface that adds getPlayerStats on top of the Status every Result reports.
 */
using UnityEngine;


namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        #region Methods
        PlayerStats getPlayerStats();
        #endregion
    }
}
