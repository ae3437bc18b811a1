/*
 * Tests of the settings pages. Each test continues slot 0 on screen (5,15), pauses, opens settings
 * from pause cell (9,7), then clicks cells of the menu grid and checks the global settings and
 * labels those clicks change.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The settings pages worked from the pause screen.
/// </summary>
public class SettingsRuleTests
{
    /// <summary>
    /// Starts a fresh player through Play.ContinueWith, so each test gets a new scene and a new
    /// temporary save folder.
    /// </summary>
    static SettingsController OpenSettings()
    {
        Play.ContinueWith(5, 15, 4, 0);
        Play.Lines("press PauseK", "wait 0.1", "release PauseK", "wait 0.1", "cell 9 7");
        Play.Click();
        return GlobalVariables.GC.settingsController;
    }

    static void ClickCell(int x, int y)
    {
        Play.Lines("cell " + x + " " + y);
        Play.Click();
    }

    [Fact]
    public void TheSecondPageSetsTheEffectsTheInputAndTheSurround()
    {
        SettingsController settings = OpenSettings();
        // Cell (14,14) opens the second page, and cell (0,14) below returns from it to the
        // settings root.
        ClickCell(14, 14);
        Assert.True(settings.SettingsMenu2.activeSelf);

        ClickCell(2, 2);
        Assert.Equal(1f, GlobalVariables.BloomSetting.intensity.value);
        ClickCell(12, 2);
        Assert.Equal(0.15f, GlobalVariables.AberrationSetting.intensity.value);
        ClickCell(3, 4);
        Assert.True(GlobalVariables.GooFlashDisabled);
        ClickCell(2, 9);
        Assert.True(GlobalVariables.DragClickDisabled);
        ClickCell(10, 6);
        Assert.Equal(2, GlobalVariables.SurroundLevel);
        Assert.Equal(1, GlobalVariables.EnableXSurroundAmount);

        ClickCell(0, 14);
        Assert.True(settings.Root.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ArabicLabelsAreJoinedForDisplay()
    {
        SettingsController settings = OpenSettings();
        ClickCell(14, 0);
        ClickCell(11, 5);

        Assert.Equal("AE", GlobalVariables.GetCurrentLanguage());
        // Joined Arabic is drawn in presentation forms, U+FE70 to U+FEFF, so at least one such
        // character must appear in the label.
        Assert.Contains(settings.Texts[0].text, c => c >= '\uFE70' && c <= '\uFEFF');
        Assert.Empty(Engine.Exceptions);
    }
}
