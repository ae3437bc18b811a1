/// <summary>
/// The scenes by build index, built in code as the scenes would hold them.
/// </summary>
public static class Scenes
{
    public static void Build(int buildIndex)
    {
    }
}
