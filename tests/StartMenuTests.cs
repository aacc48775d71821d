/*
 * Drives a Game through text commands and checks the start menu's buttons and falling figures by
 * matching the text that show returns.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void NewGameListsTheLevelFoldersSortedWithoutTheTryOutAndLoadsTheGame()
    {
        Game game = new Game();
        // The try-out folder must be left out of the list, and the added folder A must sort before
        // Level1.
        Directory.CreateDirectory(Path.Combine(game.levels, "LevelAusprobieren"));
        Directory.CreateDirectory(Path.Combine(game.levels, "A"));
        string shown = game.Do("click StartMenu NewGame", "frames 2", "show");
        Assert.Equal(new[] { "A", "Level1" }, VorhandeneLevels.LevelList.Select(Path.GetFileName));
        Assert.Equal(0, VorhandeneLevels.LevelNumber);
        Assert.Contains("LevelLoader tag=LevelLoader", shown);
    }

    [Fact]
    public void LevelEditorButtonLoadsTheEditor()
    {
        Assert.Contains("LevelEditorManager tag=LevelEditorManager", new Game().Do("click StartMenu GoToLevelEditor", "frames 1", "show"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // After quitting, show prints nothing, so the output is empty.
        Assert.Equal("", new Game().Do("click StartMenu Quit", "show"));
    }

    [Fact]
    public void FiguresFallEvery101StepsAndAllGoAfterTheFiftyFirst()
    {
        Game game = new Game();
        string first = game.Do("frames 101", "show");
        Assert.Single(Regex.Matches(first, @"Player\(Clone\) tag=Player layer=6 pos=\(-?[0-8]\.\d\d, 8\.00"));
        // 101 plus 5049 frames make 5150, which holds fifty drops at multiples of 101.
        Assert.Equal(50, Regex.Matches(game.Do("frames 5049", "show"), "Player\\(Clone\\)").Count);
        // Frame 5151 is the fifty-first drop, after which no clone remains.
        Assert.DoesNotContain("Player(Clone)", game.Do("frames 1", "show"));
    }
}
