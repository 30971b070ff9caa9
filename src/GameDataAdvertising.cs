/*
 * Keeps the advert reward counters and flags in memory and hands them to the save game through the
 * Load and Save pair its constructor registers with GameData. Free revives and free patrols each
 * pair a use count with a window start time. The first use of a window stamps the start, and each
 * use requests a save. The count drops back to zero only when an availability check finds the
 * window elapsed. All times come from PTAntiCheatTime's device UTC clock.
 */
using System;

/// <summary>
/// The player's use of advert rewards: free revives and free patrols handed out per time window
/// (AdvertisingData sets how many and how long), the ad-funded free salvage, the free soft currency
/// video, offerwall visits and successes, and the developer ad settings. Kept in the save game.
/// </summary>
public class GameDataAdvertising
{
	private int m_offerwallVisits;
	private int m_offerwallSuccesses;
	private bool m_isDebug;
	private string m_debugAdProvider = string.Empty;
	/// <summary>
	/// Starts true, matching the Load default, so a fresh save offers the free salvage.
	/// </summary>
	private bool m_freeSalvageAvailable = true;
	/// <summary>
	/// MinValue until SetFreeSoftCurrencyTime stamps a claim.
	/// </summary>
	private DateTime m_freeSoftCurrencyTime = DateTime.MinValue;

	/// <summary>
	/// Uses counted in the current window; the matching start time means something only while this
	/// count is above zero.
	/// </summary>
	private int m_usedFreeRevives;
	private DateTime m_freeRevivesWindowStart = DateTime.MinValue;
	private int m_usedFreePatrols;
	private DateTime m_freePatrolsWindowStart = DateTime.MinValue;

	/// <summary>
	/// Hooks Load and Save into GameData, so the GameData instance must exist before this object is
	/// built.
	/// </summary>
	public GameDataAdvertising()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	#region Offerwall
	public int GetOfferwallVisitsCount()
	{
		return m_offerwallVisits;
	}

	public void IncrementOfferwallVisitsCount()
	{
		m_offerwallVisits++;
	}

	public int GetOfferwallSuccessCount()
	{
		return m_offerwallSuccesses;
	}

	public void IncrementOfferwallSuccessCount()
	{
		m_offerwallSuccesses++;
	}
	#endregion

	#region Free rewards
	public bool IsFreeSalvageAvailable()
	{
		return m_freeSalvageAvailable;
	}

	public void SetFreeSalvageAvailable(bool available)
	{
		m_freeSalvageAvailable = available;
	}

	public void SetFreeSoftCurrencyTime()
	{
		m_freeSoftCurrencyTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
	}

	/// <summary>
	/// ReviveAmount free revives in every ReviveHours window, the window starting at the first one
	/// used.
	/// </summary>
	public bool IsFreeReviveAvailable()
	{
		// Clears an expired count before comparing. Example: with ReviveHours 24 and ReviveAmount
		// 2, a window begun at 10:00 has both revives used; a check at 10:00 the next day resets
		// the count to 0 and returns true.
		UpdateWindow(ref m_freeRevivesWindowStart, ref m_usedFreeRevives, AdvertisingData.Get().ReviveHours);
		return m_usedFreeRevives < AdvertisingData.Get().ReviveAmount;
	}

	public TimeSpan GetFreeRevivesLeftTime()
	{
		// Zero once the window has elapsed, which includes a window never started (MinValue).
		return GetWindowTimeLeft(m_freeRevivesWindowStart, AdvertisingData.Get().ReviveHours);
	}

