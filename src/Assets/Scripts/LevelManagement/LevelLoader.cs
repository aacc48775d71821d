/*
 * Builds a level from files on disk. At start it matches tilemaps to layer ids once. Each load
 * then clears the tilemaps, destroys the previous level's tagged objects, refills three tile
 * layers from JSON, instantiates items from Items.json and picks a background sprite. Narrator
 * texts, button targets, laser aim points and door states come from parallel lists that are read
 * in item order. After a load, Update waits one frame before calling Brain.StartLevel, and
 * NextLevel moves the shared level index on.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using System.IO;
using System;
/*
 * Levelloader soll:
 * die Level lesen
 * sammeln von allen drei Tilemaps
 * danach die Items instantieren
 *#backgroundchange
*/
public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Maps the tile ids stored in the layer files to tile assets; the first entry with a matching
    /// id is used.
    /// </summary>
    [SerializeField]
    public List<CustomTile> tiles;


    /*
    id zu gameobject mit meta data
    */
    [SerializeField]
    private GameObject[] itemPrefabList;

    [SerializeField]
    private GameObject background;

    /// <summary>
    /// Background sprites, indexed by backgroundId from Items.json.
    /// </summary>
    [SerializeField]
    public List<Sprite> sprite;


    [SerializeField]
    private Animator transition;

    /// <summary>
    /// Every item instantiated by the last LoadLevel, in file order; button connection indices
    /// point into this list.
    /// </summary>
    public List<GameObject> allItems;

    public GameObject escMenuUI;
    [SerializeField]
    private GameObject gameOverMenu;


    //damit animation nicht sofort beendet wird
    private bool destroyed = false;
    /// <summary>
    /// LoadLevel clears this and destroyed, and the first Update after it sets destroyed, so
    /// StartLevel runs one frame later; loaded also gates NextLevel.
    /// </summary>
    private bool loaded = false;

    /// <summary>
    /// Tilemaps keyed by the int value of the LevelManager.Tilemaps member whose name they share;
    /// each layer file picks its tilemap by this key.
    /// </summary>
    public Dictionary<int, Tilemap> layers = new Dictionary<int, Tilemap>();

    // alle die nicht geändert werden
    [SerializeField]
    private List<Tilemap> tilemaps = new List<Tilemap>();


    private void Awake()
    {
        // The first tilemap with a given name wins; a tilemap whose name matches no enum member
        // gets no key and can't be filled from a layer file.
        foreach (Tilemap layer in tilemaps)
        {
            foreach (LevelManager.Tilemaps tileEnum in Enum.GetValues(typeof(LevelManager.Tilemaps)))
            {
                if(layer.name == tileEnum.ToString() && !layers.ContainsKey((int)tileEnum))
                {
                    layers.Add((int) tileEnum, layer);
                }
            }
        }
        LoadLevel();
    }

    public void LoadLevel()
    {
        allItems = new List<GameObject>();
        string directory;

        // Any exception here, including a LevelNumber outside LevelList, ends the load before any
        // file is read, possibly with the tilemaps already cleared.
        try
        {
            directory = VorhandeneLevels.LevelList[VorhandeneLevels.LevelNumber];
            /** Clearen der Tilemap **/
            foreach (Tilemap layer in tilemaps)
            {
                layer.ClearAllTiles();
            }

            // Unity defers Destroy to the end of the frame, and Update's one-frame delay before
            // StartLevel lets these removals finish first.
            foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                Destroy(player);
            }

            foreach (GameObject trap in GameObject.FindGameObjectsWithTag("Trap"))
            {
                Destroy(trap);
            }

            foreach (GameObject itemObject in GameObject.FindGameObjectsWithTag("Item"))
            {
                Destroy(itemObject);
            }

            foreach (GameObject narrator in GameObject.FindGameObjectsWithTag("Narrator"))
            {
                Destroy(narrator);
            }

            foreach (GameObject trashcan in GameObject.FindGameObjectsWithTag("Trashcan"))
            {
                Destroy(trashcan);
            }

            foreach (GameObject finish in GameObject.FindGameObjectsWithTag("Finish"))
            {
                Destroy(finish);
            }

            foreach (GameObject button in GameObject.FindGameObjectsWithTag("Button"))
            {
                Destroy(button);
            }
        }
        catch
        {
            return;
        }
        

        /**   für jeden layer wird der gelöeschte Layer wiederbefüllt    **/
        for (int i = 0; i < 3; i++)
        {
            // Layers are read from Ebene0.json to Ebene2.json; the layerID inside each file, not
            // i, selects the tilemap.
            string dlayer = File.ReadAllText(directory + "/Ebene" + i + ".json");

            LayerData _data = JsonUtility.FromJson<LayerData>(dlayer);

            // An unknown layerID ends the loop, so the remaining layer files are skipped as well.
            if (!layers.TryGetValue(_data.layerID, out Tilemap layer))
            {
                break;
            }
            layer.ClearAllTiles();

            // poses and tiles are parallel: entry j places the tile with id tiles[j] at cell
            // poses[j], and a null asset leaves the cell empty.
            for (int j = 0; j < _data.poses.Count; j++)
            {
                TileBase tile = tiles.Find(t => t.id == _data.tiles[j]).tile;
                if (tile)
                {
                    layer.SetTile(_data.poses[j], tile);
                }

            }

        }




        /** bis auf die tile genau gleich **/

        string item = File.ReadAllText(directory+"/Items.json");

        LevelItems items = JsonUtility.FromJson<LevelItems>(item);

        int currentNarratorIndex = 0;
        int laserAimPointIndex = 0;
        int connectionIndex = 0;
        int doorIndex = 0;
        // Each counter below advances only when an item of its kind appears, so the third Narrator
        // in the file gets texte[2].
        for (int i = 0; i < items.id.Count; i++)
        {
            try
            {
                // The id indexes itemPrefabList; an out-of-range id is logged by the catch, and
                // that item is not added to allItems, which shifts the indices of later items.
                GameObject itemObject = Instantiate(itemPrefabList[items.id[i]], 
                    new Vector3(items.poses[i].x, items.poses[i].y, items.poses[i].z), 
                    Quaternion.identity);

                allItems.Add(itemObject);

                if (itemObject.gameObject.tag == "Player")
                {
                    // Player prefabs get a dynamic body and are parented under the Brain object.
                    itemObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    itemObject.transform.parent = GameObject.FindWithTag("Brain").transform;

                }

                if (itemObject.gameObject.tag == "Narrator")
                {
                    itemObject.GetComponent<Narrator>().text = items.texte[currentNarratorIndex];
                    currentNarratorIndex++;
                }

                if(itemObject.gameObject.tag == "Button")
                {
                    // connections holds indices into allItems, so a button's target must come
                    // earlier in the file. A Laser target wires its "Laser" child, a Door target
                    // wires itself, and any other target wires nothing, but the index is used up
                    // either way.
                    GameObject follower = allItems[items.connections[connectionIndex]];
                    if (follower.name.Contains("Laser"))
                    {
                        itemObject.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections.Add(follower.transform.Find("Laser").gameObject);
                    }

                    else if (follower.name.Contains("Door"))
                    {
                        itemObject.gameObject.transform.Find("connection").GetComponentInChildren<SpawnWire>().connections.Add(follower.gameObject);
                    }
                    connectionIndex++;
                }

                // Names are tested with Contains because Unity adds "(Clone)" to the names of
                // instantiated objects.
                if (itemObject.gameObject.name.Contains("Laser"))
                {
                    // The aim point takes x and y from the file, and z is set to 0.
                    itemObject.gameObject.transform.Find("AimPoint").transform.position = new Vector3(items.laserAimPoints[laserAimPointIndex].x, items.laserAimPoints[laserAimPointIndex].y, 0);
                    laserAimPointIndex++;
                }

                if (itemObject.gameObject.name.Contains("Door"))
                {
                    itemObject.gameObject.GetComponent<Door>().openOnStart = items.doorsOpen[doorIndex];
                    doorIndex++;
                }

            }
            catch
            {
                Debug.Log(items.id[i] + " war das problem");
            }

        }

        try
        {
            // An out-of-range backgroundId is logged and leaves the background unchanged.
            background.GetComponent<SpriteRenderer>().sprite = sprite[items.backgroundId];
            background.SetActive(true);
        }
        catch
        {
            Debug.Log(items.backgroundId + " war das problem");
        }

        
        // Resetting both flags restarts the Update handshake for the new level.
        destroyed = false;
        loaded = false;

    }


    private void Update()
    {
        // Escape toggles the pause menu, but not while the game-over menu is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && !gameOverMenu.activeInHierarchy)
        {
            escMenuUI.SetActive(!escMenuUI.activeInHierarchy);

        }


        // The first Update after a load only sets destroyed. The next one starts the level and
        // fires the "End" trigger, and loaded then stays true until the next load.
        if (destroyed && !loaded)
        {
            GameObject.FindGameObjectWithTag("Brain").GetComponent<Brain>().StartLevel();
            loaded = true;
            transition.SetTrigger("End");
        }
        else
        {
            destroyed = true;
        }


    }

    public void NextLevel()
    {
        // Ignored until the current level has started; because LoadLevel clears loaded, a second
        // call in the same frame does nothing.
        if (loaded)
        {
            VorhandeneLevels.LevelNumber++;
            Debug.Log(VorhandeneLevels.LevelNumber + " von "+VorhandeneLevels.LevelList.Length);
            // Example: with three levels, finishing index 2 makes LevelNumber 3, which is not
            // below 3, so build-index scene 3 is loaded.
            if (VorhandeneLevels.LevelNumber < VorhandeneLevels.LevelList.Length)
            {
                LoadLevel();
            }
            else
            {
                SceneManager.LoadScene(3);
            }
        }
    }
}
