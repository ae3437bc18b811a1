// Stand-in for Steamworks.NET (namespace Steamworks), the C# binding of the Steam API. Not the
// binding's code: written from what the game calls. There is no Steam client: every request
// succeeds, what the game asks for is recorded in public static members a test can read, and the
// replies are dispatched at once to the handlers registered with Callback<T>.Create.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>Sent when the Steam overlay opens (m_bActive 1) or closes (0).</summary>
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    /// <summary>The reply to SteamUserStats.RequestCurrentStats.</summary>
    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    /// <summary>Sent by StoreStats for each achievement set since the last store.</summary>
    public struct UserAchievementStored_t
    {
        public string m_rgchAchievementName;
    }

    /// <summary>The reply to SteamUserStats.StoreStats.</summary>
    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }

    /// <summary>
    /// A handler for one kind of Steam reply. The stand-in holds the Callbacks made; creating one
    /// again for the same handler replaces the old one, which the caller has let go.
    /// </summary>
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            registered.RemoveAll(old => old.func.Equals(func));
            registered.Add(callback);
            return callback;
        }

        /// <summary>Hands the reply to every handler; one that throws is reported and the rest still run.</summary>
        internal static void Dispatch(T param)
        {
            foreach (Callback<T> callback in registered.ToArray())
            {
                try
                {
                    callback.func(param);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }

    public static class SteamFriends
    {
        /// <summary>The rich presence keys and values now set. Not a Steamworks member: the stand-in's record.</summary>
        public static readonly Dictionary<string, string> RichPresence = new Dictionary<string, string>();

        public static string GetPersonaName()
        {
            return "Player";
        }

        /// <summary>Sets one key; an empty or null value removes it.</summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            if (string.IsNullOrEmpty(pchKey))
            {
                return false;
            }
            if (string.IsNullOrEmpty(pchValue))
            {
                RichPresence.Remove(pchKey);
            }
            else
            {
                RichPresence[pchKey] = pchValue;
            }
            return true;
        }

        public static void ClearRichPresence()
        {
            RichPresence.Clear();
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(480);
        }

        /// <summary>
        /// Acts as if the user opened (true) or closed (false) the Steam overlay: dispatches
        /// GameOverlayActivated_t. Not a Steamworks member: a stand-in hook for the host.
        /// </summary>
        public static void SimulateOverlay(bool active)
        {
            Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
        }
    }

    public static class SteamUserStats
    {
        /// <summary>Every SetAchievement call, in order. Not a Steamworks member: the stand-in's record.</summary>
        public static readonly List<string> AchievementsSet = new List<string>();

        private static readonly List<string> unstored = new List<string>();

        /// <summary>Dispatches UserStatsReceived_t (k_EResultOK).</summary>
        public static bool RequestCurrentStats()
        {
            Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            AchievementsSet.Add(pchName);
            if (!unstored.Contains(pchName))
            {
                unstored.Add(pchName);
            }
            return true;
        }

        /// <summary>
        /// Dispatches UserAchievementStored_t for each achievement set since the last store, then
        /// UserStatsStored_t (k_EResultOK).
        /// </summary>
        public static bool StoreStats()
        {
            string[] stored = unstored.ToArray();
            unstored.Clear();
            foreach (string achievement in stored)
            {
                Callback<UserAchievementStored_t>.Dispatch(new UserAchievementStored_t { m_rgchAchievementName = achievement });
            }
            Callback<UserStatsStored_t>.Dispatch(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
