// Stand-in for Unity Analytics standard events (UnityEngine.Analytics.AnalyticsEvent). Not Unity's
// code: written from what the game calls. Nothing is sent anywhere: each event is recorded in
// AnalyticsEvent.Recorded, in the order sent, so a test can read it back.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>One event as the game sent it. Not a Unity type: the stand-in's record.</summary>
    public sealed class RecordedAnalyticsEvent
    {
        /// <summary>The standard event's name, e.g. "level_start".</summary>
        public readonly string Name;

        /// <summary>The name the game gave with the event (level, cutscene, screen...), or null.</summary>
        public readonly string Subject;

        /// <summary>A copy of the data the game sent; empty when it sent none.</summary>
        public readonly Dictionary<string, object> Data;

        internal RecordedAnalyticsEvent(string name, string subject, IDictionary<string, object> data)
        {
            Name = name;
            Subject = subject;
            Data = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
        }

        public override string ToString()
        {
            return Name + (Subject != null ? " \"" + Subject + "\"" : "") + " (" + Data.Count + " values)";
        }
    }

    public static class AnalyticsEvent
    {
        /// <summary>Every event sent so far, oldest first. Not a Unity member: the stand-in's record.</summary>
        public static readonly List<RecordedAnalyticsEvent> Recorded = new List<RecordedAnalyticsEvent>();

        public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null)
        {
            return Record("game_start", null, eventData);
        }

        public static AnalyticsResult GameOver(string name = null, IDictionary<string, object> eventData = null)
        {
            return Record("game_over", name, eventData);
        }

        public static AnalyticsResult CutsceneStart(string name, IDictionary<string, object> eventData = null)
        {
            return Record("cutscene_start", name, eventData);
        }

        public static AnalyticsResult LevelStart(string name, IDictionary<string, object> eventData = null)
        {
            return Record("level_start", name, eventData);
        }

        public static AnalyticsResult LevelComplete(string name, IDictionary<string, object> eventData = null)
        {
            return Record("level_complete", name, eventData);
        }

        public static AnalyticsResult LevelQuit(string name, IDictionary<string, object> eventData = null)
        {
            return Record("level_quit", name, eventData);
        }

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null)
        {
            return Record("screen_visit", screenName, eventData);
        }

        private static AnalyticsResult Record(string name, string subject, IDictionary<string, object> eventData)
        {
            Recorded.Add(new RecordedAnalyticsEvent(name, subject, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
