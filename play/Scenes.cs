/*
 * Builds in code what scene and prefab assets would hold. Register must run before any scene
 * loads. It makes the two background sprites, three tile kinds, eleven item prefabs and an image
 * prefab for each item, then registers a builder for build indices 0 to 3, which Engine.LoadScene
 * calls before sending Awake. The prefabs are made once and kept out of the scene roots, so every
 * load reuses the same ones. Make places a new object under an optional parent, and Add attaches a
 * component and fills its fields by name, so an object or component must exist before the Add that
 * receives it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// What Unity's scene and prefab files would hold: the four scenes by build index and the item prefabs.
/// Art is a placeholder: a sprite is only a name.
/// </summary>
public static class Scenes
{
    static GameObject[] prefabs;
    static GameObject[] images;
    static List<CustomTile> tiles;
    static List<Sprite> backgrounds;

    public static void Register()
    {
        backgrounds = new List<Sprite> { Art("Background0"), Art("Background1") };
        // Each tile pairs an id string with the tilemap it belongs on, e.g. id "1" is Grass on the
        // Ground map.
        tiles = new List<CustomTile>
        {
            new CustomTile { tile = new TileBase { name = "Sky" }, id = "0", tilemap = LevelManager.Tilemaps.Background },
            new CustomTile { tile = new TileBase { name = "Grass" }, id = "1", tilemap = LevelManager.Tilemaps.Ground },
            new CustomTile { tile = new TileBase { name = "Bush" }, id = "2", tilemap = LevelManager.Tilemaps.Foreground }
        };
        prefabs = new[] { Player("Player"), Player("Prisoner"), Spikes(), Cop(), Narrator(), Trashcan(), FinishFlag(), Door(), Button(), Laser(), MovingPlatform() };
        // Images follow prefabs one for one: images[i] is named after prefabs[i], e.g.
        // "LaserImage" with the sprite "Laser", and is tagged ItemImage.
        images = prefabs.Select(p => Prefab(p.name + "Image", "ItemImage", 0, "sprite", Art(p.name))).ToArray();
        Engine.AddScene(0, StartMenuScene);
        Engine.AddScene(1, LevelEditorScene);
        Engine.AddScene(2, GameScene);
        Engine.AddScene(3, () =>
        {
            Camera();
            Add<GameSaving>(Make("EndMenu"));
        });
    }

    static void StartMenuScene()
    {
        Camera();
        Add<StartMenu>(Make("StartMenu"), "prefab", prefabs[0]);
    }

    static void LevelEditorScene()
    {
        GameObject camera = Camera();
        Shared(out List<Tilemap> maps, out GameObject background, out Animator transition, out GameObject escMenu);
        Tilemap cursor = Add<Tilemap>(Make("Cursor"));
        GameObject narratorMenu = Make("NarratorMenu");
        // Arguments are evaluated first, so the InputField is added before GameSaving. GameSaving
        // then receives it in its input field and comes second in the component list.
        Add<GameSaving>(narratorMenu, "input", Add<InputField>(narratorMenu));
        narratorMenu.SetActive(false);
        GameObject errorMenu = Menu("ErrorMenu");
        Add<FreeCameraMovement>(camera, "escMenuUI", escMenu, "narratorMenuUI", narratorMenu);

        GameObject tilePanel = Make("TilePanel"), itemPanel = Make("ItemPanel");
        // 27 + 11 = 38 slots. Slots 0 to 2 hold the tile buttons, 27 to 37 hold the item buttons,
        // whose id equals their slot, and 3 to 26 stay null.
        ItemController[] buttons = new ItemController[27 + prefabs.Length];
        for (int i = 0; i < tiles.Count; i++)
        {
            buttons[i] = Add<ItemController>(Make("Tile" + i, tilePanel.transform), "id", i, "tileplacement", true);
        }
        for (int i = 27; i < buttons.Length; i++)
        {
            buttons[i] = Add<ItemController>(Make("Item" + i, itemPanel.transform), "id", i);
        }
        List<GameObject> panels = new List<GameObject> { tilePanel, itemPanel };
        // Each SubMenu gets the other panel as TileMenu, its own panel as ownTiles, and both
        // panels as Themes.
        Add<SubMenu>(Make("TileMenu"), "TileMenu", new List<GameObject> { itemPanel }, "ownTiles", new List<GameObject> { tilePanel }, "Themes", panels);
        Add<SubMenu>(Make("ItemMenu"), "TileMenu", new List<GameObject> { tilePanel }, "ownTiles", new List<GameObject> { itemPanel }, "Themes", panels);
        tilePanel.SetActive(false);
        itemPanel.SetActive(false);
        for (int i = 0; i < backgrounds.Count; i++)
        {
            Add<Background>(Make("Background" + i), "SpriteBackground", background, "id", i);
        }

        GameObject manager = Make("LevelEditorManager", null, "LevelEditorManager");
        Add<LevelEditor>(manager, "defaultTilemap", cursor, "escMenuUI", escMenu, "errorMenuUI", errorMenu, "narratorMenuUI", narratorMenu,
            "itemButtons", buttons, "itemPrefabs", prefabs, "itemImage", images, "TileMenu", panels);
        Add<LevelManager>(manager, "tilemaps", maps, "background", background, "sprite", backgrounds, "tiles", tiles,
            "transition", transition, "defaultTilemap", cursor, "errorMenuUI", errorMenu);
    }

    static void GameScene()
    {
        Camera();
        Shared(out List<Tilemap> maps, out GameObject background, out Animator transition, out GameObject escMenu);
        GameObject gameOverMenu = Menu("GameOverMenu");
        // Scene 2 makes its own Brain, given the game over menu, since Shared adds a Brain only in
        // scene 1.
        Add<Brain>(Make("Brain", null, "Brain"), "GameOverMenu", gameOverMenu);
        Add<LevelLoader>(Make("LevelLoader", null, "LevelLoader"), "tiles", tiles, "itemPrefabList", prefabs, "background", background,
            "sprite", backgrounds, "transition", transition, "escMenuUI", escMenu, "gameOverMenu", gameOverMenu, "tilemaps", maps);
        GameObject textbox = Make("Textbox", null, "Textbox");
        // The Textbox Image and its Text child start disabled, so ShowAll prints no text for them
        // until something enables them.
        Add<Image>(textbox, "enabled", false);
        Add<TextWriter>(textbox);
        Add<Text>(Make("Text", textbox.transform), "enabled", false);
    }

    // what scenes 1 and 2 share
    static void Shared(out List<Tilemap> maps, out GameObject background, out Animator transition, out GameObject escMenu)
    {
        // Maps come back in Background, Ground, Foreground order. Ground, at index 1, is the only
        // one with a collider and is put on layer 6, the layer the ground masks 1 << 6 = 64
        // select.
        maps = new[] { "Background", "Ground", "Foreground" }.Select(n => Add<Tilemap>(Make(n))).ToList();
        maps[1].gameObject.layer = 6;
        Add<TilemapCollider2D>(maps[1].gameObject);
        background = Make("BackgroundSprite");
        Add<SpriteRenderer>(background, "sprite", backgrounds[0]);
        background.SetActive(false);
        transition = Add<Animator>(Make("Transition"));
        escMenu = Menu("EscMenu");
        // LoadScene sets activeScene before calling the builder, so this check sees the scene
        // being built: 1 for the editor, 2 for the game.
        if (Engine.activeScene == 1)
        {
            Add<Brain>(Make("Brain", null, "Brain"));
        }
    }

    static GameObject Camera()
    {
        // The MainCamera tag is how Camera.main finds this camera, and Engine's mouse handling
        // sends nothing without it.
        GameObject camera = Make("Main Camera", null, "MainCamera", 0, 0, 0, -10);
        Add<Camera>(camera);
        return camera;
    }

    static GameObject Menu(string name)
    {
        GameObject menu = Make(name);
        Add<GameSaving>(menu);
        menu.SetActive(false);
        return menu;
    }

    // the item prefabs, in itemPrefabs order
    static GameObject Player(string name)
    {
        // Player and Prisoner are the same build, each with its own name and sprite and a 0.8 by 1
        // box, both tagged Player and put on layer 6.
        GameObject p = Item(name, "Player", name, 0.8f, 1);
        p.layer = 6;
        Add<Rigidbody2D>(p);
        Add<Animator>(p);
        AudioSource jump = Add<AudioSource>(p), fall = Add<AudioSource>(p), death = Add<AudioSource>(p);
        // The LayerMask casts are needed because Add sets fields by reflection, which applies no
        // user-defined conversion from int; 1 << 6 = 64 selects layer 6, the Ground tilemap's
        // layer.
        Add<PlayerMovement>(p, "acceleration", 9, "deceleration", 9, "topSpeed", 12f, "friction", 0.2f, "jumpForce", 12f, "velocityPower", 0.9f,
            "jumpCutMultiplier", 0.5f, "jumpCoyoteTime", 0.1f, "jumpBuffer", 0.1f, "fallGravity", 1.5f, "gravityScale", 1f,
            "groundLayer", (LayerMask)(1 << 6), "inactiveGroundLayer", (LayerMask)(1 << 6), "jumpSound", jump, "fallSound", fall);
        Add<PlayerInteraction>(p, "deathSound", death);
        Add<Following>(p);
        return p;
    }

    static GameObject Spikes()
    {
        return Item("Spikes", "Trap", "Spikes", 1, 0.5f);
    }

    static GameObject Cop()
    {
        GameObject cop = Item("Cop", "Trap", "Cop", 0.8f, 1);
        Rigidbody2D rb = Add<Rigidbody2D>(cop);
        Add<Animator>(cop);
        // GroundCheck sits 0.5 right of the cop's centre and 0.6 below it, just under the bottom
        // of its 1-high box.
        GameObject groundCheck = Make("GroundCheck", cop.transform, "Untagged", 0, 0.5f, -0.6f);
        Add<CopPatrol>(cop, "rb", rb, "walkingspeed", 100f, "groundCheck", groundCheck.transform, "groundLayer", (LayerMask)(1 << 6), "coll", cop.GetComponent<BoxCollider2D>());
        return cop;
    }

    static GameObject Narrator()
    {
        GameObject narrator = Prefab("Narrator", "Narrator", 0, "sprite", Art("Narrator"));
        Add<CapsuleCollider2D>(narrator);
        Add<Narrator>(narrator);
        Add<InteractWithItem>(narrator);
        return narrator;
    }

    static GameObject Trashcan()
    {
        GameObject trashcan = Item("Trashcan", "Trashcan", "Trashcan", 1, 1);
        Add<ChangeSprite>(trashcan, "newSprite", Art("TrashcanFull"));
        return trashcan;
    }

    static GameObject FinishFlag()
    {
        GameObject flag = Item("FinishFlag", "Finish", "FinishFlag", 1, 2);
        Add<Finish>(flag);
        return flag;
    }

    static GameObject Door()
    {
        GameObject door = Item("Door", "Item", "DoorClosed", 1, 2);
        Add<Door>(door);
        Add<ChangeSprite>(door, "newSprite", Art("DoorOpen"));
        Add<Connections>(door);
        Joint(Make("connection", door.transform), 1.2f);
        // OnOff sits at z -0.1, just in front of the door, so where both are under the pointer
        // Engine's mouse picking, which favours the lowest z, chooses it; it starts inactive.
        GameObject onOff = Make("OnOff", door.transform, "Untagged", 0, 0, 0, -0.1f);
        Add<SpriteRenderer>(onOff, "sprite", Art("Off"));
        Add<ChangeSprite>(onOff, "newSprite", Art("On"));
        Add<BoxCollider2D>(onOff, "size", new Vector2(0.5f, 0.5f));
        onOff.SetActive(false);
        return door;
    }

    static GameObject Button()
    {
        GameObject button = Item("Button", "Button", "ButtonUp", 1, 0.4f);
        Add<ChangeSprite>(button, "newSprite", Art("ButtonDown"));
        Add<Connections>(button);
        GameObject connection = Make("connection", button.transform);
        Joint(connection, 0.5f);
        // The wire end hangs under the connection at y 0.5 and z -1, in front of the button, and
        // starts as a zero-length line of size (0, 0.1).
        GameObject wire = Make("connection (1)", connection.transform, "Untagged", 0, 0, 0.5f, -1);
        SpriteRenderer wireEnd = Add<SpriteRenderer>(wire, "sprite", Art("Wire"), "size", new Vector2(0, 0.1f));
        Add<BoxCollider2D>(wire, "size", new Vector2(0.3f, 0.3f));
        Add<SpawnWire>(wire, "wireEnd", wireEnd, "connections", new List<GameObject>());
        return button;
    }

    static GameObject Laser()
    {
        // The root gets only a SpriteRenderer with no sprite, since Prefab is given no field list.
        // The collider, connections and Laser script sit on the Laser child, while AimPoint hangs
        // from the root, 3 above it.
        GameObject root = Prefab("Laser", "Item", 0);
        GameObject laser = Make("Laser", root.transform);
        Add<SpriteRenderer>(laser, "sprite", Art("Laser"));
        Add<BoxCollider2D>(laser, "size", new Vector2(0.5f, 0.5f));
        Add<Connections>(laser);
        Add<InteractWithItem>(laser);
        Joint(Make("connection", laser.transform), -0.6f);
        GameObject firePoint = Make("FirePoint", laser.transform, "Untagged", 0, 0, 0.3f);
        GameObject aimPoint = Make("AimPoint", root.transform, "Ignore", 0, 0, 3);
        Add<SpriteRenderer>(aimPoint, "sprite", Art("AimPoint"));
        Add<Laser>(laser, "laserFirePoint", firePoint.transform, "m_lineRenderer", Add<LineRenderer>(laser), "aimPoint", aimPoint, "rotationModifyer", 90f);
        return root;
    }

    static GameObject MovingPlatform()
    {
        // A null sprite name leaves the root's renderer without a sprite. The root's 2 by 0.5 box
        // matches the kinematic platform child, and the waypoints lie at local x 0 and x 4.
        GameObject root = Item("MovingPlatform", "Item", null, 2, 0.5f);
        GameObject platform = Make("Platform", root.transform, "Untagged", 0, 0, 0, 0.1f);
        Add<SpriteRenderer>(platform, "sprite", Art("Platform"));
        Add<Rigidbody2D>(platform, "bodyType", RigidbodyType2D.Kinematic);
        Add<BoxCollider2D>(platform, "size", new Vector2(2, 0.5f));
        List<GameObject> waypoints = new List<GameObject> { Make("Waypoint1", root.transform), Make("Waypoint2", root.transform, "Untagged", 0, 4) };
        Add<WaypointFollower>(platform, "waypoints", waypoints);
        return root;
    }

    /// <summary>
    /// Adds a Joint-tagged child to the given connection, offset y above it or, when y is negative,
    /// below it, with a 0.3 square box.
    /// </summary>
    static void Joint(GameObject connection, float y)
    {
        GameObject joint = Make("Joint", connection.transform, "Joint", 0, 0, y);
        Add<SpriteRenderer>(joint, "sprite", Art("Joint"));
        Add<BoxCollider2D>(joint, "size", new Vector2(0.3f, 0.3f));
    }

    // an item's root: its sprite, a box of the given size and InteractWithItem, which the editor clicks
    static GameObject Item(string name, string tag, string sprite, float width, float height)
    {
        GameObject item = Prefab(name, tag, 0, "sprite", sprite == null ? null : Art(sprite));
        Add<BoxCollider2D>(item, "size", new Vector2(width, height));
        Add<InteractWithItem>(item);
        return item;
    }

    static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// The params list is the SpriteRenderer's field list, so ("sprite", Art(x)) sets its sprite
    /// and an empty list leaves it unset; MakePrefab takes the new root out of the scene roots.
    /// </summary>
    static GameObject Prefab(string name, string tag, int layer, params object[] sprite)
    {
        GameObject prefab = Engine.MakePrefab(Make(name, null, tag, layer));
        Add<SpriteRenderer>(prefab, sprite);
        return prefab;
    }

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", int layer = 0, float x = 0, float y = 0, float z = 0)
    {
        GameObject g = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null)
        {
            g.transform.parent = parent;
        }
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // adds a component and sets its fields, as the inspector does: name, value, name, value...
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo f = null;
            // GetField returns no private field declared in a base class, so the search climbs
            // from T through its bases until one declares the name; every name must exist
            // somewhere in that chain.
            for (System.Type t = typeof(T); f == null; t = t.BaseType)
            {
                f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // The value is set as given, so it must already fit the field's type; a later pair
            // with the same name overwrites an earlier one.
            f.SetValue(c, fields[i + 1]);
        }
        return c;
    }
}
