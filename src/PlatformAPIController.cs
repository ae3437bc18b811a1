/*
 * Wraps the Steamworks.NET calls the game makes. The platform is fixed at startup, then APITest
 * and SetSteamOverlayCallback register Steam callbacks, and static helpers unlock achievements and
 * set rich presence text. Every Steam call is guarded by SteamManager.Initialized, so without a
 * running Steam client the methods skip Steam and at most log. Rich presence goes through
 * SetSteamRichPresence, which caches the current value in CURRENT_PRESENCE, and UpdateZone maps
 * game zones onto it. Each achievement helper sets one achievement by API name and then calls
 * StoreStats, whose results arrive in the callbacks APITest registers.
 */
using UnityEngine;
using Steamworks;

public class PlatformAPIController
{
    // Which platform are we on?
    public enum Platform
    {
        NONE,
        STEAM,
        SWITCH
    }
    /// <summary>
    /// Set by SetPlatform, which ends with STEAM; the methods that check it act only when it is
    /// STEAM.
    /// </summary>
    public static Platform CURRENT_PLATFORM;

    // Rich Presence information - shiny!
    public enum RichPresence
    {
        NONE,
        INTRO_MENU,
        MAIN_MENU,
        INTRO_ANIM,
        INTRO_BRANCH,
        BLUE_BRANCH,
        RED_BRANCH,
        GREEN_BRANCH,
        PAUSE_MENU,
        SECRET_AREA,
        HUB_AREA
    }
    /// <summary>
    /// Last presence requested; SetSteamRichPresence compares against it to skip repeated calls.
    /// </summary>
    public static RichPresence CURRENT_PRESENCE = RichPresence.NONE;

    /// <summary>
    /// Indexed by the RichPresence value cast to int, so its order must match the enum: HUB_AREA is
    /// 10 and maps to "#InHubArea", and NONE maps to the empty entry. Each value is a localization
    /// token passed as the steam_display key.
    /// </summary>
    private static string[] presences = new string[]{
        "", "#InIntroMenu", "#InMainMenu", "#InIntroAnim", "#InIntroBranch", "#InBlueBranch", "#InRedBranch",
        "#InGreenBranch", "#InPauseMenu", "#InSecretArea", "#InHubArea"
    };

    // Steam Handles
    protected static Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    /// <summary>
    /// Like the overlay handle above, these Callback objects are held in static fields so the
    /// registrations stay referenced after the method that created them returns.
    /// </summary>
    protected static Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected static Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected static Callback<UserStatsStored_t> m_UserStatsStored;
    
    // Platform Init
    public static void SetPlatform()
    {
        // Default to NO API usage
        CURRENT_PLATFORM = Platform.NONE;

        // This is the Steam PC release
        CURRENT_PLATFORM = Platform.STEAM;
    }

    // Steam API quick test upon initialisation
    public static void APITest()
    {
        if (CURRENT_PLATFORM == Platform.STEAM)
        {
            if (SteamManager.Initialized)
            {
                string name = SteamFriends.GetPersonaName();
                AppId_t appId = SteamUtils.GetAppID();
                Debug.Log("Steam Name Retrieved: " + name + " | Playing: " + appId.ToString());

                // The stats callback is registered before RequestCurrentStats so that the reply to
                // that request is caught and logged.
                m_UserStatsReceived = Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                SteamUserStats.RequestCurrentStats();

                // These two fire after StoreStats, which each achievement helper below calls.
                m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
                m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            }
        }
    }

    // Steam Overlay Callback
    public static void SetSteamOverlayCallback()
    {
        Debug.Log("Overlay callback attempt pt 1...");
        if (CURRENT_PLATFORM == Platform.STEAM)
        {
            Debug.Log("Overlay callback check complete...");
            if (SteamManager.Initialized)
            {
                Debug.Log("Overlay callback set...");
                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            }
        }
    }

