/*
 * Plays levels from the start menu. Most tests build a level folder with Game.Level on an empty
 * copy, made by Game(false), so item ids and positions are known. They then step frames with axes
 * and keys and read layers, velocities, animator triggers and the "show" listing. In that listing
 * the player in control is on layer 8, and the others are on layer 6.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void LoadingFillsTheLayersPlacesTheItemsAndStartsTheFirstPlayerTwoFramesLater()
    {
        Game game = new Game();
        // Two frames after NewGame the shipped level is loaded: 14 ground tiles, the Prisoner at
        // (-2, 0.5), narrator text and a wire to the door. At this point the Player is still on
        // layer 6.
        string shown = game.Do("click StartMenu NewGame", "frames 2", "show");
        Assert.Contains("Ground tag=Untagged layer=6 pos=(0.00, 0.00, 0.00) tiles=14", shown);
        Assert.Contains("Brain/Prisoner(Clone) tag=Player layer=6 pos=(-2.00, 0.50, 0.00)", shown);
        Assert.Contains("Brain/Player(Clone) tag=Player layer=6", shown);
        Assert.Contains("BackgroundSprite tag=Untagged layer=0 pos=(0.00, 0.00, 0.00) sprite=Background0", shown);
        Assert.Equal(RigidbodyType2D.Dynamic, Game.Get<Rigidbody2D>("Brain/Prisoner(Clone)").bodyType);
        Assert.StartsWith("Hallo!", Game.Get<Narrator>("Narrator(Clone)").text);
        Assert.Equal("Door(Clone)", Game.Get<SpawnWire>("connection (1)").connections.Single().name);
        // The third frame puts the Player on layer 8 and fires the transition's End trigger.
        shown = game.Do("frames 1", "show", "show Transition");
        Assert.Contains("Brain/Player(Clone) tag=Player layer=8", shown);
        Assert.Contains("lastTrigger=\"End\"", shown);
    }

    [Fact]
    public void LoadingKeepsTextsInOrderAimsLasersOpensDoorsAndLogsUnknownIds()
    {
        Game game = new Game(false);
        // The level mixes an unknown id 99 with backgroundId 5, and both values are printed in
        // "war das problem" lines. Loading still places the remaining items.
        game.Level("L", "4:0,0.5 99:1,1 4:2,0.5 9:4,0 7:6,1 0:8,0.5", "\"texte\":[\"Eins\",\"Zwei\"],\"laserAimPoints\":[{\"x\":7,\"y\":3}],\"doorsOpen\":[true],\"backgroundId\":5");
        string shown = game.Do("click StartMenu NewGame", "frames 1");
        Assert.Contains("99 war das problem", shown);
        Assert.Contains("5 war das problem", shown);
        // Texts are handed to the narrator items in placement order. laserAimPoints sets the
        // laser's AimPoint, and doorsOpen sets openOnStart.
        Assert.Equal(new[] { "Eins", "Zwei" }, GameObject.FindGameObjectsWithTag("Narrator").Select(n => n.GetComponent<Narrator>().text));
        Assert.Equal("(7.00, 3.00, 0.00)", GameObject.Find("Laser(Clone)/AimPoint").transform.position.ToString());
        Assert.True(Game.Get<Door>("Door(Clone)").openOnStart);
        // Two more frames, three in all, make the Player active.
        Assert.Contains("Brain/Player(Clone) tag=Player layer=8", game.Do("frames 2", "show"));
    }

    [Fact]
    public void TheActivePlayerRunsBothWaysJumpsFromGrassTilesAndCutsTheJump()
    {
        Game game = new Game();
        // Pressing Jump on the third frame gives the Player a y velocity of 12 and plays its sound
        // once, while the Prisoner's y velocity stays 0.
        game.Do("click StartMenu NewGame", "frames 3", "press Jump", "frames 1");
        Rigidbody2D body = Game.Get<Rigidbody2D>("Brain/Player(Clone)");
        Assert.Equal(12, body.velocity.y, 3);
        Assert.Equal(1, Game.Get<AudioSource>("Brain/Player(Clone)").playCount);
        Assert.Equal(0, Game.Get<Rigidbody2D>("Brain/Prisoner(Clone)").velocity.y);
        // Releasing Jump one frame later leaves a y velocity of 9.
        game.Do("release Jump", "frames 1");
        Assert.Equal(9, body.velocity.y, 3);
        // Ten frames to the right give an x velocity above 5, an unflipped sprite and a camera x
        // equal to the player's. Thirty frames to the left reverse both the velocity and the flip.
        game.Do("axis Horizontal 1", "frames 10");
        Assert.True(body.velocity.x > 5 && !Game.Get<SpriteRenderer>("Brain/Player(Clone)").flipX);
        Assert.Equal(body.transform.position.x, Camera.main.transform.position.x);
        game.Do("axis Horizontal -1", "frames 30");
        Assert.True(body.velocity.x < -5 && Game.Get<SpriteRenderer>("Brain/Player(Clone)").flipX);
    }

    [Fact]
    public void ATrapKillsThePlayerTheNextTakesOverAndWhenNoneIsLeftTheGameIsOver()
    {
        Game game = new Game(false);
        // The Player is at (0, 0.5), the Prisoner at (-3, 0.5) and id 2 at (1.5, 0.5). Walking
        // right for 15 frames kills the Player.
        game.Level("L", "0:0,0.5 1:-3,0.5 2:1.5,0.5");
        string shown = game.Do("click StartMenu NewGame", "frames 3", "axis Horizontal 1", "frames 15", "axis Horizontal 0", "show Brain/Player(Clone)");
        Assert.Contains("lastTrigger=\"Dead\"", shown);
        // The pattern needs the Player listing's third AudioSource to have played once and the two
        // before it not at all.
        Assert.Matches(@"AudioSource: playCount=0.*\n.*AudioSource: playCount=0.*\n.*AudioSource: playCount=1", shown);
        // Forty frames after the death the Prisoner is still waiting. Twenty more make it active
        // and put the dead Player on layer 6. After 100 more frames walking right, GameOverMenu
        // shows.
        Assert.Contains("Prisoner(Clone) tag=Player layer=6", game.Do("frames 40", "show"));
        shown = game.Do("frames 20", "show");
        Assert.Contains("Prisoner(Clone) tag=Player layer=8", shown);
        Assert.Contains("Brain/Player(Clone) tag=Player layer=6", shown);
        Assert.Contains("\nGameOverMenu ", game.Do("axis Horizontal 1", "frames 100", "show"));
    }

    [Fact]
    public void ALonePlayerFallingBelowMinus200EndsTheGameAndEscapeStaysShut()
    {
        Game game = new Game(false);
        // The lone Player starts at y -201, so GameOverMenu appears within three frames, and
        // Escape then opens no EscMenu.
        game.Level("L", "0:0,-201");
        string shown = game.Do("click StartMenu NewGame", "frames 3", "press Escape", "frames 1", "show", "show Brain/Player(Clone)");
        Assert.Contains("\nGameOverMenu ", shown);
        Assert.DoesNotContain("\nEscMenu ", shown);
        Assert.Contains("lastTrigger=\"Dead\"", shown);
    }

    [Fact]
    public void TheFinishFlagLoadsTheNextLevelOneSecondLaterAndAfterTheLastTheEnd()
    {
        Game game = new Game(false);
        // Each of the two levels places a Player or Prisoner next to an id 6 item at (0.5, 1).
        // Level A is still running after 45 frames, and level B's Prisoner appears by frame 55.
        // LevelNumber is then 1, and 60 frames later EndMenu follows the last level.
        game.Level("A", "0:0,0.5 6:0.5,1");
        game.Level("B", "1:0,0.5 6:0.5,1");
        Assert.Contains("Brain/Player(Clone)", game.Do("click StartMenu NewGame", "frames 45", "show"));
        Assert.Contains("Brain/Prisoner(Clone)", game.Do("frames 10", "show"));
        Assert.Equal(1, VorhandeneLevels.LevelNumber);
        Assert.Contains("EndMenu", game.Do("frames 60", "show"));
    }

    [Fact]
    public void EscapeTogglesTheEscMenuWhoseButtonsResumeOrLeave()
    {
        Game game = new Game();
        // Exercises each EscMenu button: resume hides the menu, goToLevelEditor and toStartMenu
        // switch scenes, and ecapeQuit leaves no Main Camera in the listing.
        Assert.Contains("\nEscMenu ", game.Do("click StartMenu NewGame", "frames 3", "press Escape", "frames 1", "release Escape", "show"));
        Assert.DoesNotContain("\nEscMenu ", game.Do("click EscMenu resume", "show"));
        Assert.Contains("LevelEditorManager", game.Do("press Escape", "frames 1", "click EscMenu goToLevelEditor", "frames 1", "show"));
        Assert.Contains("StartMenu", game.Do("press Escape", "frames 1", "click EscMenu toStartMenu", "frames 1", "show"));
        Assert.DoesNotContain("Main Camera", game.Do("click StartMenu NewGame", "frames 3", "press Escape", "frames 1", "click EscMenu ecapeQuit", "show"));
    }

    [Fact]
    public void WaitingPlayersWalkAfterTheActiveOneAndGoOnAfterItDies()
    {
        Game game = new Game(false);
        // Three players stand at x 0, -3 and -6, with a trap at 8. After 45 frames of walking
        // right the two waiting players have moved right too. After 61 more frames the Prisoner
        // has taken over.
        game.Level("L", "0:0,0.5 1:-3,0.5 0:-6,0.5 2:8,0.5");
        Assert.DoesNotContain("Exception", game.Do("click StartMenu NewGame", "frames 3", "axis Horizontal 1", "frames 45", "axis Horizontal 0"));
        // Taking index 2 from the tag search relies on its result following placement order, which
        // makes it the third player.
        Transform second = GameObject.Find("Prisoner(Clone)").transform, third = GameObject.FindGameObjectsWithTag("Player")[2].transform;
        Assert.True(second.position.x > -1 && third.position.x > -3);
        game.Do("frames 61");
        Assert.Equal(8, second.gameObject.layer);
        float before = third.position.x;
        // Forty more frames of walking right move the third player more than half a unit.
        game.Do("axis Horizontal 1", "frames 40");
        Assert.True(third.position.x > before + 0.5);
    }
}