	public void IncrementUsedFreeReviveCounter()
	{
		// Stamping must come before the increment, since it tests for a zero count. A count left
		// over from an expired window is cleared only by an earlier IsFreeReviveAvailable call.
		StartWindowIfUnused(ref m_freeRevivesWindowStart, m_usedFreeRevives);
		m_usedFreeRevives++;
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// PatrolsPerDay free patrol rescans in every day, the day starting at the first one used.
	/// </summary>
	public bool IsFreePatrolAvailable()
	{
		// Patrols use a fixed 24-hour window rather than a configured length.
		UpdateWindow(ref m_freePatrolsWindowStart, ref m_usedFreePatrols, 24);
		return m_usedFreePatrols < AdvertisingData.Get().PatrolsPerDay;
	}

	public TimeSpan GetFreePatrolsLeftTime()
	{
		return GetWindowTimeLeft(m_freePatrolsWindowStart, 24);
	}

	public void IncrementUsedFreePatrolsCounter()
	{
		StartWindowIfUnused(ref m_freePatrolsWindowStart, m_usedFreePatrols);
		m_usedFreePatrols++;
		GameData.GetInstance().RequestSaveGame();
	}

	private static void UpdateWindow(ref DateTime windowStart, ref int used, int windowHours)
	{
		// The reset is inclusive at the boundary, and a device clock set earlier than the start
		// keeps the count.
		if (used > 0 && PTAntiCheatTime.GetDeviceDateTimeUTC() >= windowStart.AddHours(windowHours))
		{
			used = 0;
		}
	}

	private static void StartWindowIfUnused(ref DateTime windowStart, int used)
	{
		if (used == 0)
		{
			windowStart = PTAntiCheatTime.GetDeviceDateTimeUTC();
		}
	}

	private static TimeSpan GetWindowTimeLeft(DateTime windowStart, int windowHours)
	{
		TimeSpan left = windowStart.AddHours(windowHours) - PTAntiCheatTime.GetDeviceDateTimeUTC();
		return left > TimeSpan.Zero ? left : TimeSpan.Zero;
	}
	#endregion

	#region Developer settings
	public bool IsDebug()
	{
		return m_isDebug;
	}

	public void SetIsDebug(bool isDebug)
	{
		m_isDebug = isDebug;
	}

	public void SetDebugAdProvider(string adProvider)
	{
		m_debugAdProvider = adProvider;
	}
	#endregion

	#region Save and load
	/// <summary>
	/// Missing keys fall back to the same defaults the fields start with, so a save without these
	/// entries loads them as fresh values.
	/// </summary>
	public void Load(RenleRen kvs)
	{
		m_offerwallVisits = kvs.GetInt("Adverts.OfferwallVisits", 0);
		m_offerwallSuccesses = kvs.GetInt("Adverts.OfferwallSuccesses", 0);
		m_isDebug = kvs.GetBool("Adverts.Debug", false);
		m_debugAdProvider = kvs.GetString("Adverts.DebugProvider", string.Empty);
		m_freeSalvageAvailable = kvs.GetBool("Adverts.FreeSalvage", true);
		m_freeSoftCurrencyTime = kvs.GetDateTime("Adverts.FreeSoftCurrencyTime", DateTime.MinValue);
		m_usedFreeRevives = kvs.GetInt("Adverts.FreeRevivesUsed", 0);
		m_freeRevivesWindowStart = kvs.GetDateTime("Adverts.FreeRevivesStart", DateTime.MinValue);
		m_usedFreePatrols = kvs.GetInt("Adverts.FreePatrolsUsed", 0);
		m_freePatrolsWindowStart = kvs.GetDateTime("Adverts.FreePatrolsStart", DateTime.MinValue);
	}

	public void Save(RenleRen kvs)
	{
		kvs.SetInt("Adverts.OfferwallVisits", m_offerwallVisits);
		kvs.SetInt("Adverts.OfferwallSuccesses", m_offerwallSuccesses);
		kvs.SetBool("Adverts.Debug", m_isDebug);
		kvs.SetString("Adverts.DebugProvider", m_debugAdProvider);
		kvs.SetBool("Adverts.FreeSalvage", m_freeSalvageAvailable);
		kvs.SetDateTime("Adverts.FreeSoftCurrencyTime", m_freeSoftCurrencyTime);
		kvs.SetInt("Adverts.FreeRevivesUsed", m_usedFreeRevives);
		kvs.SetDateTime("Adverts.FreeRevivesStart", m_freeRevivesWindowStart);
		kvs.SetInt("Adverts.FreePatrolsUsed", m_usedFreePatrols);
		kvs.SetDateTime("Adverts.FreePatrolsStart", m_freePatrolsWindowStart);
	}
	#endregion
}
