/// <summary>
/// The data half of Levels: the world's tiles, the zone of each screen, and the menu, pause,
/// settings and intro screens, all indexed [y, x].
/// </summary>
public partial class Levels
{
    public static int[,] level1 = new int[253, 253];

    public static int[,] ZoneMap = new int[18, 18];

    public static int[,] SettingsMap = new int[15, 15];

    public static int[,] SettingsMap2 = new int[15, 15];

    public static int[,] MenuMap = new int[15, 15];

    public static int[,] PauseMap = new int[15, 15];

    public static int[,] FirstIntroMap = new int[15, 15];

    public static int[,] IntroMap1 = new int[15, 15];
}
