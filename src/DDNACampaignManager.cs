/*
 * Keeps a table of A/B-tested server variables with local defaults and a table of server-driven
 * timed events, and updates both from DeltaDNA engagement (decision point) requests. The lifecycle
 * entry points OnBoot, OnEnterLoadingScreen and OnResumeApp fire groups of decision points through
 * DecisionPointHit. DecisionPointHit sends a request only when the SDK has started and the
 * analytics service reports Available. A response carrying "heading" and "message" is parsed as
 * TSON into sale, kill-switch or timed-event actions. A response carrying "parameters" overwrites
 * matching server variables and can notify a caller's handler. Init must run first, because both
 * tables start empty and responses for unknown keys are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using DeltaDNA;

public class DDNACampaignManager  {

    /// <summary>
    /// Each name is sent unchanged as the engagement's decision point name via ToString, so
    /// renaming a member changes which server decision point is queried.
    /// </summary>
    public enum DecisionPoints
    {
        RefreshIAPs,
        RefreshStarterPackPrice,
        RefreshShopUILayout,
        RefreshBroadSale,
        RefreshTargetedSale,
        RefreshSalesKillSwitch,
        RefreshTimedEvents,
        RefreshTimedEventKillSwitch,
        RefreshFrontEndInterstitial,
        RefreshSaveGameMigrationPhase,
        Example1,
        Example2,
    };

    /// <summary>
    /// Names are matched case-insensitively against the keys of a "parameters" response and are
    /// also given to each ServerVariable as its name, so a member must spell the server's parameter
    /// key.
    /// </summary>
    public enum ServerVarTypes
    {
        currencyIAPSet,
        shopLayoutCurrencies,
        shopLayoutTopLevel,
        starterPackPriceGroup,
        showHomeInterstitial,

        reloadRate_example,
        string_example,

        saveGameMigrationPhase,
    };

    /// <summary>
    /// Matched case-insensitively against the "eventname" value of a timed-event message; an event
    /// name not listed here leaves the message ignored.
    /// </summary>
    public enum TimedEventTypes
    {
        GWPhotoComp,
        GWPhotoCompAR,
    };
	
	private static PTModuleLog s_Log = PTModuleLog.Create( "CampaignManager" );
    private static DDNACampaignManager s_instance = null;
	
	/// <summary>
	/// The only layout TryParseDateTime accepts for a timed event's "enddate"; parsing uses the
	/// invariant culture so device locale settings cannot change the result.
	/// </summary>
	public const string c_dateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// Replaced by Init; until then it is empty, so GetServerVariableOrFallback returns default(T)
    /// and every received parameter is logged as unhandled.
    /// </summary>
    private Dictionary<ServerVarTypes, ServerVariable> m_serverVarsDict = new Dictionary<ServerVarTypes, ServerVariable>();
    /// <summary>
    /// Only events registered here can be started by messages, expired by RefreshTimedEvents or
    /// ended by the kill switch.
    /// </summary>
    private Dictionary<TimedEventTypes, ServerTimedEvent> m_timedEventsDict = new Dictionary<TimedEventTypes, ServerTimedEvent>();


    /// <summary>
    /// Holds a readable summary of the most recent non-empty parameters response; the initial text
    /// stays until one arrives.
    /// </summary>
    private string DEV_ABTestingLog = "No Decision Point responses received this session. Maybe we haven't queried any, maybe there's no active A/B tests, or maybe we got left in the control group.";


    public DDNACampaignManager()
    {

    }

    /// <summary>
    /// Creates the shared instance on first call and hands back that same object on every later
    /// call.
    /// </summary>
    public static DDNACampaignManager GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new DDNACampaignManager();
        }
        return s_instance;
    }

    public void Init()
    {
        // Initialize ABTest server variables.

        try
        {
            #region currencyIAPSet
            // Entries are collected in a local dictionary and assigned at the end, so if any
            // constructor or Add throws, the empty catch swallows it and m_serverVarsDict keeps
            // its previous contents rather than a partial set.
            var varSet = new Dictionary<ServerVarTypes,ServerVariable>();


            // Each entry pairs a name with the local default used until the server sends a value;
            // the third argument chooses where the value is saved.
            varSet.Add(ServerVarTypes.currencyIAPSet,
                       new ServerVariable(ServerVarTypes.currencyIAPSet.ToString(),
                                          FreebladeIAPs.CurrencyIAPSets.GroupA,
                                          ServerVariable.SaveDestination.SaveData));

            #endregion currencyIAPSet

            #region shopLayoutCurrencies
            varSet.Add(ServerVarTypes.shopLayoutCurrencies,
                       new ServerVariable(ServerVarTypes.shopLayoutCurrencies.ToString(),
                                          UIScreen_ShopPackDetails.ShopLayoutModes.StandardScroll,
                                          ServerVariable.SaveDestination.SaveData));
            #endregion shopLayoutCurrencies

            #region starterPackPriceGroup
            varSet.Add(ServerVarTypes.starterPackPriceGroup,
                       new ServerVariable(ServerVarTypes.starterPackPriceGroup.ToString(),
                                          FreebladeIAPs.StarterPackPriceSets.GroupA,
                                          ServerVariable.SaveDestination.SaveData));

            #endregion starterPackPriceGroup

            #region showHomeInterstitial
            varSet.Add(ServerVarTypes.showHomeInterstitial,
                       new ServerVariable(ServerVarTypes.showHomeInterstitial.ToString(),
                                          false,
                                          ServerVariable.SaveDestination.SaveData));

            #endregion showHomeInterstitial

            #region reloadRate_example
            varSet.Add(ServerVarTypes.reloadRate_example,
                       new ServerVariable(ServerVarTypes.reloadRate_example.ToString(),
                                          1,
                                          ServerVariable.SaveDestination.SaveData));
            #endregion reloadRate_example

            #region string_example
            varSet.Add(ServerVarTypes.string_example,
                       new ServerVariable(ServerVarTypes.string_example.ToString(),
                                          "default",
                                          ServerVariable.SaveDestination.SaveData));
            #endregion string_example

            #region saveGameMigrationPhase
            // Unlike the other entries, this value is saved to PlayerPrefs instead of SaveData.
            varSet.Add(ServerVarTypes.saveGameMigrationPhase,
                       new ServerVariable(ServerVarTypes.saveGameMigrationPhase.ToString(),
                                          PTCloudFileMigration.MigrationPhase.NotEnrolled,
                                          ServerVariable.SaveDestination.PlayerPrefs));
            #endregion saveGameMigrationPhase

            m_serverVarsDict = varSet;
        }
        catch (Exception)
        {
        }

        // Initialize Timed Events handlers.
        try
        {
            // Same build-then-assign pattern: a failure while adding leaves the previous event
            // table in place.
            var timedEventsSet = new Dictionary<TimedEventTypes, ServerTimedEvent>();

            #region GWPhotoComp
            timedEventsSet.Add(TimedEventTypes.GWPhotoComp,
                               new ServerTimedEvent(TimedEventTypes.GWPhotoComp.ToString()));
            #endregion GWPhotoComp

            #region GWPhotoCompAR
            timedEventsSet.Add(TimedEventTypes.GWPhotoCompAR,
                               new ServerTimedEvent(TimedEventTypes.GWPhotoCompAR.ToString()));
            #endregion GWPhotoCompAR

            m_timedEventsDict = timedEventsSet;
        }
        catch (Exception)
        {
        }

        // Initiate other related modules.
        IAPSaleManager.GetInstance().Init();
    }

    /// <summary>
    /// Returns the value of a server variable as an actual type (e.g. GetServerVariableOrFallback&lt;Boolean&gt;(dnaVariable)).
    /// Handles the parsing under the hood, and returns default(T) if the variable is not known.
    /// </summary>
    /// <typeparam name="T">The type you want the server variable value to be.</typeparam>
    /// <param name="serverVariable"></param>
    /// <returns>The value as an instance of class T.</returns>
    public T GetServerVariableOrFallback<T>(ServerVarTypes serverVariable) where T : IConvertible
    {
        // default(T) is the fallback for a variable missing from the table: false for bool, 0 for
        // int, null for string.
        T returnVar = default(T);
        if (m_serverVarsDict.ContainsKey(serverVariable))
        {
            ServerVariable castedServerVariable = m_serverVarsDict[serverVariable];
            castedServerVariable.GetValueAsType<T>(ref returnVar);
        }
        else
        {
        }

        return returnVar;

    }

    /// <summary>
    /// Convenience overloads that discard the remaining time and the attached string.
    /// </summary>
    public bool IsServerTimedEventActive(TimedEventTypes timedEventType)
    {
        TimeSpan tsRet;
        return IsServerTimedEventActive(timedEventType, out tsRet);
    }
    public bool IsServerTimedEventActive(TimedEventTypes timedEventType, out TimeSpan timeRemaining)
    {
        string strRet;
        return IsServerTimedEventActive(timedEventType, out timeRemaining, out strRet);
    }

    /// <summary>
    /// Determines if a timed event is active, and returns the time remaining, and a string value if useful.
    /// </summary>
    /// <param name="timedEventType">The timedevent you want to check about.</param>
    /// <param name="timeRemaining">The time remaining before this event ends.</param>
    /// <param name="stringValue">A string value that the backend attached to this event, if any.</param>
    /// <returns></returns>
    public bool IsServerTimedEventActive(TimedEventTypes timedEventType, out TimeSpan timeRemaining, out string stringValue)
    {
        // Values handed back for an event type not in the table, together with a false result.
        timeRemaining = TimeSpan.MinValue;
        stringValue = string.Empty;
        
        if (m_timedEventsDict.ContainsKey(timedEventType))
        {
            ServerTimedEvent theEvent = m_timedEventsDict[timedEventType];
            timeRemaining = theEvent.TimeRemaining;
            theEvent.GetValueAsType<string>(ref stringValue);
            // Remaining time and the attached string are copied even when the event is inactive,
            // so callers should check the return value first.
            return theEvent.EventIsActive;
        }
        return false;
    }
	
    /// <summary>
    /// Driven by the server's kill-events heading; ends every registered event regardless of its
    /// remaining time.
    /// </summary>
    public void KillAllTimedEvents()
    {
        foreach (KeyValuePair<TimedEventTypes, ServerTimedEvent> pair in m_timedEventsDict)
        {
            pair.Value.EndEventNow();
        }
    }
	/// <summary>
	/// Ends each event whose remaining time is zero or negative: a TimeRemaining of 0 or -5 seconds
	/// ends it, while 0.5 seconds leaves it running.
	/// </summary>
	public void RefreshTimedEvents()
    {
        foreach (KeyValuePair<TimedEventTypes, ServerTimedEvent> pair in m_timedEventsDict)
        {
            if (pair.Value.TimeRemaining.TotalSeconds <= 0.0)
            {
                pair.Value.EndEventNow();
            }
        }
    }

    public void DEBUG_GenFakeGWPhotoEvent()
    {
    }
    /// <summary>
    /// Boot runs all three groups. The loading screen skips the shop layout refresh. Resume skips
    /// the IAP set, both kill switches and the interstitial.
    /// </summary>
    public void OnBoot()
    {
        OnBootOrEnterLoadingScreen();
        OnBootOrResumeGame();
        OnBootLoadOrResume();
    }
    public void OnEnterLoadingScreen()
    {
        OnBootOrEnterLoadingScreen();
        OnBootLoadOrResume();
    }
    public void OnResumeApp()
    {
        OnBootOrResumeGame();
        OnBootLoadOrResume();
    }
    /// <summary>
    /// Queries the save-migration decision point; varChangeHandler runs only if the response
    /// carries "parameters" and no "heading".
    /// </summary>
    public void OnRequestLoadCloudFile( Action<bool, ServerVariable> varChangeHandler = null )
    {
        DecisionPointHit(DecisionPoints.RefreshSaveGameMigrationPhase,  null, varChangeHandler);
    }

    /// <summary>
    /// Requests only the timed-event decision point, without first ending expired events as
    /// OnBootLoadOrResume does.
    /// </summary>
    public void DEV_DeveloperRefresh()
    {
        DecisionPointHit( DecisionPoints.RefreshTimedEvents );
    }
	
    #region OnBoot_ResumeApp_Load_DecisionPointHits

    private void OnBootOrEnterLoadingScreen()
    {
        DecisionPointHit(DecisionPoints.RefreshIAPs);
        DecisionPointHit(DecisionPoints.RefreshSalesKillSwitch);
        DecisionPointHit(DecisionPoints.RefreshTimedEventKillSwitch);
        DecisionPointHit(DecisionPoints.RefreshFrontEndInterstitial);
    }

    private void OnBootOrResumeGame()
    {
        DecisionPointHit(DecisionPoints.RefreshShopUILayout);
    }

    private void OnBootLoadOrResume()
    {
        DecisionPointHit(DecisionPoints.RefreshBroadSale);
        DecisionPointHit(DecisionPoints.RefreshTargetedSale);
        DecisionPointHit(DecisionPoints.RefreshStarterPackPrice);
        // Events with no time left are ended before the request, because ProcessTimedEventMessage
        // ignores a schedule for any event that still reports active.
        RefreshTimedEvents(); // need this b/c of the current game loop.
        DecisionPointHit(DecisionPoints.RefreshTimedEvents);
    }

    #endregion OnBoot_ResumeApp_Load_DecisionPointHits

    public void Example_DecisionPointWithHandler(Action<bool, ServerVariable>  handler)
    {
        // The handler is told whether reloadRate_example's stored value changed as a result of
        // this response.
        DecisionPointHit(DecisionPoints.Example1, null, handler, ServerVarTypes.reloadRate_example);
    }

    public void Example_DecisionPointWithParams(Dictionary<string, object> paramsToSend)
    {
        // Each key/value pair is attached to the engagement as a request parameter.
        DecisionPointHit(DecisionPoints.Example2, paramsToSend);
    }

    #region Core DP Hitting

    private void DecisionPointHit(DecisionPoints dp, 
                                  Dictionary<string, object> sendParams = null,
                                  Action<bool, ServerVariable> varChangeHandler = null,
                                  ServerVarTypes? variableToHandleChange = null)
    {
        // Returns without queuing anything when the SDK has not started, and no handler is called
        // in that case.
        if (!DDNA.Instance.HasStarted)
        {

            return;
        }
   
        if(Analytics.GetCastedInstance().GetAnalyticsServiceState( Analytics.AnalyticsSystems.ddna ) == Analytics.BlockedState.Available)
        {
            
            DeltaDNA.Engagement engagement = new DeltaDNA.Engagement(dp.ToString());
            if (sendParams != null)
            {
                foreach (KeyValuePair<string, object> pair in sendParams)
                {
                    engagement.AddParam(pair.Key, pair.Value);
                }
            }
        
            
            // The callback runs when the SDK delivers a response; a null response calls nothing. A
            // "heading" key takes precedence, so "parameters" are read only when no heading is
            // present.
            DDNA.Instance.RequestEngagement(engagement, (response) =>
            {
                // Parse out the params.
                if (response != null)
                {
                    // Compared case-insensitively to "true"; the flag only affects the debug log
                    // text.
                    bool responseIsFromCache = response.ContainsKey("isCachedResponse") && response["isCachedResponse"].ToString().ToLower() == "true";

                    if (response != null && response.ContainsKey("heading"))
                    {
                        // This damn API returns a single TSON field as "heading", rather than a message.... TSON parser has hangups, so parse qs out manually.
                        // Due to a Java limitation there will always be another field passed (called "message") but it may be empty. 
                        string heading = response["heading"].ToString().ToLower();
                        // A missing "message" becomes empty, which the sale and event branches
                        // treat as nothing to do.
                        string message = response.ContainsKey("message") ? response["message"].ToString() : String.Empty;
                        ProcessMessageResponse(heading, message);
                    }
                    else if (response != null && response.ContainsKey("parameters"))
                    {
                        // Assumes the SDK delivers parameters as a Dictionary<string, object>.
                        Dictionary<string, object> receivedParams = (Dictionary<string, object>)response["parameters"];
                        ProcessParamsResponse(dp.ToString(), receivedParams, responseIsFromCache, varChangeHandler, variableToHandleChange);
                    }
                }
                else
                {
                    // We don't want to call the var update handler if it has nothing to do.
                }
            });
        }
    }

    private void ProcessMessageResponse(string heading, string message)
    {
        heading = heading.ToLower();
        // Lowercasing the message means every TSON key and value arrives lowercase, hence the
        // lowercase keys such as "eventname" and the ToUpper on mission IDs later. The kill tests
        // come before the plain tests because "kill sales" also contains "sale". A heading of
        // "kill sale" lacks "sales", so it reaches the sale branch instead.
        message = message.ToLower();

        // If we get more than a few heading responses, it would pay to swap this out for something smarter.
        if (heading.Contains("kill") && heading.Contains("sales"))
        {
            IAPSaleManager.GetInstance().KillAllSales();
        }
        else if (heading.Contains("sale"))
        {
            if (!String.IsNullOrEmpty(message))
            {
                Dictionary<string, string> sameParams;
                // Sale parameters are forwarded only when the whole message parsed without error;
                // one bad line drops all of them.
                if (TryParseTSON(message, out sameParams))
                {
                    IAPSaleManager.GetInstance().ProcessSaleParams(sameParams);
                }
            }
            else
            {
            }
        }
        else if (heading.Contains("kill") && heading.Contains("events"))
        {
            KillAllTimedEvents();
        }
        else if (heading.Contains("event"))
        {
            if (!String.IsNullOrEmpty(message))
            {
                ProcessTimedEventMessage(message);
            }
            else
            {
            }
        }
        else
        {
        }

    }

    /// <summary>
    /// varChangeHandler is called after every parameters response, even an empty one. It receives
    /// (false, null) unless the watched variable appeared in this response.
    /// </summary>
    private void ProcessParamsResponse(string decisionPoinName, 
                                       Dictionary<string, object> receivedParams, 
                                       bool responseIsFromCache,
                                       Action<bool, ServerVariable> varChangeHandler,
                                       ServerVarTypes? variableToHandleChange)
    {
        bool handlerVarChanged = false;
        ServerVariable handlerVarAfterChange = null;
        if (receivedParams.Count == 0)
        {
        }
        else
        {
            // Build DEBUG string for commit log of what is going on. Stops them from asking every other day.
            DEV_ABTestingLog = DateTime.Now.ToString() + " Name: " + decisionPoinName.ToString();
            // The log line records the decision point, the response source, then each key and
            // value in order.
            DEV_ABTestingLog += responseIsFromCache ? " (response from cache)" : " (response from server)";
            DEV_ABTestingLog += "\nParams: { ";

            foreach (KeyValuePair<string, object> paramPair in receivedParams)
            {
                DEV_ABTestingLog += "{" + paramPair.Key + ", " + paramPair.Value.ToString();

                string varName = paramPair.Key;
                try
                {
                    // ignoreCase lets a key like "currencyiapset" match currencyIAPSet. A key with
                    // no enum member throws, and so does a member absent from m_serverVarsDict or
                    // a value SetValueFromObject rejects. Each of these lands in the catch, which
                    // tags the key unhandled and continues with the next parameter.
                    ServerVarTypes serverVar = (ServerVarTypes)Enum.Parse(typeof(ServerVarTypes), varName, true);
                    string oldValue = m_serverVarsDict[serverVar].CurrentValue;
                    m_serverVarsDict[serverVar].SetValueFromObject(paramPair.Value);
                    // Check if we want to handle a var change and this is the var we want to check.
                    if ((variableToHandleChange.HasValue) && variableToHandleChange.Value == serverVar)
                    {
                        handlerVarAfterChange = m_serverVarsDict[serverVar];
                        // Change is measured on the CurrentValue strings. Example:
                        // reloadRate_example holds "1" and the server sends 2, so CurrentValue
                        // becomes "2" and the result is true. If the server sends 1 again, the
                        // result is false, but the handler still receives the variable.
                        handlerVarChanged = !String.Equals(oldValue,m_serverVarsDict[serverVar].CurrentValue);
                    }
                }
                catch
                {
                    DEV_ABTestingLog += " <#FF6666>(unhandled)</color>";
                }
                DEV_ABTestingLog += "}, ";
            }
            DEV_ABTestingLog += " }";
        }

        if (varChangeHandler != null)
        {
            varChangeHandler(handlerVarChanged, handlerVarAfterChange);
        }
        
    }

    private void ProcessTimedEventMessage(string timedEventMessage)
    {
        Dictionary<string, string> eventParams;
        // A message with any line that fails to parse is ignored entirely, even if some pairs were
        // read.
        if (TryParseTSON(timedEventMessage, out eventParams))
        {
            bool logError = false;

            ServerTimedEvent theEvent = null;

            if (eventParams.ContainsKey("eventname"))
            {
                string eventName = eventParams["eventname"];
                try
                {
                    // The message was lowercased earlier, so a name like "gwphotocomp" relies on
                    // ignoreCase to match GWPhotoComp.
                    TimedEventTypes eventType = (TimedEventTypes)Enum.Parse(typeof(TimedEventTypes), eventName, true);
                    theEvent = m_timedEventsDict[eventType];
                }
                catch
                {
                    logError = true;
                }
            }
            else
            {
                logError = true;
            }

            // An active event keeps its current end time; a new schedule is applied only once the
            // event is inactive.
            if (theEvent == null || theEvent.EventIsActive)
            {
                // Unknown event, or we're already reporting it... ignore.
            }
            else
            {

                // Set end time
                if (eventParams.ContainsKey("enddate"))
                {
                    string endDateString = eventParams["enddate"];
                    DateTime endTime;
                    // Uses the c_dateFormat layout; a string that does not match leaves the event
                    // without a new end time.
                    if (TryParseDateTime(endDateString, out endTime))
                    {
                        // Compares against the anti-cheat UTC clock; an end time already reached
                        // is not applied, so the event stays inactive.
                        if (PTAntiCheatTime.GetDeviceDateTimeUTC() >= endTime)
                        {
                            // It's already over. Nothing to do!
                        }
                        else
                        {
                            // Setting a future end time is what starts the event, as far as this
                            // method is concerned.
                            theEvent.SetEndTimeUTC(endTime);
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    logError = true;
                }

               

                // Mission gating runs after the end time is set, so a locked mission ends an event
                // that was just scheduled.
                if (eventParams.ContainsKey("unlockmission"))
                {

                    // ToUpper restores the case lost when the message was lowercased; an ID
                    // GetLevelByID cannot find leaves the event as scheduled.
                    string levelID = eventParams["unlockmission"].ToUpper();
                    GameDataLevel unlockLevel = GameData.GetInstance().GetLevelByID(levelID);
                    if (unlockLevel != null)
                    {
                        if (!unlockLevel.GetUnlocked())
                        {
                            // Kill the event until the next refresh if the level is still locked.
                            theEvent.EndEventNow();
                        }
                        else
                        {
                            // Leave the event alone.
                        }
                    }
                    else
                    {
                    }
                }

            }

            if (logError)
            {
            }
        }
    }

    #endregion Core DP Hitting

    #region Generic Helpers

	/// <summary>
	/// Utility function to parse TSON parameters style from Decision Point responses.
	/// This does liberal parsing (will ignore bad lines) so make sure to log quality reports if the
	/// output is odd.
	/// </summary>
	/// <param name="tsonString">String in TSON format</param>
	/// <param name="outParsedDict">out parameter for where the string is parsed into.</param>
	/// <returns>true if no errors occured during parsing.</returns>
	public static bool TryParseTSON(string tsonString, out Dictionary<string, string> outParsedDict)
	{
			Dictionary < string, string> retDict = new Dictionary<string, string>();
			bool returnedCleanly = false;

			try
			{
				// Lines split on "\n" only; a trailing "\r" from "\r\n" input is removed by the
				// Trim calls below. A null input throws here and is caught, returning false with
				// an empty dictionary.
				string[] tsonLines = tsonString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
				if (tsonLines.Length > 0)
				{
					for (int i = 0; i < tsonLines.Length; i++)
					{
						if (tsonLines[i].Trim() != string.Empty)
						{
							// Splits at the first colon only, so "a:b:c" gives key "a" and value
							// "b:c". Because empty parts are removed, "key:" or ":value" yields
							// one element and counts as an error.
							string[] tsonKeyValue = tsonLines[i].Split(new char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);

							if (tsonKeyValue.Length == 2)
							{
								tsonKeyValue[0] = tsonKeyValue[0].Trim();
								tsonKeyValue[1] = tsonKeyValue[1].Trim();

								// A repeated key makes Add throw. The catch then stops parsing, so
								// later lines are lost and the result is false.
								retDict.Add(tsonKeyValue[0], tsonKeyValue[1]);
							}
							else
							{
								// The bad line is skipped and parsing continues, but the whole
								// parse is reported as failed.
								returnedCleanly = true;

							}
						}
					}
				}
			}
			catch (Exception)
			{
				returnedCleanly = true;
			}

			outParsedDict = retDict;
			// Returns true only when no line was malformed and nothing threw; outParsedDict is
			// always assigned, even on failure.
			return !returnedCleanly;
	}

	public static bool TryParseDateTime(string dateTimeString, out DateTime outDateTime)
	{
		// Requires the exact c_dateFormat layout with the invariant culture; any other layout
		// returns false.
		return DateTime.TryParseExact(dateTimeString, c_dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out outDateTime);
	}

    #endregion Generic Helpers




    /// <summary>
    /// A string to be handed off to the developer commit log.
    /// </summary>
    /// <returns>a debug string describing active campaign information.</returns>
    public string DEBUG_GetLog()
    {
        string ret = string.Empty;

        return ret;
    }

    
}
