using System.Collections.Generic;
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
    public void SlotIsSavedAndLoadedBackWhileAnotherSaveTypeIsDiscarded()
    {
        // As the slot menu does: every empty slot gets a blank state, so slot 0 is never null.
        GlobalVariables.LoadLevelStates();
        GlobalVariables.CreateBlankLevelState(0);
        LevelStateHolder blank = GlobalVariables.CreateBlankLevelState(1);
        GlobalVariables.CreateBlankLevelState(2);
        GlobalVariables.STATE_NUMBER = 1;
        GlobalVariables.CreateNewInitialLevelState(blank.LevelState, null);
        GlobalVariables.currentScreenX = 4;
        GlobalVariables.currentScreenY = 16;
        GlobalVariables.SetTileAt(60, 230, 104);
        GlobalVariables.MusicLevel = 3;
        GlobalVariables.DragClickDisabled = true;

        GlobalVariables.UpdateLevelState(1, new List<GlobalVariables.Location>(), 0.25f, 1.5f, 4410);
        GlobalVariables.SaveLevelStates();
        GlobalVariables.LoadLevelStates();

        LevelStateHolder loaded = GlobalVariables.GetLevelState(1);
        Assert.Equal(-1, GlobalVariables.GetLevelState(0).CurrScreenX);
        Assert.Equal(4, loaded.CurrScreenX);
        Assert.Equal(16, loaded.CurrScreenY);
        Assert.Equal(104, loaded.LevelState[230 * GlobalVariables.tileWidth + 60]);
        Assert.Equal(3, loaded.MusicLevel);
        Assert.True(loaded.DragClickDisabled);
        Assert.Equal(4410, loaded.CurrentSample);

        // Slot 0 carries the file's type: another game version's save is deleted on load.
        GlobalVariables.GetLevelState(0).SaveType = "Octothorpe0.99";
        GlobalVariables.SaveLevelStates();
        GlobalVariables.LoadLevelStates();

        Assert.Null(GlobalVariables.GetLevelState(1));
        Assert.False(File.Exists(Application.persistentDataPath + "/Dorch.sav"));
    }
}
