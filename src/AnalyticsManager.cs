/*
 * Sends custom Unity Analytics events for moments in the game: a level ending with its number and
 * time, a fly being born, dying or being saved, a player subscribing, and the whole game ending.
 * The methods are static, share no state and can be called in any order. Only the level and
 * game-end events carry extra data; the rest send an empty dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class AnalyticsManager
{
    public static void OnLevelEnded(int numLevel, float time)
    {
        string eventName = "levelEnded";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // The level goes out as text, so level 3 is sent as "level 3" rather than as a number.
        eventData.Add("level", "level " + numLevel);
        eventData.Add("time", time);
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void OnFlyBorns()
    {
        Analytics.CustomEvent("flyBorns", new Dictionary<string, object>());
    }

    public static void OnFlyDies()
    {
        Analytics.CustomEvent("flyDies", new Dictionary<string, object>());
    }

    public static void OnFlySaved()
    {
        Analytics.CustomEvent("flySaved", new Dictionary<string, object>());
    }

    public static void OnSubscribed()
    {
        Analytics.CustomEvent("playerSubscribed", new Dictionary<string, object>());
    }

    public static void OnGameEnded(float duration)
    {
        // Dividing by 60 makes the thresholds below count minutes when the caller passes seconds;
        // 1200 becomes 20, which fails > 21 but passes > 18 and sends gameEndedFrom18To21. Each
        // bucket excludes its lower bound and includes its upper one, so exactly 25 lands in
        // gameEndedFrom21To25.
        duration = duration / 60f;
        if (duration > 30f)
        {
            Analytics.CustomEvent("gameEndedFrom30", new Dictionary<string, object>());
        }
        else if (duration > 25f)
        {
            Analytics.CustomEvent("gameEndedFrom25To30", new Dictionary<string, object>());
        }
        else if (duration > 21f)
        {
            Analytics.CustomEvent("gameEndedFrom21To25", new Dictionary<string, object>());
        }
        else if (duration > 18f)
        {
            Analytics.CustomEvent("gameEndedFrom18To21", new Dictionary<string, object>());
        }
        else if (duration > 15f)
        {
            Analytics.CustomEvent("gameEndedFrom15To18", new Dictionary<string, object>());
        }
        else if (duration > 12f)
        {
            Analytics.CustomEvent("gameEndedFrom12To15", new Dictionary<string, object>());
        }
        else if (duration > 9f)
        {
            Analytics.CustomEvent("gameEndedFrom9To12", new Dictionary<string, object>());
        }
        else if (duration > 6f)
        {
            Analytics.CustomEvent("gameEndedFrom6To9", new Dictionary<string, object>());
        }
        else
        {
            Analytics.CustomEvent("gameEndedFrom0To6", new Dictionary<string, object>());
        }
    }
}