    // Steam Callbacks
    private static void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (SteamManager.Initialized)
        {
            // m_bActive is nonzero when the overlay opens; only the opening is passed on to
            // GlobalVariables.OverlayEventCaptured.
            if (pCallback.m_bActive != 0)
            {
                Debug.Log("Steam Overlay has been OPENED");
                GlobalVariables.OverlayEventCaptured();
            }
            else
            {
                Debug.Log("Steam Overlay has been closed");
            }
        }
    }

    private static void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("User Stats Received: " + pCallback.m_eResult);
        }
    }

    private static void OnUserAchievementStored(UserAchievementStored_t pCallback)
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("User Achievement Stored: " + pCallback.m_rgchAchievementName);
        }
    }

    private static void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("User Stats Stored: " + pCallback.m_eResult);
        }
    }    

    // Specialist achievement calls
    public static void ActivateNodeAchievement(int nodeVal)
    {
        if (SteamManager.Initialized)
        {
            // nodeVal is zero-based: 0 logs node 1 and sets NODE_1_ACTIVATED.
            Debug.Log("Node achievement fired: " + (nodeVal + 1));
            SteamUserStats.SetAchievement("NODE_" + (nodeVal + 1) + "_ACTIVATED");
            // StoreStats sends the change to Steam; without it the achievement would stay set only
            // locally.
            SteamUserStats.StoreStats();
        }
    }

    public static void ActivateSecretAchievement(int tileValue)
    {
        if (SteamManager.Initialized)
        {
            // Tile values 185 to 188 map to H, J, E and M; any other value keeps "-" and sets
            // "-_ACTIVATED".
            string letter = "-";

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

            Debug.Log("Secret achievement fired: " + letter);
            SteamUserStats.SetAchievement(letter + "_ACTIVATED");
            SteamUserStats.StoreStats();
        }
    }

    public static void ActivateBranchComplete(string branch)
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("Branch achievement fired: "+branch);
            // The branch text is used as given, so "RED" would set RED_COMPLETE.
            SteamUserStats.SetAchievement(branch + "_COMPLETE");
            SteamUserStats.StoreStats();
        }
    }

    public static void ActivateHJEMComplete()
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("HJEM complete fired");
            SteamUserStats.SetAchievement("HJEM_COMPLETE");
            SteamUserStats.StoreStats();
        }
    }

    public static void ActivateError()
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("Error fired");
            SteamUserStats.SetAchievement("ERROR_START");
            SteamUserStats.StoreStats();
        }
    }

    public static void ActivateFastComplete()
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("Fast complete fired");
            SteamUserStats.SetAchievement("FAST_COMPLETE");
            SteamUserStats.StoreStats();
        }
    }

    // Platform zone update call
    public static void UpdateZone(GlobalVariables.Zone zone)
    {
        if (CURRENT_PLATFORM == Platform.STEAM)
        {
            // Zones not listed here leave the presence unchanged; BOSS reuses the INTRO_ANIM
            // presence.
            if (zone == GlobalVariables.Zone.END)
            {
                SetSteamRichPresence(RichPresence.SECRET_AREA);
            }
            else if (zone == GlobalVariables.Zone.INTRO)
            {
                SetSteamRichPresence(RichPresence.INTRO_BRANCH);
            }
            else if (zone == GlobalVariables.Zone.BLUE)
            {
                SetSteamRichPresence(RichPresence.BLUE_BRANCH);
            }
            else if (zone == GlobalVariables.Zone.RED)
            {
                SetSteamRichPresence(RichPresence.RED_BRANCH);
            }
            else if (zone == GlobalVariables.Zone.GREEN)
            {
                SetSteamRichPresence(RichPresence.GREEN_BRANCH);
            }
            else if (zone == GlobalVariables.Zone.HUB)
            {
                SetSteamRichPresence(RichPresence.HUB_AREA);
            }
            else if(zone == GlobalVariables.Zone.BOSS)
            {
                SetSteamRichPresence(RichPresence.INTRO_ANIM);
            }
        }
    }

    // Platform specific Rich Presence calls (Steam PC for now)
    public static void SetSteamRichPresence(RichPresence newPresence)
    {
        if (CURRENT_PLATFORM == Platform.STEAM)
        {
            if (CURRENT_PRESENCE != newPresence)
            {
                // CURRENT_PRESENCE is updated before the Initialized check, so a value set while
                // Steam is not ready is recorded but not sent, and asking for that same value
                // again later is skipped.
                CURRENT_PRESENCE = newPresence;
                if (SteamManager.Initialized)
                {
                    // NONE clears the presence instead of sending its empty token.
                    if (newPresence != RichPresence.NONE)
                    {
                        if (SteamFriends.SetRichPresence("steam_display", presences[(int)newPresence]))
                        {
                            Debug.Log("Rich Presence set to " + presences[(int)newPresence]);
                        }
                        else
                        {
                            Debug.Log("Attempt to set Rich Presence to " + presences[(int)newPresence] + " failed!");
                        }
                    }
                    else
                    {
                        SteamFriends.ClearRichPresence();
                    }
                }
            }
        }
    }
}
