/*
 * Drives the level editor through the Game harness. Editor starts a game on a copy of the shipped
 * levels and clicks into the editor. Each test then types pointer moves, clicks, key presses and
 * frame steps, and checks tilemaps, component fields or the text printed by "show". Pointer
 * positions come from Game.At, which assumes the camera where it starts, so the camera test moves
 * it only at its end. Game disables parallel test runs, and lookups such as GameObject.Find read
 * the scene of the game the test started.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// Shared with the save and load tests. It steps one frame after the menu click before handing
    /// the game back.
    /// </summary>
    internal static Game Editor()
    {
        Game game = new Game();
        game.Do("click StartMenu GoToLevelEditor", "frames 1");
        return game;
    }

    /// <summary>
    /// Returns the name of the tile at cell (x, y, 0) of the tilemap object called map, or "" for
    /// an empty cell. Several cells can therefore be joined into one string, and an all-empty check
    /// compares with "".
    /// </summary>
    static string Tile(string map, int x, int y)
    {
        TileBase tile = Game.Get<Tilemap>(map).GetTile(new Vector3Int(x, y, 0));
        return tile == null ? "" : tile.name;
    }

    [Fact]
    public void TilesGoOnTheirOwnLayerUnderThePointerAndMouse1ClearsTheCell()
    {
        Game game = Editor();
        // Tile2 is chosen and clicked at world (0.5, 0.5), which is cell (0, 0). Tile1 then goes
        // to the same cell, and the pointer moves to (3.5, 3.5), cell (3, 3). The expected "Grass
        // Bush Grass" reads Ground, Foreground and the Cursor map at (3, 3), and Cursor cell (0,
        // 0) adds nothing. Both tiles share the cell on different layers, and the preview has left
        // the old cell.
        game.Do("click TileMenu ButtonClicked", "frames 1", "click Tile2 ButtonClicked", Game.Click(0.5f, 0.5f), "click TileMenu ButtonClicked", "click Tile1 ButtonClicked", Game.Click(0.5f, 0.5f), Game.At(3.5f, 3.5f), "frames 1");
        Assert.Equal("Grass Bush Grass", Tile("Ground", 0, 0) + " " + Tile("Foreground", 0, 0) + " " + Tile("Cursor", 3, 3) + Tile("Cursor", 0, 0));
        // Mouse button 1 at the same point empties the cell on both layers.
        game.Do(Game.Click(0.5f, 0.5f, 1));
        Assert.Equal("", Tile("Ground", 0, 0) + Tile("Foreground", 0, 0));
        // A click made between startHover and endHover places nothing at cell (1, 0). Neither does
        // a click at cell (2, 0) once Escape has opened its menu.
        game.Do("click LevelEditorManager startHover", Game.Click(1.5f, 0.5f), "click LevelEditorManager endHover", "press Escape", "frames 1", Game.Click(2.5f, 0.5f));
        Assert.Equal("", Tile("Ground", 1, 0) + Tile("Ground", 2, 0));
    }

    [Fact]
    public void ItemsFollowThePointerAsAnImageAndArePlacedOnClick()
    {
        Game game = Editor();
        // With Item27 chosen, a PlayerImage clone tagged ItemImage sits exactly at the pointer's
        // world point (1, 2), and the item panel has closed.
        string shown = game.Do("click ItemMenu ButtonClicked", "frames 1", "click Item27 ButtonClicked", Game.At(1, 2), "frames 1", "show");
        Assert.Contains("PlayerImage(Clone) tag=ItemImage layer=0 pos=(1.00, 2.00, 0.00)", shown);
        Assert.DoesNotContain("ItemPanel", shown);
        // Places the chosen player at (1, 0.5), then Item28 at (3, 0.5) and Item31 at (5, 0.5). In
        // the editor the player's body is static and it is not the active player, while the
        // Prisoner reports activePlayer.
        game.Do(Game.Click(1, 0.5f), Game.Item(28, 3, 0.5f), Game.Item(31, 5, 0.5f));
        Assert.Equal(RigidbodyType2D.Static, Game.Get<Rigidbody2D>("Brain/Player(Clone)").bodyType);
        Assert.False(Game.Get<PlayerMovement>("Brain/Player(Clone)").activePlayer);
        Assert.True(Game.Get<PlayerMovement>("Brain/Prisoner(Clone)").activePlayer);
        // The first "show" runs before typing, while placing Item31 has left the narrator menu
        // open. Confirming with narratorText stores the typed text on the Narrator, keeps the
        // image as its child tagged Ignore at the click point, and removes the menu.
        shown = game.Do("show", "type NarratorMenu Hallo Welt", "click NarratorMenu narratorText", "show");
        Assert.Contains("\nNarratorMenu ", shown);
        Assert.Contains("Narrator(Clone)/NarratorImage(Clone) tag=Ignore layer=0 pos=(5.00, 0.50, 0.00)", shown);
        Assert.Equal("Hallo Welt", Game.Get<Narrator>("Narrator(Clone)").text);
        Assert.Null(GameObject.Find("NarratorMenu"));
    }

    [Fact]
    public void Mouse1OverAnItemOnGrassRemovesItAndALaserWithItsParent()
    {
        Game game = Editor();
        // Grass goes to cells (0, -1) and (3, -1). Item29 and Item36 are then placed just above
        // them at y -0.2 and removed with mouse button 1 at the same points, leaving nothing
        // tagged Trap or Item.
        game.Do("click TileMenu ButtonClicked", "frames 1", "click Tile1 ButtonClicked", Game.Click(0.5f, -0.5f), Game.Click(3.5f, -0.5f));
        game.Do(Game.Item(29, 0, -0.2f), Game.Item(36, 3, -0.2f), Game.Click(0, -0.2f, 1), Game.Click(3, -0.2f, 1));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Trap"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Item"));
    }

    [Fact]
    public void DragModeStopsPlacingShowsLinksAndDragsItemsUntilAButtonIsChosen()
    {
        Game game = Editor();
        // A door goes to (0, 1) and a laser to (3, 0), then equipCursor switches to drag mode. In
        // drag mode a click at (6, 0) adds no second laser, and no item image follows the pointer.
        // The door's joint is listed 1.2 above the door and the laser's aim point 3 above the
        // laser.
        string shown = game.Do(Game.Item(34, 0, 1), Game.Item(36, 3, 0), "click LevelEditorManager equipCursor", "frames 1", Game.Click(6, 0), "show");
        Assert.DoesNotContain("ItemImage", shown);
        Assert.Single(GameObject.FindGameObjectsWithTag("Item"), g => g.name == "Laser(Clone)");
        Assert.Contains("Door(Clone)/connection/Joint tag=Joint layer=0 pos=(0.00, 2.20, 0.00) sprite=Joint", shown);
        Assert.Contains("Laser(Clone)/AimPoint tag=Ignore layer=0 pos=(3.00, 3.00, 0.00) sprite=AimPoint", shown);
        // Pressing on the door at (0, 0.5) and releasing at (-2, 0.5) leaves the door at exactly
        // (-2, 0.5). The door takes the pointer's point rather than keeping its 0.5 offset from
        // where it was grabbed.
        game.Do(Game.At(0, 0.5f), "frames 1", "press Mouse0", "frames 1", Game.At(-2, 0.5f), "frames 1", "release Mouse0", "frames 1");
        Assert.Equal("(-2.00, 0.50, 0.00)", Game.Get<Transform>("Door(Clone)").position.ToString());
        // Choosing an item button ends drag mode: onlyCurser is false and no joint or aim point
        // sprite is listed.
        shown = game.Do("click ItemMenu ButtonClicked", "click Item29 ButtonClicked", "frames 1", "show");
        Assert.False(Game.Get<LevelEditor>("LevelEditorManager").onlyCurser);
        Assert.DoesNotContain("sprite=Joint", shown);
        Assert.DoesNotContain("sprite=AimPoint", shown);
    }

    [Fact]
    public void AWireDraggedOntoAJointOverGrassConnectsOnceAndNeverToAButtonElsewhereItGoesBack()
    {
        Game game = Editor();
        // Grass at cells (3, 2) and (6, -1) lies under the door's joint at (3, 2.2) and the
        // laser's joint at (6, -0.6). Two Item35 buttons at (0, 0) and (-3, 0), the door at (3, 1)
        // and the laser at (6, 0) are placed before drag mode.
        game.Do("click TileMenu ButtonClicked", "frames 1", "click Tile1 ButtonClicked", Game.Click(3.5f, 2.5f), Game.Click(6.5f, -0.5f));
        game.Do(Game.Item(35, 0, 0), Game.Item(35, -3, 0), Game.Item(34, 3, 1), Game.Item(36, 6, 0), "click LevelEditorManager equipCursor");
        // Each entry is "fromX,fromY toX,toY" for one drag. The drags go onto the other button's
        // wire end, onto the door joint, onto the same joint again, onto the laser joint, and out
        // to empty space at (9, 9).
        string[] drags = { "0,0.5 -3,0.5", "-3,0.5 3,2.2", "3,2.2 3,2.2", "3,2.2 6,-0.6", "6,-0.6 9,9" };
        foreach (string drag in drags)
        {
            // Splitting on both space and comma yields the four coordinates in order.
            string[] p = drag.Split(' ', ',');
            game.Do(Game.At(float.Parse(p[0]), float.Parse(p[1])), "frames 1", "press Mouse0", "frames 1", Game.At(float.Parse(p[2]), float.Parse(p[3])), "frames 1", "release Mouse0", "frames 1");
            // After each drag ending on the door joint, the wire spans from (0, 0) to (3, 2.2).
            // Its length is √(3² + 2.2²) ≈ 3.72, and its right vector's x is 3 / 3.72 ≈ 0.81.
            if (drag.EndsWith("3,2.2"))
            {
                Transform end = Game.Get<Transform>("Button(Clone)/connection/connection (1)");
                Assert.Equal(3.72f, end.GetComponent<SpriteRenderer>().size.x, 2);
                Assert.Equal(0.81f, end.right.x, 2);
            }
        }
        // The wire holds the door and the laser's child named Laser once each, in that order, and
        // no button. Its position ends at (0, 0) with z -1.
        SpawnWire wire = Game.Get<SpawnWire>("Button(Clone)/connection/connection (1)");
        Assert.Equal(new[] { "Door(Clone)", "Laser" }, wire.connections.ConvertAll(c => c.name));
        Assert.Equal("(0.00, 0.00, -1.00)", wire.transform.position.ToString());
    }

    [Fact]
    public void ClickingADoorShowsItsSwitchWhichTogglesOpenOnStartAndBothSprites()
    {
        Game game = Editor();
        // A door is placed at (0, 1), and in drag mode a click on it shows its OnOff child with
        // the Off sprite. Each further click flips openOnStart and swaps both the switch sprite
        // and the door sprite. The click at (0, 0) removes the switch.
        game.Do(Game.Item(34, 0, 1), "click LevelEditorManager equipCursor", Game.Click(0, 1));
        Assert.Equal("Off", Game.Get<SpriteRenderer>("Door(Clone)/OnOff").sprite.name);
        game.Do(Game.Click(0, 1));
        Assert.True(Game.Get<Door>("Door(Clone)").openOnStart);
        Assert.Equal("On DoorOpen", Game.Get<SpriteRenderer>("Door(Clone)/OnOff").sprite.name + " " + Game.Get<SpriteRenderer>("Door(Clone)").sprite.name);
        game.Do(Game.Click(0, 1));
        Assert.False(Game.Get<Door>("Door(Clone)").openOnStart);
        Assert.Equal("Off DoorClosed", Game.Get<SpriteRenderer>("Door(Clone)/OnOff").sprite.name + " " + Game.Get<SpriteRenderer>("Door(Clone)").sprite.name);
        game.Do(Game.Click(0, 0));
        Assert.Null(GameObject.Find("Door(Clone)/OnOff"));
    }

    [Fact]
    public void ABackgroundButtonShowsItsSpriteAndSetsTheBackgroundId()
    {
        Game game = Editor();
        // changeBackground on Background1 both swaps BackgroundSprite to Background1 and sets
        // LevelManager.instance.backgroundId to 1.
        Assert.Contains("BackgroundSprite tag=Untagged layer=0 pos=(0.00, 0.00, 0.00) sprite=Background1", game.Do("click Background1 changeBackground", "show"));
        Assert.Equal(1, LevelManager.instance.backgroundId);
    }

    [Fact]
    public void MenusOpenOneAtATimeEscapeClosesThemAndClearEditorEmptiesAll()
    {
        Game game = Editor();
        // Opening ItemMenu closes the tile panel, and clicking ItemMenu again closes its own
        // panel. SwitchTheme 1 on TileMenu shows the item panel instead of the tile panel, and
        // Escape replaces the panels with EscMenu.
        Assert.DoesNotContain("TilePanel", game.Do("click TileMenu ButtonClicked", "click ItemMenu ButtonClicked", "show"));
        Assert.DoesNotContain("ItemPanel", game.Do("click ItemMenu ButtonClicked", "show"));
        string shown = game.Do("click TileMenu SwitchTheme 1", "show");
        Assert.True(shown.Contains("ItemPanel") && !shown.Contains("TilePanel"));
        shown = game.Do("press Escape", "frames 1", "show");
        Assert.True(shown.Contains("\nEscMenu ") && !shown.Contains("ItemPanel"));
        // Escape is released and pressed again, and then a grass tile, a player and a door are
        // placed. ClearEditor then leaves Ground with zero tiles and no player or door.
        game.Do("release Escape", "press Escape", "frames 1", "click TileMenu ButtonClicked", "frames 1", "click Tile1 ButtonClicked", Game.Click(0.5f, 0.5f), Game.Item(27, 2, 0.5f), Game.Item(34, 4, 1));
        shown = game.Do("click LevelEditorManager ClearEditor", "frames 1", "show");
        Assert.Contains("Ground tag=Untagged layer=6 pos=(0.00, 0.00, 0.00) tiles=0", shown);
        Assert.DoesNotContain("(Clone) tag=Player", shown);
        Assert.DoesNotContain("Door(Clone)", shown);
    }

    [Fact]
    public void TheCameraMovesWithTheAxesZoomsWithinBoundsAndStaysStillUnderTheEscMenu()
    {
        Game game = Editor();
        // Four frames with Horizontal 1 and Vertical -1 move the camera to (2, -2) and keep z at
        // -10. Scroll 1 brings orthographicSize to 1, and scroll -10 brings it to 40.
        game.Do("axis Horizontal 1", "axis Vertical -1", "frames 4", "axis Horizontal 0", "axis Vertical 0", "axis Mouse ScrollWheel 1", "frames 1");
        Assert.Equal("(2.00, -2.00, -10.00)", Camera.main.transform.position.ToString());
        Assert.Equal(1, Camera.main.orthographicSize);
        game.Do("axis Mouse ScrollWheel -10", "frames 1");
        Assert.Equal(40, Camera.main.orthographicSize);
        // With EscMenu open, five frames of Horizontal 1 and scroll 1 leave both position and size
        // unchanged.
        game.Do("axis Mouse ScrollWheel 0", "press Escape", "frames 1", "axis Horizontal 1", "axis Mouse ScrollWheel 1", "frames 5");
        Assert.Equal("(2.00, -2.00, -10.00)", Camera.main.transform.position.ToString());
        Assert.Equal(40, Camera.main.orthographicSize);
    }

    [Fact]
    public void InTheEditorConnectionsAndAimPointsShowOnlyInDragMode()
    {
        Game game = Editor();
        // Outside drag mode the button and laser show no connection objects and no aim point
        // sprite. After equipCursor, the listing shows the button's wire at (0, 0.5, -1) and the
        // laser joint at (3, -0.6), 0.6 below the laser.
        string shown = game.Do(Game.Item(35, 0, 0), Game.Item(36, 3, 0), "show");
        Assert.DoesNotContain("connection", shown);
        Assert.DoesNotContain("sprite=AimPoint", shown);
        shown = game.Do("click LevelEditorManager equipCursor", "frames 1", "show");
        Assert.Contains("Button(Clone)/connection/connection (1) tag=Untagged layer=0 pos=(0.00, 0.50, -1.00) sprite=Wire", shown);
        Assert.Contains("Laser(Clone)/Laser/connection/Joint tag=Joint layer=0 pos=(3.00, -0.60, 0.00) sprite=Joint", shown);
        Assert.Contains("sprite=AimPoint", shown);
    }
}
