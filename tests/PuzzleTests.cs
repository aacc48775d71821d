/*
 * Checks level mechanics in play: narrator text boxes, buttons wired to doors and lasers, laser
 * aim and hit points, cop patrols, trashcans and waypoint platforms. Each test writes its own
 * level with Game(false) and Game.Level. It then steps frames, one or several at a time, and reads
 * component fields, LineRenderer points or the "show" listing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
    [Fact]
    public void NarratorsTypeLetterByLetterOneAfterTheOtherThenTheBoxHides()
    {
        Game game = new Game(false);
        // A Player and two narrators with the texts "Hi" and "Yo". Two frames after NewGame the
        // textbox image and text are enabled.
        game.Level("L", "0:0,0.5 4:0,0.5 4:0.5,0.5", "\"texte\":[\"Hi\",\"Yo\"]");
        game.Do("click StartMenu NewGame", "frames 2");
        Assert.True(Game.Get<Image>("Textbox").enabled && Game.Get<Text>("Textbox/Text").enabled);
        // On each frame the box text is recorded when it differs from the last recorded entry,
        // seen[^1], and the first frame showing "Yo" is kept. The loop stops once the image is
        // disabled or after 400 frames.
        List<string> seen = new List<string>();
        int yo = 0, hidden = 0;
        for (int frame = 0; frame < 400 && hidden == 0; frame++)
        {
            string text = Game.Get<Text>("Textbox/Text").text;
            if (seen.Count == 0 || seen[^1] != text) seen.Add(text);
            if (text == "Yo" && yo == 0) yo = frame;
            if (!Game.Get<Image>("Textbox").enabled) hidden = frame;
            game.Do("frames 1");
        }
        // The text grows one letter per change and is cleared between the two narrators. The box
        // hides 150 to 156 frames after "Yo" is complete, and the text and the narrator's collider
        // are turned off with it.
        Assert.Equal(new[] { "", "H", "Hi", "", "Y", "Yo" }, seen);
        Assert.InRange(hidden - yo, 150, 156);
        Assert.False(Game.Get<Text>("Textbox/Text").enabled);
        Assert.False(Game.Get<CapsuleCollider2D>("Narrator(Clone)").enabled);
    }

    [Fact]
    public void AnEmptyNarratorShowsTheBoxAndTypesNothing()
    {
        Game game = new Game(false);
        // An empty text keeps the box and its text component enabled for 30 frames, with nothing
        // typed.
        game.Level("L", "0:0,0.5 4:0,0.5", "\"texte\":[\"\"]");
        game.Do("click StartMenu NewGame", "frames 30");
        Assert.True(Game.Get<Image>("Textbox").enabled && Game.Get<Text>("Textbox/Text").enabled);
        Assert.Equal("", Game.Get<Text>("Textbox/Text").text);
    }

    [Fact]
    public void AButtonPowersTheDoorAndTheLaserItsWireConnects()
    {
        Game game = new Game(false);
        // Doors stand at (5, 1) and (7, 1), a laser at (10, 0) aims at (10, 3), and buttons sit at
        // (1, 0.25) and (2, 0.25). doorsOpen closes the first door and opens the second. After 40
        // frames the closed door is on layer 6 and the open one on layer 0, and the laser line has
        // length.
        game.Level("L", "0:0,0.5 7:5,1 7:7,1 9:10,0 8:1,0.25 8:2,0.25", "\"connections\":[1,3],\"doorsOpen\":[false,true],\"laserAimPoints\":[{\"x\":10,\"y\":3}]");
        string shown = game.Do("click StartMenu NewGame", "frames 40", "show");
        Assert.Contains("Door(Clone) tag=Item layer=6 pos=(5.00, 1.00, 0.00) sprite=DoorClosed", shown);
        Assert.Contains("Door(Clone) tag=Item layer=0 pos=(7.00, 1.00, 0.00) sprite=DoorOpen", shown);
        LineRenderer line = Game.Get<LineRenderer>("Laser(Clone)/Laser");
        Assert.NotEqual(line.positions[0], line.positions[1]);
        // Twenty frames of walking right push the button at (2, 0.25) down. Then both doors show
        // open, a door's collider is disabled, and the laser line collapses to one point.
        shown = game.Do("axis Horizontal 1", "frames 20", "show");
        Assert.Contains("Door(Clone) tag=Item layer=0 pos=(5.00, 1.00, 0.00) sprite=DoorOpen", shown);
        Assert.Contains("Door(Clone) tag=Item layer=0 pos=(7.00, 1.00, 0.00) sprite=DoorOpen", shown);
        Assert.Contains("Button(Clone) tag=Button layer=0 pos=(2.00, 0.25, 0.00) sprite=ButtonDown", shown);
        Assert.False(Game.Get<BoxCollider2D>("Door(Clone)").enabled);
        Assert.Equal(line.positions[0], line.positions[1]);
    }

    [Fact]
    public void ALaserTurnsToItsAimAndStopsAtWhatItHitsAGrassTileOrRunsItsWholeLength()
    {
        Game game = new Game(false);
        // The Player stands at (6, 0.5), and lasers sit at (0, 0.5), (10, 5), (12, 0.5) and (-6,
        // 2), with aim points in the same order. A cop is at (19.2, 0.5), and grass lies at cells
        // (-4, -1), (-3, -1) and 18 to 20 on row -1.
        game.Level("L", "0:6,0.5 9:0,0.5 9:10,5 3:19.2,0.5 9:12,0.5 9:-6,2",
            "\"laserAimPoints\":[{\"x\":3,\"y\":0.5},{\"x\":10,\"y\":8},{\"x\":15,\"y\":0.5},{\"x\":-2,\"y\":-1}]", "-4,-1 -3,-1 18,-1 19,-1 20,-1");
        game.Do("click StartMenu NewGame", "frames 25");
        // The lines are read in tag-search order, which the checks take to be placement order.
        LineRenderer[] lines = System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("Item"), g => g.GetComponentInChildren<LineRenderer>());
        // At frame 25 the first laser's line still has zero length.
        Assert.Equal(lines[0].positions[0], lines[0].positions[1]);
        game.Do("frames 20");
        // The cop's walkingspeed is -100 on two frames in a row. Holding the third laser's powered
        // flag true for one frame then reverses it.
        float speed = Game.Get<CopPatrol>("Cop(Clone)").walkingspeed;
        game.Do("frames 1");
        Assert.Equal(-100, speed);
        Assert.Equal(speed, Game.Get<CopPatrol>("Cop(Clone)").walkingspeed);
        lines[2].GetComponent<Laser>().powered = true;
        game.Do("frames 1");
        lines[2].GetComponent<Laser>().powered = false;
        game.Do("frames 1");
        Assert.Equal(-speed, Game.Get<CopPatrol>("Cop(Clone)").walkingspeed);
        // The first laser stops at x 5.6, 0.4 before the Player's centre, and the upward one ends
        // at y 105.3. The third stops 0.4 short of the cop. The fourth heads along (4, -3) from
        // (-6, 2) and meets the grass top y 0 after 2/3 of the aim distance, at x = -6 + 4·2/3 ≈
        // -3.33. The Player ends Dead.
        Assert.Equal(5.6f, lines[0].positions[1].x, 2);
        Assert.Equal(0.5f, lines[0].positions[1].y, 2);
        Assert.Equal(105.3f, lines[1].positions[1].y, 2);
        Assert.Equal(Game.Get<Transform>("Cop(Clone)").position.x - 0.4f, lines[2].positions[1].x, 2);
        Assert.Equal("(-3.33, 0.00, 0.00)", lines[3].positions[1].ToString());
        Assert.Equal("Dead", Game.Get<Animator>("Brain/Player(Clone)").lastTrigger);
    }

    [Fact]
    public void ACopWalksOnGrassTilesTurnsAtTheirEndAndAtAWallAndStandsStillInTheEditor()
    {
        Game game = new Game(false);
        // Cops at (0, 0.5) and (10, 0.5) stand on grass cells -1 to 1 and 9 to 12 on row -1. A
        // closed door at (11.5, 1) stands on the second stretch, and the Player is far off at -10.
        game.Level("L", "0:-10,0.5 3:0,0.5 3:10,0.5 7:11.5,1", "\"doorsOpen\":[false]", "-1,-1 0,-1 1,-1 9,-1 10,-1 11,-1 12,-1");
        game.Do("click StartMenu NewGame", "frames 3");
        Transform[] cops = System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("Trap"), g => g.transform);
        // first and second track the lowest localScale.x seen, so a value of -1 shows that the cop
        // turned. furthest tracks the first cop's rightmost x.
        float first = 0, second = 0, furthest = 0;
        for (int frame = 0; frame < 90; frame++)
        {
            game.Do("frames 1");
            first = Mathf.Min(first, cops[0].localScale.x);
            second = Mathf.Min(second, cops[1].localScale.x);
            furthest = System.Math.Max(furthest, cops[0].position.x);
            // On every one of the 90 frames the first cop stays within -0.8 to 1.8 and the second
            // within 9.3 to 10.7.
            Assert.InRange(cops[0].position.x, -0.8f, 1.8f);
            Assert.InRange(cops[1].position.x, 9.3f, 10.7f);
        }
        Assert.True(furthest > 1.5f && first == -1);
        Assert.Equal(-1, second);
        // In the editor a cop placed with Item30 at (0, 0) is still at x 0 after 20 frames, with a
        // static body.
        game.Do("press Escape", "frames 1", "release Escape", "click EscMenu goToLevelEditor", "frames 1", Game.Item(30, 0, 0), "frames 20");
        Assert.Equal(0, Game.Get<Transform>("Cop(Clone)").position.x);
        Assert.Equal(RigidbodyType2D.Static, Game.Get<Rigidbody2D>("Cop(Clone)").bodyType);
    }

    [Fact]
    public void APlayerTouchingATrashcanFillsIt()
    {
        Game game = new Game(false);
        // A trashcan at (0.5, 0.5), touched by the Player, shows TrashcanFull two frames after
        // NewGame.
        game.Level("L", "0:0,0.5 5:0.5,0.5");
        Assert.Contains("sprite=TrashcanFull", game.Do("click StartMenu NewGame", "frames 2", "show"));
    }

    [Fact]
    public void APlatformGoesToItsWaypointsInTurnCarryingAPlayerAndStopsWithOnlyOne()
    {
        Game game = new Game(false);
        // The Player is at -5 and the Prisoner at (0, 0.6). Platforms stand at (0, 0) and (0,
        // -10), with a trashcan at (0, -0.6).
        game.Level("L", "0:-5,0.5 1:0,0.6 10:0,0 10:0,-10 5:0,-0.6");
        game.Do("click StartMenu NewGame", "frames 1");
        WaypointFollower[] platforms = System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("Item"), g => g.GetComponentInChildren<WaypointFollower>());
        // Removing the second platform's second waypoint leaves it with one waypoint.
        platforms[1].waypoints.RemoveAt(1);
        game.Do("frames 50");
        // After 50 frames the first platform and the Prisoner both reach x ≈ 2. After 48 more
        // frames the platform is at 3.8 to 4, and after 100 more it is back near 0. The second
        // platform then has DauerhaftAus set and a static body.
        Assert.Equal(2, platforms[0].transform.position.x, 1);
        Assert.Equal(2, GameObject.Find("Prisoner(Clone)").transform.position.x, 1);
        game.Do("frames 48");
        Assert.InRange(platforms[0].transform.position.x, 3.8f, 4);
        game.Do("frames 100");
        Assert.InRange(platforms[0].transform.position.x, 0, 0.3f);
        Assert.True(platforms[1].DauerhaftAus);
        Assert.Equal(RigidbodyType2D.Static, platforms[1].GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void InTheGameEveryConnectionShowsButNotTheJointsNorTheWireEnd()
    {
        // On the shipped level the door's joint and the button's wire end at (4, 0.75, -1) are
        // listed with no sprite field.
        string shown = new Game().Do("click StartMenu NewGame", "frames 2", "show");
        Assert.Contains("Door(Clone)/connection/Joint tag=Joint layer=0 pos=(6.00, 2.20, 0.00)\n", shown);
        Assert.Contains("Button(Clone)/connection/connection (1) tag=Untagged layer=0 pos=(4.00, 0.75, -1.00)\n", shown);
        Assert.DoesNotContain("sprite=Joint", shown);
    }
}
