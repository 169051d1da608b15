/*
 * Collects gameplay and program events and sends them as form posts to a remote analytics
 * endpoint, using coroutines run on one live component instance. Each static Report method builds
 * a dictionary that maps EventProperty to a value and passes it to PerformPost. PerformPost adds
 * screen, device, OS, version, IP and time fields, serializes the properties as JSON, and then
 * either posts the form through PerformRawPost, queues it while consent is pending, or drops it.
 * SetAllowedToReport sends or discards that queue, and on consent it reports the previous
 * session's exit that OnApplicationQuit stored in PlayerPrefs. Race runs follow a separate path:
 * positions are buffered per user, delta-encoded into a dot-separated string, kept locally as a
 * best path when faster, and posted with the race stats; decodePlayerPath reverses the encoding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Unity component whose live instance runs every coroutine. Most static Report methods skip the
/// post when instance is null, so events raised before Start runs are lost rather than queued.
/// </summary>
public class AnalyticsReporter : MonoBehaviour {
	/// <summary>
	/// Consent state checked when each form is built: PendingQuestion queues forms, Yes sends them,
	/// and No discards them unless a call forces reporting or the menu model is online.
	/// </summary>
	public enum AllowedToReport {
		PendingQuestion,
		Yes,
		No
	}
	/// <summary>
	/// The ToString of each value is sent as the event_type field, so renaming a member changes
	/// what the server receives.
	/// </summary>
	public enum EventName {
		ProgramInstalled,
		ProgramStarted,
		ProgramExit,
		MatchStarted,
		MatchEnded,
		ErrorOccurred,
		NetworkSessionCreated,
		NetworkSessionJoined,
		LevelLoaded,
        ClientLoginFailed,
        ClientLoginSucceeded,
        ClientLoginTimeout,
        ViewedCreditsScreen,
        ReadCreditsScreen,
        RemoteUserKicked,
        PlayerControlsReset,
        RaceCompleted,
        RacePlayerPath
	}
	
	/// <summary>
	/// Member names become field keys in the posted data, either inside the event_properties JSON
	/// or directly as form fields for race paths, so renaming one changes the server-side key.
	/// </summary>
	public enum EventProperty {
		OnlinePlay,
		MatchId,
		LevelId,
		RemoteUserId,
		NrOfPlayers,
		
		Result,
		ShotsFired,
		MissilesFired,
		BombsDropped,
		MinesPlaces,
		FuelConsumed,
		ShieldLost,
		LivesLost,
		PixelsDestroyed,
		
		NetworkSessionId,
		
		ProgramTotalRunDuration,
		ProgramTotalGameCount,
		ProgramLaunchCounter,
		NetworkSessionCommentData,
		WhiteTeamNrOfPlayers,
		BlueTeamNrOfPlayers,
		
		ExceptionCount,
		
		RandomExceptionMessage,
		RandomExceptionStackTrace,
		MatchDuration,
		
		TotalProgramTimeRunning,
        UsernameHash,
        LoginRequestTime,
		
	    ResolutionX,
	    ResolutionY,
	    ResolutionXxY,
		
		// Race stats
		NewLocalRecord,
		TotalRaceTime,
		RaceLapTimes,
		PlayerPath,
	};
	
	/// <summary>
	/// Assigned in Start. Static callers use it to start coroutines, because coroutines need a
	/// running MonoBehaviour.
	/// </summary>
	public static AnalyticsReporter instance = null;
	
   	/// <summary>
   	/// Static, so the decision outlives scene loads. It starts as PendingQuestion, so unforced
   	/// events sent before the player answers are queued rather than posted or dropped.
   	/// </summary>
   	private static AllowedToReport allowedToReport = AllowedToReport.PendingQuestion;
	/// <summary>
	/// Forms waiting for a consent decision. It is emptied when consent becomes Yes, after copying
	/// to a send list, or when it becomes No.
	/// </summary>
	private static List<WWWForm> queuedReports = new List<WWWForm>();

    /// <summary>
    /// Subtracting this from DateTime.UtcNow gives the time since 1970-01-01. For example, 1.5 days
    /// after the epoch gives 129600000 milliseconds.
    /// </summary>
    private static System.DateTime unixEpoch = new DateTime(1970, 1, 1);
    /// <summary>
    /// Returns whole milliseconds, with the fraction truncated by the cast. OnApplicationQuit
    /// stores this value so the next session can report the exit.
    /// </summary>
    public static long CurrentUnixTime() {
        return (long)(DateTime.UtcNow - unixEpoch).TotalMilliseconds;
    }
	
	/// <summary>
	/// Counts every call to IncrementExceptionCount since the process started. AddExceptionInfo
	/// reads it but does not reset it, so reports carry a running total.
	/// </summary>
	private static int exceptionCount = 0;
	private static string exceptionMessage = null;
	private static string exceptionStackTrace = null;
	/// <summary>
	/// Keeps one sampled message and stack trace rather than every exception. The first one after a
	/// reset is always stored, and each later one replaces it with a one-in-ten chance.
	/// </summary>
	public static void IncrementExceptionCount(string logMessage, string stackTrace) {
		exceptionCount++;
		// UnityEngine.Random.value lies in the range 0 to 1, so the test passes about ten percent
		// of the time once a message is already held.
		if (exceptionMessage == null || UnityEngine.Random.value < 0.1f) {
			exceptionMessage = logMessage;
			exceptionStackTrace = stackTrace;
		}
	}
	
	/// <summary>
	/// Time.time recorded by ReportMatchStarted. ReportMatchEnded subtracts it to get the match
	/// duration, so it stays 0 before the first match start.
	/// </summary>
	private static float lastMatchStarted = 0;
	
	/// <summary>
	/// Registers this component as the instance, keeps it alive across scene loads, and sends the
	/// forced ProgramStarted event. Each call also increments the stored launch counter.
	/// </summary>
	void Start() {
		if (instance != null) {
			Debug.LogError("Only supposed to have a single AnalyticsReporter!");
			// Destroy removes the older component, not its GameObject. This runs before instance
			// is reassigned so that only the newest component is used for coroutines.
			Destroy (instance);
		}
		instance = this;
		// Without this, loading another scene would destroy the component and stop any coroutine
		// still posting.
		DontDestroyOnLoad(this);

		// Reported with forceReportAllowed set to true, so it is posted even while consent is
		// pending or refused.
		ReportProgramStarted();
	}

	/// <summary>
	/// The new state is stored even when instance is null. In that case the queue is left untouched
	/// until a later call finds an instance.
	/// </summary>
	public static void SetAllowedToReport(AllowedToReport newValue) {
		allowedToReport = newValue;

		if (instance != null) {
			if (allowedToReport == AllowedToReport.Yes) {
				// Copying before Clear gives the coroutine its own list to iterate. Clearing the
				// shared queue then cannot empty what is being sent.
				List<WWWForm> listToSend = new List<WWWForm>();
				listToSend.AddRange(queuedReports);
				queuedReports.Clear ();
				instance.StartCoroutine(instance.SendQueuedReports(listToSend));
				
				// can only do this after we know whether we're authorized to report to the prefs...
				CheckToReportProgramExitFromLastTime();
			}
			else if (allowedToReport == AllowedToReport.No) {
				// Forms queued while the question was pending are dropped for good once the player
				// says No.
				queuedReports.Clear ();
			}
			else {
				// no op... keep them queued
			}
		} 
	}
	
	/// <summary>
	/// Sends forms one at a time. Each waits 0.5 seconds and then for the previous post to finish,
	/// so four queued forms take at least 2 seconds.
	/// </summary>
	private IEnumerator SendQueuedReports(List<WWWForm> reportsToSend) {
		foreach (WWWForm queuedForm in reportsToSend) {
			yield return new WaitForSeconds(0.5f); // delay between consequetive game events being reported to server
			yield return StartCoroutine(instance.PerformRawPost(queuedForm));
		}
	}

	/// <summary>
	/// Runs only with consent. It stores the exit time and marks it unreported, so
	/// CheckToReportProgramExitFromLastTime can send it in the next session once consent is Yes.
	/// </summary>
	void OnApplicationQuit() {
		if (allowedToReport == AllowedToReport.Yes) {
			// save timestamp of when the app got closed. This way, we can estimate how long in total the 
			// app was actually open for
			
			// never got a chance to successfully report program exit
            long unixTime = CurrentUnixTime();
			PlayerPrefs.SetString(PlayerPrefsKeys.LastProgramExit, unixTime.ToString());
			PlayerPrefs.SetString(PlayerPrefsKeys.LastProgramExitReported, "false");
		}
	}
	
	/// <summary>
	/// Sends the stored exit only when the flag reads "false" in any letter case and a time string
	/// is present. On a fresh install, PlayerPrefs.GetString returns an empty string, so nothing is
	/// sent.
	/// </summary>
	private static void CheckToReportProgramExitFromLastTime() {
		string didReportExitFromLastTimeStr = PlayerPrefs.GetString(PlayerPrefsKeys.LastProgramExitReported);
		string lastTimeStr = PlayerPrefs.GetString(PlayerPrefsKeys.LastProgramExit);
		if (didReportExitFromLastTimeStr != null && didReportExitFromLastTimeStr.ToLowerInvariant().Equals("false") && lastTimeStr != null && lastTimeStr.Length > 0) {
			// report program exit
			
			// reset
			PlayerPrefs.SetString(PlayerPrefsKeys.LastProgramExit, "0");
			// The prefs are reset and saved before posting, so a second call in the same session,
			// or a crash during the post, does not report the same exit twice.
			PlayerPrefs.SetString(PlayerPrefsKeys.LastProgramExitReported, "true");
			PlayerPrefs.Save();
			
			// long.Parse throws if the stored text is not a number. The value becomes
			// timestampOverride, so the event carries the earlier session's exit time instead of
			// the current time.
			long timestamp = long.Parse(lastTimeStr);
			AnalyticsReporter.ReportProgramExit(timestamp);

			
		}
	}

    /// <summary>
    /// The dictionary is left empty, so only the common fields added by PerformPost are sent. It is
    /// not forced, so it waits for consent.
    /// </summary>
    public static void ReportProgramInstalled() {
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ProgramInstalled, eventProperties, false));
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt defaults to 0, so the first launch stores 1, and the third launch stores
    /// and reports 3. Saving at once keeps the count if the app later crashes.
    /// </summary>
    public static void ReportProgramStarted() {
        // update program launch count
        PlayerPrefs.SetInt(PlayerPrefsKeys.ProgramLaunchCounter, PlayerPrefs.GetInt(PlayerPrefsKeys.ProgramLaunchCounter, 0) + 1);
        PlayerPrefs.Save();
        
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.ProgramLaunchCounter, PlayerPrefs.GetInt(PlayerPrefsKeys.ProgramLaunchCounter, 0));

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ProgramStarted, eventProperties, true));
        }
    }
    
    /// <summary>
    /// Adds Time.time of the current session as whole seconds in string form, along with the launch
    /// counter. A non-zero timestampOverride replaces the "time" field in PerformPost.
    /// </summary>
    public static void ReportProgramExit(long timestampOverride) {
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.TotalProgramTimeRunning, ((long)Time.time).ToString());
        eventProperties.Add(EventProperty.ProgramLaunchCounter, PlayerPrefs.GetInt(PlayerPrefsKeys.ProgramLaunchCounter, 0));
        
        if (instance != null) {
			instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ProgramExit, eventProperties, false, timestampOverride));
        }
    }

    /// <summary>
    /// Uses the default arguments, so it is not forced and uses the current time.
    /// </summary>
    public static void ReportLevelLoaded(string levelId) {
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.LevelId, levelId);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.LevelLoaded, eventProperties));
        }
    }
    
    
    // network session
    public static void ReportNetworkSessionCreated(string networkSessionId, string networkSessionCommentData) {
        // Session id and comment data are sent as given. Dictionary.Add accepts null values here,
        // and the JSON serializer decides how they appear.
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.NetworkSessionId, networkSessionId);
        eventProperties.Add(EventProperty.NetworkSessionCommentData, networkSessionCommentData);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.NetworkSessionCreated, eventProperties));
        }
    }
    
    public static void ReportNetworkSessionJoined(string networkSessionId) {
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.NetworkSessionId, networkSessionId);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.NetworkSessionJoined, eventProperties));
        }
    }
    
    // match
    
    
    
    public static void ReportPlayerControlsReset() {
        Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.PlayerControlsReset, eventProperties));
        }
    }
    
    /// <summary>
    /// Besides the match setup, it attaches the exception count and sample gathered since the
    /// previous match report.
    /// </summary>
    public static void ReportMatchStarted(string matchId, string levelId, int nrOfPlayers, int whitePlayers, int bluePlayers) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.MatchId, matchId);
        eventProperties.Add(EventProperty.LevelId, levelId);
        eventProperties.Add(EventProperty.NrOfPlayers, nrOfPlayers);
        eventProperties.Add(EventProperty.WhiteTeamNrOfPlayers, whitePlayers);
        eventProperties.Add(EventProperty.BlueTeamNrOfPlayers, bluePlayers);
        
        // AddExceptionInfo fills the same dictionary and returns it. It also clears the sampled
        // message and trace.
        eventProperties = AddExceptionInfo(eventProperties);
        
        // Set before posting so ReportMatchEnded measures from this call.
        lastMatchStarted = Time.time;

        if (instance != null) {
			instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.MatchStarted, eventProperties));
        }
    }
    
    /// <summary>
    /// Position samples per user id, filled during a race and cleared after the path is reported or
    /// by ResetPlayerPositions. Each new list reserves room for 6000 samples.
    /// </summary>
    private static Dictionary<string, List<LevelPosition>> userIdToPath = new Dictionary<string, List<LevelPosition>>();
    public static void AddPlayerPosition(string userId, float x, float y, float heading, 
        float time) {
        // The first position for a user creates that user's list. Later calls append in call
        // order, which the encoder relies on as time order.
        if (!userIdToPath.ContainsKey(userId)) {
            userIdToPath[userId] = new List<LevelPosition>(6000);
        }
        
        userIdToPath[userId].Add(new LevelPosition(x, y, heading, time));
    }
    
    public static void ResetPlayerPositions() {
        userIdToPath.Clear();
    }
    
    /// <summary>
    /// Starts the encoding coroutine on instance.
    /// </summary>
    public static void ReportRacePlayerPath(string levelId, bool wasRecord, RaceResult levelRaceTime) {
        instance.StartCoroutine(instance.ReportRacePlayerPath_internal(levelId, wasRecord, levelRaceTime));
    }
    /// <summary>
    /// Waits 0.5 seconds, then encodes only the users whose nickname equals the result's username.
    /// Each user's block is the user id, then groups of ".dx.dy.heading.dt", then a closing ".",
    /// for example "u1.3.-2.90.8.".
    /// </summary>
    public IEnumerator ReportRacePlayerPath_internal(string levelId, bool wasRecord, RaceResult levelRaceTime) {
        yield return new WaitForSeconds(0.5f);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        
        // The first matched user's encoded data without its leading separator. It is stored as the
        // local record path in the form decodePlayerPath expects, with no user id.
        string racePathForFirstUser = null;
        string valueSeparator = ".";
        foreach (string userId in userIdToPath.Keys) {
            // Looks up the nickname through the current game's player table by user id, so every
            // buffered id must be present there.
            string username = GlobalModel.getInstance().currentGame.players[userId].nickname;
            if (!levelRaceTime.username.Equals(username)) {
                continue;
            }
            
            sb.Append(userId);
            
            // Encoding starts from position 0,0 at time 0, so the first emitted group holds
            // absolute values rather than differences.
            int lastXpos = 0;
            int lastYpos = 0;
            long lastTime = 0;

            System.Text.StringBuilder racePathData = new System.Text.StringBuilder();
            
            
            foreach (LevelPosition levelPos in userIdToPath[userId]) {
                // one int for x and y position at least every 0.05 seconds
                int xpos = Mathf.RoundToInt(levelPos.xpos);
                int ypos = Mathf.RoundToInt(levelPos.ypos);
                long time = Mathf.RoundToInt(levelPos.time * 100f);
                int heading = Mathf.RoundToInt(levelPos.heading) % 360;
                
                // A sample is emitted only when the rounded position changed and at least 5
                // hundredths of a second passed since the last emitted one. Skipped samples do not
                // move the last values, so for example last (100,200,t150) and a sample
                // (103,198,t158) with heading 90 emit ".3.-2.90.8".
                if (lastXpos != xpos || lastYpos != ypos) {
                    if (time - lastTime >= 5) {
                        racePathData.Append(valueSeparator + (xpos - lastXpos));
                        racePathData.Append(valueSeparator + (ypos - lastYpos));
                        racePathData.Append(valueSeparator + heading);
                        racePathData.Append(valueSeparator + (time - lastTime));
                        lastXpos = xpos;
                        lastYpos = ypos;
                        lastTime = time;
                    }
                }
            }
            
            string data = racePathData.ToString();
            sb.Append(data);
            // Substring(1) drops the leading "." so the stored path starts with a number. A user
            // with no emitted samples leaves the path null.
            if (racePathForFirstUser == null && data.Length > 0) {
                racePathForFirstUser = data.Substring(1);
            }


            // Closes this user's block so the next user id starts a new group in the posted
            // string.
            sb.Append(valueSeparator);
        }
        
        RacePath existingRacePath = RaceRecords.GetRacePath(levelId);
        // Saves a new local best when none exists for the level or when this run's total time is
        // strictly lower. An equal time keeps the old path.
        if (existingRacePath == null || existingRacePath.totalTime > levelRaceTime.totalTime) {
            RacePath rp = new RacePath();
            rp.username = levelRaceTime.username;
            rp.totalTime = levelRaceTime.totalTime;
            rp.path = racePathForFirstUser;
            RaceRecords.SetRacePath(levelId, rp);
        }

        string playerPath = sb.ToString();
        // The string is taken before clearing, and the buffers are emptied so the next race starts
        // with no old samples.
        ResetPlayerPositions();
        if (instance != null) {
            instance.StartCoroutine(instance.PerformPostOfPlayerPath(levelId, wasRecord, levelRaceTime, playerPath));
        }
    }
    
    /// <summary>
    /// Reverses the encoding. It sums dx and dy into absolute positions, takes each heading as is,
    /// and adds time deltas. The first group's time is forced to 0, so times are relative to the
    /// first emitted sample.
    /// </summary>
    public static List<LevelPosition> decodePlayerPath(string playerPath) {
        List<LevelPosition> result = new List<LevelPosition>();
        
        if (playerPath == null || playerPath.Length == 0) {
            return result;
        }

        // decode player path        
        
        string[] racePathSegments = playerPath.Split('.');
        
        int decodedXpos = 0;
        int decodedYpos = 0;
        int lastheading = 0;
        long lastTime = 0;
        
        bool first = true;
        // 4 values that make up one path point
        for (int i = 0; i <= racePathSegments.Length - 4; i += 4) {
            // int.Parse throws a FormatException on any segment that is not an integer, so only
            // strings in the encoder's format can be decoded.
            decodedXpos += int.Parse(racePathSegments[i]);
            decodedYpos += int.Parse(racePathSegments[i + 1]);
            lastheading = int.Parse(racePathSegments[i + 2]);
            if (first) {
                lastTime = 0;
            } else {
                lastTime += long.Parse(racePathSegments[i + 3]);
            }
            
            // Dividing by 100 turns hundredths back into seconds. Positions come back as the
            // rounded integers, not the original floats.
            result.Add(new LevelPosition(decodedXpos, decodedYpos, lastheading, lastTime / 100f));
            
            first = false;
        }
        
        return result;
    }

    /// <summary>
    /// Sends the result, the shot counts per ShotType, and the fuel, damage and lives stats, plus
    /// the match duration and exception info.
    /// </summary>
    public static void ReportMatchEnded(string matchId, string levelId, int nrOfPlayers, 
                                        GameResult gameResult, GameStats stats) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        eventProperties.Add(EventProperty.MatchId, matchId);
        eventProperties.Add(EventProperty.LevelId, levelId);
        eventProperties.Add(EventProperty.NrOfPlayers, nrOfPlayers);
        
        
        
        // results
        eventProperties.Add(EventProperty.Result, gameResult);
        eventProperties.Add(EventProperty.ShotsFired, stats.ShotCount(ShotType.Shot));
        eventProperties.Add(EventProperty.BombsDropped, stats.ShotCount(ShotType.Bomb));
        eventProperties.Add(EventProperty.MissilesFired, stats.ShotCount(ShotType.Missile));
        eventProperties.Add(EventProperty.MinesPlaces, stats.ShotCount(ShotType.Mine));
        eventProperties.Add(EventProperty.FuelConsumed, stats.fuel);
        eventProperties.Add(EventProperty.ShieldLost, stats.damageTaken);
        eventProperties.Add(EventProperty.LivesLost, stats.livesLost);
        // Seconds since lastMatchStarted, truncated and sent as a string. For example, a start at
        // 30.2 and an end at 95.9 gives "65".
        eventProperties.Add(EventProperty.MatchDuration, ((long)(Time.time - lastMatchStarted)).ToString());
        
        eventProperties = AddExceptionInfo(eventProperties);
        

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.MatchEnded, eventProperties));
        }
    }

   	/// <summary>
   	/// Always adds the running exception count, and adds the message and trace only when a sample
   	/// is held. Calling it twice on one dictionary throws, because Dictionary.Add rejects duplicate
   	/// keys.
   	/// </summary>
   	private static Dictionary<EventProperty, object> AddExceptionInfo(Dictionary<EventProperty, object> eventProperties) {
   		// exceptions
   		eventProperties.Add(EventProperty.ExceptionCount, exceptionCount);
   		if (exceptionCount > 0 && exceptionMessage != null) {
   			eventProperties.Add(EventProperty.RandomExceptionMessage, exceptionMessage);
   		}
   		if (exceptionCount > 0 && exceptionStackTrace != null) {
   			eventProperties.Add(EventProperty.RandomExceptionStackTrace, exceptionStackTrace);
   		}
   		
   		// reset
   		exceptionMessage = null;
   		exceptionStackTrace = null;
   		
   		return eventProperties;
   	}

	// analytics for login
	public static void ReportLoginFailed(string username, float timeForLoginRequest) {
		// Sends string.GetHashCode of the username rather than the name itself, along with the
		// request time. A null username throws here, before any post.
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();
        eventProperties.Add(EventProperty.UsernameHash, username.GetHashCode());
        eventProperties.Add(EventProperty.LoginRequestTime, timeForLoginRequest);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ClientLoginFailed, eventProperties, true));
        }
    }
    
    public static void ReportLoginSucceeded(string username, float timeForLoginRequest) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();
        eventProperties.Add(EventProperty.UsernameHash, username.GetHashCode());
        eventProperties.Add(EventProperty.LoginRequestTime, timeForLoginRequest);

        if (instance != null) {
            // Forced like the failure and timeout reports, so login outcomes are posted regardless
            // of consent.
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ClientLoginSucceeded, eventProperties, true));
        }
    }
    
    public static void ReportLoginTimeout(string username, float timeForLoginRequest) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();
        eventProperties.Add(EventProperty.UsernameHash, username.GetHashCode());
        eventProperties.Add(EventProperty.LoginRequestTime, timeForLoginRequest);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ClientLoginTimeout, eventProperties, true));
        }
    }
    
    /// <summary>
    /// Forced, so credits-screen views are reported even while consent is pending or refused.
    /// </summary>
    public static void ReportViewedCreditsScreen() {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ViewedCreditsScreen, eventProperties, true));
        }
    }
    
    public static void ReportReadCreditsScreen() {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.ReadCreditsScreen, eventProperties, true));
        }
    }
    
    public static void ReportUserKicked(string remoteUserId) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();
        // Not forced, so it waits for consent or for the online menu state like other match
        // events.
        eventProperties.Add(EventProperty.RemoteUserId, remoteUserId);

        if (instance != null) {
            instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.RemoteUserKicked, eventProperties));
        }
    }
    
	/// <summary>
	/// Sends the summary race stats as JSON properties. The encoded path is posted separately,
	/// through ReportRacePlayerPath, to its own endpoint.
	/// </summary>
	public static void ReportRaceCompleted(string levelId, bool wasRecord, RaceResult levelRaceTime) {
		Dictionary<EventProperty, object> eventProperties = new Dictionary<EventProperty, object>();
        eventProperties.Add(EventProperty.LevelId, levelId);
		eventProperties.Add(EventProperty.NewLocalRecord, wasRecord);
		eventProperties.Add(EventProperty.TotalRaceTime, levelRaceTime.totalTime);
		eventProperties.Add(EventProperty.RaceLapTimes, levelRaceTime.lapTimes);
		
		eventProperties.Add(EventProperty.FuelConsumed, levelRaceTime.fuel);
		eventProperties.Add(EventProperty.LivesLost, levelRaceTime.livesLost);

		if (instance != null) {
			instance.StartCoroutine(instance.PerformPost(AnalyticsReporter.EventName.RaceCompleted, eventProperties));
		}
	}

    /// <summary>
    /// Returns the GUID stored in PlayerPrefs, creating and saving a new one when none is stored.
    /// It stays the same across launches until the prefs are cleared.
    /// </summary>
    private static string GetDeviceId() {
        string deviceId = PlayerPrefs.GetString(PlayerPrefsKeys.DeviceCookie);
        if (string.IsNullOrEmpty(deviceId)) {
            deviceId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(PlayerPrefsKeys.DeviceCookie, deviceId);
            PlayerPrefs.Save ();
        }
        return deviceId;
    }
    
    /// <summary>
    /// Falls back to "unspecified" when SystemInfo.deviceModel is null.
    /// </summary>
    public static string GetDeviceModel() {
        if (SystemInfo.deviceModel == null) {
            return "unspecified";
        }
        return SystemInfo.deviceModel;
    }
    
    /// <summary>
    /// Posts race stats and the encoded paths as plain form fields rather than JSON. Unlike
    /// PerformPost, nothing is queued or forced: the data is sent only with consent or when the
    /// menu is online.
    /// </summary>
    private IEnumerator PerformPostOfPlayerPath(string levelId, bool wasRecord, RaceResult levelRaceTime, string playerPath) {
        Dictionary<string, string> dataToPost = new Dictionary<string, string>();
        dataToPost.Add(EventProperty.LevelId.ToString(), levelId);
        dataToPost.Add(EventProperty.NewLocalRecord.ToString(), "" + wasRecord);
        dataToPost.Add(EventProperty.TotalRaceTime.ToString(), "" + levelRaceTime.totalTime);
        // Joins the lap times with commas, so [31.5, 30.25] becomes "31.5,30.25".
        string laptimes = string.Join(",", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
            levelRaceTime.lapTimes, fl => fl.ToString())));
        dataToPost.Add(EventProperty.RaceLapTimes.ToString(), "" + laptimes);
        
        dataToPost.Add(EventProperty.FuelConsumed.ToString(), "" + levelRaceTime.fuel);
        dataToPost.Add(EventProperty.LivesLost.ToString(), "" + levelRaceTime.livesLost);
        
        dataToPost.Add("os_version", SystemInfo.operatingSystem);
        dataToPost.Add("app_version", GameConstants.GetVersionNumber());
        dataToPost.Add("player_paths", playerPath);
        WWWForm form = new WWWForm();
        foreach (string key in dataToPost.Keys) {
            form.AddField(key, dataToPost[key]);
        }
        
        string accessToken = null;
        // The user id is added only when a main user exists, and the access token only when that
        // user's token is non-null.
        if (UserManager.instance.mainUser != null) {
            accessToken = UserManager.instance.mainUser.privateToken;
            form.AddField("user_id", UserManager.instance.mainUser.userId);
        }
        if (accessToken != null) {
            form.AddField("access_token", accessToken);
        }
        
        if (allowedToReport == AllowedToReport.Yes || GlobalModel.getInstance().menuModel.online) {
            WWW www = new WWW("https://account.example/api/racepaths/", form);
            yield return www;
            if (www.error != null) {
            }
        }
        else {
            yield break;
        }
    }

    // internal function that does the analytics.
	private IEnumerator PerformPost(AnalyticsReporter.EventName eventName, Dictionary<EventProperty,object> eventProperties, bool forceReportAllowed = false, long timestampOverride = 0) {
		// Builds the common form for one event. Defaults mean not forced and stamped with the
		// current time. The caller's dictionary gains the resolution keys, so passing the same
		// dictionary twice throws on the duplicate Add.
		Dictionary<string, string> dataToPost = new Dictionary<string, string>();
		dataToPost.Add("event_type", eventName.ToString());
		
		// Resolution is attached to every event as strings, read from Screen at the moment the
		// form is built.
		eventProperties.Add(EventProperty.ResolutionX, "" + Screen.width);
		eventProperties.Add(EventProperty.ResolutionY, "" + Screen.height);
		eventProperties.Add(EventProperty.ResolutionXxY, "" + Screen.width + "x" + Screen.height);
		
		dataToPost.Add("event_properties", Json.Serialize(eventProperties));
		dataToPost.Add("device_id", GetDeviceId());
		dataToPost.Add("device_model", GetDeviceModel());
        // Maps the runtime platform to a fixed name. Any platform not listed, including the Linux
        // editor, reports "Unknown".
        string osName = "Unknown";
        if (Application.platform == RuntimePlatform.LinuxPlayer) {
            osName = "Linux";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
            osName = "Windows";
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
            osName = "OSX";
        }
        else if (Application.platform == RuntimePlatform.tvOS) {
            osName = "AppleTV";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            osName = "iOS";
        }
        else if (Application.platform == RuntimePlatform.Android) {
            osName = "Android";
        }
        dataToPost.Add("os_name", osName);
		dataToPost.Add("os_version", SystemInfo.operatingSystem);
		dataToPost.Add("app_version", GameConstants.GetVersionNumber());
		
		// Prefers the external IP and falls back to the local one when the external value is null
		// or empty.
		string ipAddress = Network.player.externalIP;
		if (ipAddress == null || ipAddress.Length == 0) {
			ipAddress = Network.player.ipAddress;
		}
		
		// Adds the address only when it is non-empty and does not start with one of the listed
		// loopback or local-network prefixes.
		if (ipAddress != null && ipAddress.Length > 0 && !ipAddress.StartsWith("127.") && !ipAddress.StartsWith("10.0") && !ipAddress.StartsWith("192.168.")) {
			dataToPost.Add("ip", ipAddress);
		}
		
		// Zero means "now", computed the same way as CurrentUnixTime. Any other value is sent
		// unchanged.
		if (timestampOverride == 0) {
			long time = (long) (DateTime.UtcNow - unixEpoch).TotalMilliseconds;
			dataToPost.Add("time", time.ToString());
		} else {
			dataToPost.Add("time", timestampOverride.ToString());
		}

		
		// Holds only event fields at this point. User id and token are added when the form is
		// actually sent.
		WWWForm form = new WWWForm();
		foreach (string key in dataToPost.Keys) {
			form.AddField(key, dataToPost[key]);
		}
		
		// Sends when consent is Yes, the call is forced, or the menu model is online. Otherwise it
		// queues only while consent is pending, and with No and offline the form is dropped.
		if (allowedToReport == AllowedToReport.Yes || forceReportAllowed || GlobalModel.getInstance().menuModel.online) {
			yield return StartCoroutine(PerformRawPost(form));
		}
		else if (allowedToReport == AllowedToReport.PendingQuestion) {
			queuedReports.Add(form);
		}
       
	}
	
	/// <summary>
	/// Adds the current main user's id and token to the form at send time, so queued forms carry
	/// whoever is logged in when they finally go out. Yielding the WWW waits until the request
	/// completes.
	/// </summary>
	private IEnumerator PerformRawPost(WWWForm wwwForm) {
		string accessToken = null;

		if (UserManager.instance.mainUser != null) {
			accessToken = UserManager.instance.mainUser.privateToken;
			wwwForm.AddField("user_id", UserManager.instance.mainUser.userId);
		}
		if (accessToken != null) {
			wwwForm.AddField("access_token", accessToken);
		}
		
		WWW www = new WWW("https://account.example/api/events", wwwForm);
		yield return www;
		if (www.error != null) {
		}
	}

}
