/*
 * Static helpers that report game milestones. They write Debug.Log lines and send the matching
 * UnityEngine.Analytics standard event only when GlobalVariables.InBetaMode is set, so outside
 * beta mode they only log. Save slots, screen coordinates, secret tiles and node numbers are
 * turned into readable labels first, and five of the helpers attach a "Bars Taken" count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalytics
{
    public static void SendGameStarted(int saveSlotUsed)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();

        // Slots 0, 1 and 2 are labelled Red, Green and Blue; any other value logs nothing and
        // sends the event with an empty dictionary.
        if (saveSlotUsed == 0)
        {
            eventInfo.Add("Save Slot", "Red");
            Debug.Log("New game started in RED save slot...");
        }
        else if (saveSlotUsed == 1)
        {
            eventInfo.Add("Save Slot", "Green");
            Debug.Log("New game started in GREEN save slot...");
        }
        else if(saveSlotUsed == 2)
        {
            eventInfo.Add("Save Slot", "Blue");
            Debug.Log("New game started in BLUE save slot...");
        }

        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.GameStart(eventInfo);
        }
    }

    public static void SendGameCompleted(int saveSlotUsed, int numberOfBars)
    {

        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("Bars Taken", numberOfBars);

        // Same slot labels as SendGameStarted; an unknown slot still sends "Bars Taken" but no
        // "Save Slot".
        if (saveSlotUsed == 0)
        {
            eventInfo.Add("Save Slot", "Red");
            Debug.Log("RED save slot completed! It took "+numberOfBars+" bars to do so...");
        }
        else if (saveSlotUsed == 1)
        {
            eventInfo.Add("Save Slot", "Green");
            Debug.Log("GREEN save slot completed! It took " + numberOfBars + " bars to do so...");
        }
        else if (saveSlotUsed == 2)
        {
            eventInfo.Add("Save Slot", "Blue");
            Debug.Log("BLUE save slot completed! It took " + numberOfBars + " bars to do so...");
        }

        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.GameOver("Game Complete", eventInfo);
        }
    }

    public static void SendStartCutscene(string cutsceneName)
    {
        Debug.Log("Cutscene " + cutsceneName + " started...");
        if (GlobalVariables.InBetaMode)
        {
            // Cutscene and screen-visit events pass no extra parameters.
            AnalyticsEvent.CutsceneStart(cutsceneName, null);
        }
    }

    public static void SendLevelActivated(int x, int y, int numberOfBars)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("Bars Taken", numberOfBars);

        // Builds a zero-padded x|y screen id; for example, x 5 and y 12 give "05|12". PadLeft only
        // pads, so 123 stays "123".
        string id = x.ToString().PadLeft(2, '0') + "|" + y.ToString().PadLeft(2, '0');
     
        Debug.Log("Screen " + id + " activated in "+numberOfBars+" bars...");

        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.LevelStart(id, eventInfo);
        }
    }

    public static void SendSecretCompleted(int tileValue, int numberOfBars)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("Bars Taken", numberOfBars);

        string letter = "-";

        // Uses the same 185 to 188 mapping to H, J, E and M as
        // PlatformAPIController.ActivateSecretAchievement, with "-" for other tiles.
        if (tileValue == 185)
        {
            letter = "H";
        }
        else if (tileValue == 186)
        {
            letter = "J";
        }
        else if (tileValue == 187)
        {
            letter = "E";
        }
        else if (tileValue == 188)
        {
            letter = "M";
        }

        Debug.Log("Secret Letter " + letter + " completed in " + numberOfBars + " bars...");

        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.LevelComplete("Secret Letter " + letter, eventInfo);
        }
    }

    public static void SendBranchCompleted(string branch, int numberOfBars)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("Bars Taken", numberOfBars);

        Debug.Log(branch+" Branch completed in " + numberOfBars + " bars...");

        if (GlobalVariables.InBetaMode)
        {
            // The event name is the branch text plus " Branch", for example "Red Branch".
            AnalyticsEvent.LevelComplete(branch + " Branch", eventInfo);
        }
    }

    public static void SendNodeActivated(int nodeNum, int numberOfBars)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("Bars Taken", numberOfBars);

        // nodeNum is zero-based; the log and event name add 1, so 0 is reported as Node 1.
        Debug.Log("Node " + (nodeNum + 1) + " has been activated in " + numberOfBars + " bars...");

        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.LevelComplete("Node " + (nodeNum + 1), eventInfo);
        }
    }

    public static void SendScreenQuit(int x, int y)
    {
        // Same id format as SendLevelActivated, so a quit and an activation on one screen share
        // the id.
        string id = x.ToString().PadLeft(2, '0') + "|" + y.ToString().PadLeft(2, '0');

        Debug.Log("Player quit on screen "+ id);
        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.LevelQuit(id, null);
        }
    }

    public static void SendUIScreenVisited(string screen)
    {
        Debug.Log("Player visited the " + screen + " screen...");
        if (GlobalVariables.InBetaMode)
        {
            AnalyticsEvent.ScreenVisit(screen, null);
        }
    }
}
