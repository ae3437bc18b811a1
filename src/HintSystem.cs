/// <summary>
/// The hints of the world, per screen.
/// </summary>
public static class HintSystem
{
    public static bool IsNewHint(int screenX, int screenY)
    {
        return false;
    }

    public static GlobalVariables.Location GetNewHint(int screenX, int screenY)
    {
        return new GlobalVariables.Location(-1, -1);
    }

    public static void UpdateHintsFirstPurpleUpdate() { }
    public static void UpdateHintsSecondPurpleUpdate() { }
    public static void UpdateHintsPurpleDetour() { }
    public static void UpdateHintsFirstBlueDetour() { }
    public static void UpdateHintsBlueBoss1() { }
    public static void UpdateHintsRedMiniDetour1() { }
    public static void UpdateHintsRedSwitchRoom() { }
    public static void UpdateHintsRedEndOfDetour() { }
    public static void UpdateHintsRedBossRoom() { }
    public static void UpdateHintsFinalRedRoom() { }
}
