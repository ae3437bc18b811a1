using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveSlotTests
{
    public SaveSlotTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void ASaveOfAnotherGameVersionIsDiscardedOnLoad()
    {
        // As the slot menu does: every empty slot gets a blank state.
        GlobalVariables.LoadLevelStates();
        GlobalVariables.CreateBlankLevelState(0);
        GlobalVariables.CreateBlankLevelState(1);
        GlobalVariables.CreateBlankLevelState(2);

        // Slot 0 carries the file's type: another game version's save is deleted on load.
        GlobalVariables.GetLevelState(0).SaveType = "Octothorpe0.99";
        GlobalVariables.SaveLevelStates();
        GlobalVariables.LoadLevelStates();

        Assert.Null(GlobalVariables.GetLevelState(1));
        Assert.False(File.Exists(Application.persistentDataPath + "/Dorch.sav"));
    }
}
