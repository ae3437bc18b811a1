/// <summary>
/// Scene 0, the main game.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
    }
}
