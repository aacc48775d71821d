/*
 * Keeps the level editor's three tilemap layers and its placed objects in step with level folders
 * on disk. Awake maps the tilemaps to layer ids by name and, when the shared level list points at
 * the test folder, reloads that level. SaveLevel turns each layer into JSON lists of tile ids and
 * cells and gathers tagged objects into one item JSON, then either writes them to the test folder
 * or passes them to a folder save dialog. Loading clears the editor, refills the tilemaps from
 * three Ebene files and rebuilds the objects from Items.json, so the order items are saved in
 * decides how loading reads them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using SimpleFileBrowser;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Managed das Laden der Level in den Editor. Die getilten Elemente und Items werden gespeichert. Hier kann
/// auch Level in die Datei auf dem PC gespeichert werden, die für das Spiel gebraucht werden.
/// </summary>
public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Layer id to tilemap, filled in Awake; the keys are the Tilemaps enum values 10, 20 and 30.
    /// </summary>
    public Dictionary<int, Tilemap> layers = new Dictionary<int, Tilemap>();
    [SerializeField]
    private List<Tilemap> tilemaps = new List<Tilemap>();
    [SerializeField]
    GameObject background;
    [SerializeField]
    public List<Sprite> sprite; // alle Sprites für den backgroundpart

    /// <summary>
    /// The numeric values are the layerID written into each Ebene file, and they pick the tilemap
    /// again on load.
    /// </summary>
    public enum Tilemaps
    {
        Background = 10,
        Ground = 20,
        Foreground = 30
    }

    /// <summary>
    /// Single instance set in Awake; a second LevelManager removes only its own component, not its
    /// GameObject.
    /// </summary>
    public static LevelManager instance;
    [SerializeField]
    public List<CustomTile> tiles = new List<CustomTile>(); // alle Elemente, die ein Level haben kann
    private LevelEditor editor;

    [SerializeField]
    private Animator transition;

    public List<GameObject> allItems; 

    [SerializeField]
    private Tilemap defaultTilemap;
    public bool testLevel = false;
    public bool deleted = false;
    public GameObject errorMenuUI;

    /// <summary>
    /// Not read in this class; the saved background index comes from the sprite list instead.
    /// </summary>
    public int backgroundId = 0;

    private void Awake() // um zu checken, ob man den LevelEdiotr ausprobiert
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        // A tilemap is registered only if its GameObject name equals an enum name such as
        // "Ground", and ContainsKey keeps the first match if two share a name.
        foreach (Tilemap tileMap in tilemaps)
        {
            foreach (Tilemaps tmap in System.Enum.GetValues(typeof(Tilemaps)))
            {
                if (tileMap.name == tmap.ToString() && !layers.ContainsKey((int)tmap))
                {
                    layers.Add((int)tmap, tileMap);
                }
            }
        }
        editor = GameObject.FindGameObjectWithTag("LevelEditorManager").GetComponent<LevelEditor>();
        // LevelList is null or empty unless set elsewhere, and the resulting exception is
        // swallowed, so the test level reloads only after TestLevel has pointed the list at its
        // folder.
        try
        {
            if (VorhandeneLevels.LevelList[0].Contains("LevelAusprobieren"))
            {
                LoadLevelTest();
            }
        }
        catch
        {

        }
    }
    /// <summary>
    /// Clears the cell on every registered layer that has a tile there; defaultTilemap is not
    /// touched.
    /// </summary>
    public void DeleteTile(Vector3Int pos)
    {
        foreach (int key in layers.Keys)
        {
            if (layers.TryGetValue(key, out Tilemap _map))
            {
                if (_map.GetTile(pos) != null)
                {
                    _map.SetTile(pos, null);
                }
            }
        }
    }

    public void SaveLevel() // speichert die gemachten Änderungen im Level in eine Datei auf dem PC, welche dann im Spiel geladen wird
    {
        LevelData _levelData = new LevelData();

        List<string> jsonList = new List<string>();

        Debug.Log("Level Saved");

        // One LayerData per registered layer. jsonList follows this key order and is later indexed
        // 0 to 2, so three layers must be registered.
        foreach (int key in layers.Keys)
        {
            _levelData.layers.Add(new LayerData(key));
        }

        foreach (LayerData _layerData in _levelData.layers)
        {
            if (!layers.TryGetValue(_layerData.layerID, out Tilemap map))
            {
                break;
            }
            // cellBounds max is exclusive: min (-2,0) and max (1,2) visit x -2..0 and y 0..1, six
            // cells.
            BoundsInt _bounds = map.cellBounds;
            
            for (int x = _bounds.min.x; x < _bounds.max.x; x++)
            {
                for (int y = _bounds.min.y; y < _bounds.max.y; y++)
                {
                    TileBase _temp = map.GetTile(new Vector3Int(x, y, 0));

                    // Empty cells and tiles missing from the tiles list give null and are not
                    // saved.
                    CustomTile _tile = tiles.Find(t => t.tile == _temp); //  Sucht in der Liste tiles nach den aktuellen Tile an der Position
                    
                    if (_tile != null)
                    {
                        // tiles and poses are parallel lists, so tiles[j] is the tile id for the
                        // cell poses[j].
                        _layerData.tiles.Add(_tile.id); //Wenn er der gesuchte Tile gefunden wird, wird er abgespeichert unter worldpoisition und tilemap
                        _layerData.poses.Add(new Vector3Int(x, y, 0));
                    }
                }
            }
            jsonList.Add(JsonUtility.ToJson(_layerData, true));
        }

        // Items speichern
        List<GameObject> _allItems = new List<GameObject>();
        // The tag order fixes each item's index in _allItems, which is also its index in the saved
        // id list, and button connections store these indices.
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Narrator")) //Nimmt alle mit Narrator getaggten Objekte
        {
            _allItems.Add(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Player")) //Nimmt alle mit Player getaggten Objekte
        {
            _allItems.Add(_data);
        }

        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Trap")) //Nimmt alle mit Trap getaggten Objekte
        {
            _allItems.Add(_data);
        }

        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Item")) //Nimmt alle mit Item getaggten Objekte
        {
            _allItems.Add(_data);
        }

        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Trashcan")) //Nimmt alle mit Trashcan getaggten Objekte
        {
            _allItems.Add(_data);
        }

        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Finish")) //Nimmt alle mit Finish getaggten Objekte
        {
            _allItems.Add(_data);
        }

        // Counts buttons so LevelItems can size one connection slot per button.
        int buttonCounter = 0;
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Button")) //Nimmt alle mit Button getaggten Objekte
        {
            _allItems.Add(_data);
            buttonCounter++;
        }

        LevelItems _items = new LevelItems(buttonCounter);

        // IndexOf gives -1 if the current background sprite is not in the list.
        _items.backgroundId = sprite.IndexOf(background.GetComponent<SpriteRenderer>().sprite);

        buttonCounter = 0;
        // texte, laserAimPoints and doorsOpen only receive entries for matching items, so
        // LoadItems reads each with its own counter in the same item order. For items Narrator,
        // Door, Narrator, texte holds two entries, read as 0 then 1.
        foreach (GameObject data in _allItems)
        {
            _items.id.Add(findItemId(data));
            _items.poses.Add(data.transform.position);

            if (data.gameObject.tag == "Narrator")
            {
                _items.texte.Add(data.gameObject.GetComponent<Narrator>().text);
            }
            if (data.gameObject.tag == "Button")
            {
                // Stores the button's own index when it has no wire. On load a target that is
                // neither Laser nor Door gets no connection.
                _items.connections[buttonCounter] = _allItems.IndexOf(data); // ohne Kabel zeigt der Knopf auf sich selbst
                if (data.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections.Count > 0)
                {
                    GameObject _connection = data.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections[0];
                    // A wire to a laser ends on its child named "Laser", but the saved item is the
                    // parent, so the parent is looked up instead.
                    if (_connection.name == "Laser")
                    {
                        _connection = _connection.transform.parent.gameObject;
                    }
                    // IndexOf gives -1 if the wired object is not among the collected items.
                    int _index = _allItems.IndexOf(_connection);
                    Debug.Log("index: " + _index);
                    _items.connections[buttonCounter] = _index;
                }
                buttonCounter++;
            }
            if (data.gameObject.name.Contains("Laser"))
            {
                _items.laserAimPoints.Add(new Vector2(data.transform.Find("AimPoint").transform.position.x, data.transform.Find("AimPoint").transform.position.y));
            }

            if (data.gameObject.name.Contains("Door"))
            {
                _items.doorsOpen.Add(data.gameObject.GetComponent<Door>().openOnStart);
            }
        }

        string _itemJson = JsonUtility.ToJson(_items, true);
        Debug.Log(_itemJson);
        // testLevel chooses between the fixed test folder and a user-chosen folder.
        if (!testLevel)
        {
            StartCoroutine(ShowSaveDialogCoroutine(jsonList, _itemJson));
        }
        else
        {
            Directory.CreateDirectory(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren");
            // The test folder always gets the same four file names, overwriting the last test
            // save.
            File.WriteAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Ebene0.json", jsonList[0]);
            File.WriteAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Ebene1.json", jsonList[1]);
            File.WriteAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Ebene2.json", jsonList[2]);
            File.WriteAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Items.json", _itemJson);
        }
    }

    /// <summary>
    /// Returns the index of the first prefab whose name appears in the object's name, which matches
    /// Unity's "Name(Clone)" instances. With prefabs Door then Laser, "Laser(Clone)" gives 1. With
    /// no match it returns itemPrefabs.Length, an index past the end, so on load Instantiate throws
    /// and LoadItems skips that item.
    /// </summary>
    private int findItemId(GameObject _compare)
    {
        int id = 0;
        foreach (GameObject _prefab in editor.itemPrefabs)
        {
            if (_compare.name.Contains(_prefab.name))
            {
                return id;
            }
            id++;              
        }
        return editor.itemPrefabs.Length;
    }

    public void TestLevel() // Funktion um Dinge im LevelEditor auszuprobieren.
    {
        // && binds tighter than ||, so the error shows when the finish flag is missing or when
        // neither a Player nor a Prisoner clone exists.
        if (GameObject.Find("FinishFlag(Clone)") == null || GameObject.Find("Player(Clone)") == null && GameObject.Find("Prisoner(Clone)") == null)
        {
            Debug.Log("Pls place at least a player and a finish line");
            errorMenuUI.SetActive(true);
            return;
        }
        // The flag is true only for this SaveLevel call, so editor saves still open the dialog.
        testLevel = true; // um abzufragen ob man das level speicher, weil man es ausprobieren will oder man es auf Regulär spielt
        SaveLevel();
        testLevel = false;
        // Replaces the shared list with the test folder alone, which Awake checks when the editor
        // scene loads again.
        VorhandeneLevels.LevelList = new string[1];
        VorhandeneLevels.LevelList[0] = Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren";
        VorhandeneLevels.LevelNumber = 0;
        StartCoroutine(ChangeScene(2));
    }

    public void LoadLevel() // Funktion um von PC ein level zu laden
    {
        StartCoroutine(ShowLoadDialogCoroutine());

    }
    /// <summary>
    /// Rebuilds objects in saved order, so allItems indices match the saved connection indices as
    /// long as every earlier item was created.
    /// </summary>
    private void LoadItems(string _jsonItems)
    {
        allItems = new List<GameObject>();
        int connection = 0;
        LevelItems _data = JsonUtility.FromJson<LevelItems>(_jsonItems);
        int texte = 0;
        int counterLasers = 0;
        // Starts at -1 because it is increased before use, so the first door reads doorsOpen[0].
        int doori = -1;
        for (int i = 0; i < _data.id.Count; i++)
        {
            try
            {
                GameObject _temp = Instantiate(editor.itemPrefabs[_data.id[i]], new Vector3(_data.poses[i].x, _data.poses[i].y, _data.poses[i].z), Quaternion.identity);
                allItems.Add(_temp);
                if (_temp.gameObject.tag == "Player")
                {
                    // Static keeps the placed player from falling while in the editor.
                    _temp.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                    Camera.main.transform.position = new Vector3(_data.poses[i].x, _data.poses[i].y, Camera.main.transform.position.z);
                }
                if (_temp.gameObject.tag == "Narrator")
                {
                    _temp.GetComponent<Narrator>().text = _data.texte[texte];
                    texte++;
                    // item image
                    GameObject _sprite = Instantiate(editor.itemImage[_data.id[i]], new Vector3(_data.poses[i].x, _data.poses[i].y, _data.poses[i].z), Quaternion.identity);
                    _sprite.transform.parent = _temp.transform;
                }
                if (_temp.gameObject.tag == "Button")
                {
                    // The target must already be in allItems, so it has to come earlier in the
                    // saved order than the button.
                    GameObject _item = allItems[_data.connections[connection]];
                    // The wire starts at the button's Joint child before it is drawn toward the
                    // target.
                    _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().startPoint = _temp.gameObject.transform.Find("connection").Find("Joint").position;
                    if (_item.name.Contains("Laser"))
                    {
                        _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections.Add(_item.transform.Find("Laser").gameObject);
                        _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().UpdateWirePos(_item.transform.Find("Laser").transform.position);
                    }
                    else if (_item.name.Contains("Door"))
                    {
                        _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections.Add(_item.gameObject);
                        _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().UpdateWirePos(_item.transform.position);
                    }
                    // Runs after the target branch, so the drawn wire ends at the "connection (1)"
                    // child while the connections list keeps the target.
                    _temp.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().UpdateWirePos(_temp.gameObject.transform.Find("connection").Find("connection (1)").transform.position);
                    connection++;
                }
                if (_temp.gameObject.name.Contains("Laser"))
                {
                    _temp.gameObject.transform.Find("AimPoint").transform.position = new Vector3(_data.laserAimPoints[counterLasers].x, _data.laserAimPoints[counterLasers].y, 0f);
                    counterLasers += 1;
                }
                if (_temp.gameObject.name.Contains("Door"))
                {
                    doori += 1;
                    _temp.gameObject.GetComponent<Door>().openOnStart = _data.doorsOpen[doori];
                    // An open door switches its own sprite and its OnOff indicator to the on
                    // state.
                    if (_data.doorsOpen[doori])
                    {
                        _temp.gameObject.GetComponent<ChangeSprite>().Change();
                        _temp.transform.Find("OnOff").GetComponent<ChangeSprite>().on = true;
                        _temp.transform.Find("OnOff").GetComponent<ChangeSprite>().Change();
                    }
                }
            }
            catch
            {

            }
            // Set once per item, so with no items the background sprite and active state stay as
            // they were.
            background.GetComponent<SpriteRenderer>().sprite = sprite[_data.backgroundId];
            background.SetActive(true);
        }
    }

    /// <summary>
    /// Same loading path as the load dialog, but reads the fixed test folder.
    /// </summary>
    public void LoadLevelTest()
    {
        ClearEditor();
        for (int i = 0; i < 3; i++)
        {
            string _jsonRaw = File.ReadAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Ebene" + i + ".json");
            LayerData _data = JsonUtility.FromJson<LayerData>(_jsonRaw);
            // The layer comes from layerID in the file, not the file number; an unknown id stops
            // loading further layers.
            if (!layers.TryGetValue(_data.layerID, out Tilemap map))
            {
                break;
            }
            for (int j = 0; j < _data.poses.Count; j++)
            {
                TileBase _tile = tiles.Find(t => t.id == _data.tiles[j]).tile;
                // Unity's bool conversion skips null tiles.
                if (_tile)
                {
                    map.SetTile(_data.poses[j], _tile);
                }
            }
        }
        LoadItems(File.ReadAllText(Application.dataPath + "/StreamingAssets/Levels/LevelAusprobieren/" + "Items.json"));
    }

    /// <summary>
    /// Clears defaultTilemap, every layer, and the same seven tags SaveLevel collects; Destroy
    /// takes effect at the end of the frame.
    /// </summary>
    public void ClearEditor()
    {
        defaultTilemap.ClearAllTiles();
        foreach (int key in layers.Keys)
        {
            if (layers.TryGetValue(key, out Tilemap map))
            {
                map.ClearAllTiles();
            }
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Trap"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Player"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Narrator"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Trashcan"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Item"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Finish"))
        {
            Destroy(_data);
        }
        foreach (GameObject _data in GameObject.FindGameObjectsWithTag("Button"))
        {
            Destroy(_data);
        }
    }

    IEnumerator ShowSaveDialogCoroutine(List<string> _json, string _jsonItems)
    {
        // Waits for a single folder pick, starting in StreamingAssets/Levels.
        yield return FileBrowser.WaitForSaveDialog(FileBrowser.PickMode.Folders, false, Application.dataPath + "/StreamingAssets/Levels/", null, "Wo soll das Level gespeichert werden?", "Save");
        Debug.Log(FileBrowser.Success);
        if (FileBrowser.Success)
        {
            // The four files are written straight into the chosen folder and overwrite any that
            // are already there.
            string _path = FileBrowser.Result[0];
            File.WriteAllText(_path + "/" + "Ebene0.json", _json[0]);
            File.WriteAllText(_path + "/" + "Ebene1.json", _json[1]);
            File.WriteAllText(_path + "/" + "Ebene2.json", _json[2]);
            File.WriteAllText(_path + "/" + "Items.json", _jsonItems);
        }
    }

    IEnumerator ShowLoadDialogCoroutine() // Zeigt wo alle Levels gespeichert sind
    {
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Folders, false, Application.dataPath + "/StreamingAssets/Levels/", null, "Welches Level soll geladen werden?", "Load");
        Debug.Log(FileBrowser.Success);
        if (FileBrowser.Success)
        {
            string _path = FileBrowser.Result[0];
            // Only clears the editor once a folder was picked, so cancelling keeps the current
            // level.
            ClearEditor();
            for (int i = 0; i < 3; i++)
            {
                string _jsonRaw = File.ReadAllText(_path + "/" + "Ebene" + i + ".json");
                LayerData _data = JsonUtility.FromJson<LayerData>(_jsonRaw);
                if (!layers.TryGetValue(_data.layerID, out Tilemap map))
                {
                    break;
                }
                for (int j = 0; j < _data.poses.Count; j++)
                {
                    TileBase _tile = tiles.Find(t => t.id == _data.tiles[j]).tile;
                    if (_tile)
                    {
                        map.SetTile(_data.poses[j], _tile);
                    }
                }
            }
            LoadItems(File.ReadAllText(_path + "/" + "Items.json"));
        }
    }
    /// <summary>
    /// Starts the transition animation and waits one second before loading the scene.
    /// </summary>
    IEnumerator ChangeScene(int scene)
    {
        transition.SetTrigger("Start");
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(scene);
    }
}
/// <summary>
/// Static state that lasts across scene loads: a list of level folder paths and the index of the
/// current one.
/// </summary>
public static class VorhandeneLevels // Roter Teppich von Static Class -- Funktion
{
    public static string[] LevelList
    {
        get;
        set;
    }
    public static int LevelNumber
    {
        get;
        set;
    }
}

[System.Serializable] // prepare the Leveldata for Json
public class LevelData
{
    public List<LayerData> layers = new List<LayerData>();
}

/// <summary>
/// Parallel lists per item: id and poses have one entry per item, and the other lists only for
/// their item type.
/// </summary>
public class LevelItems
{
    public List<int> id = new List<int>();
    public List<string> texte = new List<string>();
    public List<Vector3> poses = new List<Vector3>();
    /// <summary>
    /// One slot per button in save order, each holding an index into the item list.
    /// </summary>
    public int[] connections;
    public List<Vector2> laserAimPoints = new List<Vector2>();
    public List<bool> doorsOpen = new List<bool>();
    public int backgroundId;

    public LevelItems(int buttonCounter)
    {
        connections = new int[buttonCounter];
    }
}

public class LayerData
{
    public int layerID;
    public List<string> tiles = new List<string>();
    public List<Vector3Int> poses = new List<Vector3Int>();

    public LayerData(int _id)
    {
        layerID = _id;
    }
}
