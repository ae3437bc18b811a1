/// <summary>
/// The scenes by build index, built in code as the scenes would hold them: 0 is the main game,
/// the HJEM scenes follow.
/// </summary>
public static class Scenes
{
    public static void Build(int buildIndex)
    {
        if (buildIndex == 0)
        {
            MainScene.Build();
        }
        else
        {
            HJEMScenes.Build(buildIndex);
        }
    }
}
