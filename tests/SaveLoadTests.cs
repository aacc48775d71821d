/*
 * Covers the editor's level files: saving into a chosen folder, loading a folder back into the
 * editor, trying a level and returning, and playing a saved level from the start menu. The folder
 * path is the input line after the SaveLevel or LoadLevel click. The written Ebene1.json and
 * Items.json are read back with JsonUtility into LayerData and LevelItems.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    /// <summary>
    /// A drag command: move the pointer to the start, press Mouse0, move to the end, and release,
    /// with a frame after each step as in Game.Click.
    /// </summary>
    static string Drag(float x, float y, float toX, float toY)
    {
        return Game.At(x, y) + "\nframes 1\npress Mouse0\nframes 1\n" + Game.At(toX, toY) + "\nframes 1\nrelease Mouse0\nframes 1";
    }

    [Fact]
    public void SaveWritesTheLayersAndItemsIntoTheChosenFolderAndNothingIntoAMissingOne()
    {
        Game game = EditorTests.Editor();
        // The target folder exists before saving, while the second save names a folder that does
        // not exist.
        string dir = Directory.CreateDirectory(Path.Combine(game.levels, "Saved")).FullName;
        // Builds a grass tile at cell (0, -1), a narrator with the typed text "Hi", a door at (3,
        // 1), a laser at (6, 0), buttons at (-2, 0.25) and (1, 0.25), and background 1. In drag
        // mode the second button's wire end at (1, 0.75) is dragged onto the door joint. The door
        // is then clicked twice, which leaves it open on start.
        game.Do("click TileMenu ButtonClicked", "frames 1", "click Tile1 ButtonClicked", Game.Click(0.5f, -0.5f), Game.Item(31, 0, 0.5f), "type NarratorMenu Hi",
            "click NarratorMenu narratorText", Game.Item(34, 3, 1), Game.Item(36, 6, 0), Game.Item(35, -2, 0.25f), Game.Item(35, 1, 0.25f), "click Background1 changeBackground",
            "click LevelEditorManager equipCursor", Drag(1, 0.75f, 3, 2.2f), Game.Click(3, 1), Game.Click(3, 1), "click LevelEditorManager SaveLevel", dir,
            "click LevelEditorManager SaveLevel", dir + "/Missing");
        // Ground is layer 20, and its single tile "1" sits at (0, -1).
        LayerData ground = JsonUtility.FromJson<LayerData>(File.ReadAllText(dir + "/Ebene1.json"));
        Assert.Equal(20, ground.layerID);
        Assert.Equal("1 (0, -1, 0)", ground.tiles[0] + " " + ground.poses[0]);
        // Ids follow placement order, and poses[1] is the door. The laser keeps its default aim
        // point 3 above it, at (6, 3).
        LevelItems items = JsonUtility.FromJson<LevelItems>(File.ReadAllText(dir + "/Items.json"));
        Assert.Equal(new[] { 4, 7, 9, 8, 8 }, items.id);
        Assert.Equal("(3.00, 1.00, 0.00)", items.poses[1].ToString());
        Assert.Equal(new[] { "Hi" }, items.texte);
        Assert.Equal(new[] { 3, 1 }, items.connections);
        Assert.Equal("(6.00, 3.00)", items.laserAimPoints[0].ToString());
        Assert.Equal(new[] { true }, items.doorsOpen);
        Assert.Equal(1, items.backgroundId);
        // Saving to the missing folder does not create it.
        Assert.False(Directory.Exists(dir + "/Missing"));
    }

    [Fact]
    public void LoadReplacesWhatTheEditorHoldsWithTheChosenLevel()
    {
        Game game = EditorTests.Editor();
        // The editor first holds Spikes placed with Item29 at (-5, 0). LoadLevel on folder L
        // replaces them with two grass tiles and L's items.
        game.Level("L", "4:0,0.5 7:3,1 9:6,0 0:8,0.5 8:1,0.25", "\"texte\":[\"Hi\"],\"connections\":[1],\"doorsOpen\":[true],\"laserAimPoints\":[{\"x\":7,\"y\":2}],\"backgroundId\":1", "0,-1 1,-1");
        string shown = game.Do(Game.Item(29, -5, 0), "click LevelEditorManager LoadLevel", Path.Combine(game.levels, "L"), "frames 1", "show");
        Assert.Contains("Ground tag=Untagged layer=6 pos=(0.00, 0.00, 0.00) tiles=2", shown);
        Assert.DoesNotContain("Spikes(Clone)", shown);
        // After loading, the narrator image is tagged ItemImage and shows the Narrator sprite, and
        // the open door's OnOff switch is on.
        Assert.Contains("Narrator(Clone)/NarratorImage(Clone) tag=ItemImage layer=0 pos=(0.00, 0.50, 0.00) sprite=Narrator", shown);
        Assert.Equal("Hi", Game.Get<Narrator>("Narrator(Clone)").text);
        Assert.Contains("Door(Clone) tag=Item layer=0 pos=(3.00, 1.00, 0.00) sprite=DoorOpen", shown);
        Transform onOff = GameObject.Find("Door(Clone)").transform.Find("OnOff");
        Assert.True(Game.Get<Door>("Door(Clone)").openOnStart && onOff.GetComponent<ChangeSprite>().on);
        Assert.Equal("On", onOff.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("(7.00, 2.00, 0.00)", GameObject.Find("Laser(Clone)/AimPoint").transform.position.ToString());
        // The loaded player is static, and the camera centres on it at (8, 0.5) with z -10. The
        // button's wire connects to the door.
        Assert.Equal(RigidbodyType2D.Static, Game.Get<Rigidbody2D>("Player(Clone)").bodyType);
        Assert.Equal("(8.00, 0.50, -10.00)", Camera.main.transform.position.ToString());
        Assert.Equal("Door(Clone)", GameObject.Find("Button(Clone)").GetComponentInChildren<SpawnWire>().connections[0].name);
        Assert.Contains("sprite=Background1", shown);
    }

    [Fact]
    public void TryingNeedsAPlayerAndAFlagThenPlaysTheLevelAndComesBackToTheEditor()
    {
        Game game = EditorTests.Editor();
        // Trying a level with only a player opens ErrorMenu. After resume and an Item33 at (3, 1),
        // TestLevel writes LevelAusprobieren/Items.json and fires the transition's Start trigger
        // within 49 frames.
        Assert.Contains("\nErrorMenu ", game.Do(Game.Item(27, 0, 0.5f), "click LevelEditorManager TestLevel", "frames 60", "show"));
        game.Do("click ErrorMenu resume", Game.Item(33, 3, 1), "click LevelEditorManager TestLevel", "frames 49");
        Assert.Equal("Start", Game.Get<Animator>("Transition").lastTrigger);
        Assert.True(File.Exists(Path.Combine(game.levels, "LevelAusprobieren/Items.json")));
        // Four frames later the level plays, with the player active at (0, 0.5) and the flag at
        // (3, 1). Going back to the editor restores both, with the player on layer 6.
        string shown = game.Do("frames 4", "show");
        Assert.Contains("Brain/Player(Clone) tag=Player layer=8 pos=(0.00, 0.50, 0.00)", shown);
        Assert.Contains("FinishFlag(Clone) tag=Finish layer=0 pos=(3.00, 1.00, 0.00)", shown);
        shown = game.Do("press Escape", "frames 1", "click EscMenu goToLevelEditor", "frames 1", "show");
        Assert.Contains("LevelEditorManager", shown);
        Assert.Contains("\nPlayer(Clone) tag=Player layer=6 pos=(0.00, 0.50, 0.00)", shown);
        Assert.Contains("FinishFlag(Clone) tag=Finish layer=0 pos=(3.00, 1.00, 0.00)", shown);
    }

    [Fact]
    public void ALevelSavedInTheEditorPlaysInTheGameWithItsTilesAndItems()
    {
        Game game = new Game(false);
        string dir = Directory.CreateDirectory(Path.Combine(game.levels, "Mine")).FullName;
        // On an empty copy the pointer crosses cells (0, -1), (1, -1) and (2, -1) while Mouse0
        // stays pressed, painting three grass tiles. Item28 at (0, 0.5) and Item32 at (2, 0.5)
        // follow, and the level is saved into Mine.
        string built = game.Do("click StartMenu GoToLevelEditor", "frames 1", "click TileMenu ButtonClicked", "frames 1", "click Tile1 ButtonClicked", Game.At(0.5f, -0.5f), "frames 1",
            "press Mouse0", "frames 1", Game.At(1.5f, -0.5f), "frames 1", Game.At(2.5f, -0.5f), "frames 1", "release Mouse0", Game.Item(28, 0, 0.5f), Game.Item(32, 2, 0.5f),
            "click LevelEditorManager SaveLevel", dir, "show");
        // Mine is the only level folder, so NewGame plays it: three tiles, the Prisoner active and
        // the trashcan at (2, 0.5).
        string played = game.Do("press Escape", "frames 1", "click EscMenu toStartMenu", "frames 1", "click StartMenu NewGame", "frames 3", "show");
        Assert.Contains("Ground tag=Untagged layer=6 pos=(0.00, 0.00, 0.00) tiles=3", built);
        Assert.Contains("Ground tag=Untagged layer=6 pos=(0.00, 0.00, 0.00) tiles=3", played);
        Assert.Contains("Brain/Prisoner(Clone) tag=Player layer=8 pos=(0.00, 0.50, 0.00)", played);
        Assert.Contains("Trashcan(Clone) tag=Trashcan layer=0 pos=(2.00, 0.50, 0.00) sprite=Trashcan", played);
    }
}
