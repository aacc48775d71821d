using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using SimpleFileBrowser;

public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Items, and tiles whose layer is not registered in LevelManager's layers, both fall back to
    /// defaultTilemap. currentButtonPressed indexes both itemButtons and LevelManager's tiles, so
    /// the two must line up.
    /// </summary>
    [SerializeField] Tilemap currentTilemap                         //currently used tilemap
    {
        get
        {
            if (!itemButtons[currentButtonPressed].tileplacement)                                                           //if item isn't tile defaultTilemap should be returned
            {
                return defaultTilemap;      //returns original tilemap
            }
            if (!LevelManager.instance.layers.TryGetValue((int)LevelManager.instance.tiles[currentButtonPressed].tilemap, out Tilemap returnTilemap))       //subdivide layers
            {
                return defaultTilemap;
            }
            return returnTilemap;
        }
    }
    /// <summary>
    /// Reads the tile from the same index, so it is only meaningful while a tile button is
    /// selected.
    /// </summary>
    private TileBase currentTile                                    //currently used tile/detection if item
    {
        get
        {
            if (!itemButtons[currentButtonPressed].tileplacement)       //items aren't compareable to tiles so null returned
            {
                return null;        //set tile as none
            }
            return LevelManager.instance.tiles[currentButtonPressed].tile;
        }
    }
    [SerializeField] Tilemap defaultTilemap;                        //original tilemap
    public GameObject escMenuUI;                    //gameobject of esc menu
    public GameObject errorMenuUI;                    //gameobject of error menu
    public GameObject narratorMenuUI;               //narrator menu gets requested when narrator gets placed
    public bool hover;                              //true if cursor is above submenu then tile/item won't be placed
    public ItemController[] itemButtons;            //all items
    public GameObject[] itemPrefabs;                //itemprefabs for instantiate ten in inspector
    public GameObject[] itemImage;                  //non dragable imageprefabs for cursor
    public int currentButtonPressed;                //currently choosen button
    TileBase temp;                                  //currently below cursor tile
    Vector3Int tempPos = new Vector3Int(0, 0, 0);   //position of the image beneath the cursor
    public bool placed;                             //true if player pressed LMB to place item; only for just click items - not for dragables!
    int deleteTimer;                                //delayer for removing tiles
    public bool onlyCurser;                         //set if player presses 'e' -> belongs to dragable items

    [SerializeField] public List<GameObject> TileMenu;          //list of all TileMenus to care the close by color menu




    private void Update()
    {

        // Reset every frame, so deleted is true only on the frame the right button goes down.
        LevelManager.instance.deleted = false;

        if (Input.GetKeyDown(KeyCode.Escape))           //manage esc ment
        {
            escMenuUI.SetActive(!escMenuUI.activeInHierarchy);
            foreach (GameObject image in TileMenu)      //close all color menus when pausing   
            {
                image.SetActive(false);
            }
        }
        // point uses currentTilemap's cells but tempPos uses defaultTilemap's, so the comparison
        // at the indicator step assumes both tilemaps share one grid.
        Vector3Int point = currentTilemap.WorldToCell(Camera.main.ScreenToWorldPoint(Input.mousePosition));     //get cell of player


        // Returning here also skips the indicator redraw, so equipCursor must first write the real
        // tile back under the indicator.
        if (onlyCurser)     //e-mod 
        {
            return;     //no placing while dragging happens
        }
        if (!narratorMenuUI.activeInHierarchy && !escMenuUI.activeInHierarchy)         //ensures that no item is placed while players moves mouse over menu
        {
            if (!hover)
            {
                if (!FileBrowser.IsOpen && !errorMenuUI.activeInHierarchy)
                {
                    // Tiles use the held button so dragging paints a line. Items use
                    // GetMouseButtonDown so each click places only one.
                    if (Input.GetMouseButton(0) && itemButtons[currentButtonPressed].tileplacement) //check if left click and tile is selected
                    {
                        PlaceTile(point);                       //places tile
                        // Without this, the indicator step would restore the old temp tile and
                        // overwrite the tile just placed.
                        if (currentTilemap == defaultTilemap)   //a tile on its own layer is not beneath the indicator
                        {
                            temp = currentTilemap.GetTile(point);   //temp is 'tile beneath' the cusor and ensures that it is always the same
                        }

                    }
                    if (Input.GetMouseButtonDown(0) && !itemButtons[currentButtonPressed].tileplacement)    //check if left click and item is selected
                    {
                        PlaceItem();                            //places item

                    }
                    if (Input.GetMouseButton(1))                //deletes items
                    {
                        // After a press sets deleteTimer to 15, a held button waits 15 frames and
                        // then deletes every frame. The delay counts frames, not time.
                        if (deleteTimer > 0)
                        {
                            deleteTimer--;
                        }
                        else
                        {
                            DeleteTile(point);                  //deletes tile; items are deleted in iteminteractionscript
                            // Refreshing temp keeps the indicator from restoring the tile that was
                            // just deleted.
                            temp = currentTilemap.GetTile(point);   //everytime it is deleted the itemtile is returned
                        }
                    }
                    if (Input.GetMouseButtonDown(1))            //used to delete currently created tiles in leveleditormanager
                    {
                        deleteTimer = 15;                       //timer prevents that player only delete one tilelayer per click
                        LevelManager.instance.deleted = true;   //player is allowed to delete
                        LevelManager.instance.DeleteTile(point);    //delete tilelayer
                        temp = currentTilemap.GetTile(point);   //returns tilelayer
                    }
                }
            }
        }
        // The real tile under the cursor is kept in temp and written back when the cursor leaves
        // the cell. Restoring comes before reading the new cell, otherwise temp would capture the
        // indicator itself.
        if (itemButtons[currentButtonPressed].tileplacement)    //when tilemode is on the indicator is needed
        {
            if (tempPos != point)                               //set temp tile in defaulttilemap
            {
                defaultTilemap.SetTile(tempPos, temp);
                temp = defaultTilemap.GetTile(point);
            }
            defaultTilemap.SetTile(point, currentTile);         //sets indicator
            tempPos = defaultTilemap.WorldToCell(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
        else
        {
            if (itemButtons[currentButtonPressed].clicked)      //moves imageprefab along with cursor after player decided to place item with mouseclick
            {
                Vector2 temp2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                Vector2 conv = Camera.main.ScreenToWorldPoint(temp2);
                // FindGameObjectWithTag returns a single object, so only one active object may
                // carry the ItemImage tag.
                GameObject.FindGameObjectWithTag("ItemImage").transform.position = conv;
            }

        }

    }
    void PlaceTile(Vector3Int pos)      //simple settile
    {
        currentTilemap.SetTile(pos, currentTile);
    }

    void PlaceItem()
    {
        Vector2 temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);       //convert location
        Vector2 conv = Camera.main.ScreenToWorldPoint(temp);
        int id = currentButtonPressed;
        // Even ids above 83 share the prefab of the odd id before them. For example, 84 becomes 83
        // and then 10, 85 becomes 12, and 30 becomes 3.
        if (id > 83 && id % 2 == 0)
        {
            id -= 1;
        }
        if (currentButtonPressed < 50)      //becauseof gameply objects are no items - deletion of the amount to get the itemarray-position
        {
            id -= 27;
        }
        else
        {
            id -= 73;
        }
        GameObject temp2 = Instantiate(itemPrefabs[id], conv, Quaternion.identity);
        // Only the newest player listens to input. It is made Static and parented under the Brain
        // object.
        if (temp2.tag == "Player")      //if a player is put the other players need to stop listen to control and the new needs to
        {
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                player.GetComponent<PlayerMovement>().activePlayer = false;
            }
            temp2.GetComponent<PlayerMovement>().activePlayer = true;
            temp2.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            temp2.transform.parent = GameObject.FindWithTag("Brain").transform;
        }
        if (temp2.tag == "Narrator")        //if the narratorobject is insntantiated the text input can be called
        {
            narratorMenuUI.SetActive(true);
            narratorMenuUI.GetComponent<GameSaving>().narrator = temp2;     //narrator gets set in pausemenuscript
            // Retagging means the ItemImage lookup in Update finds the fresh image rather than the
            // one now attached to the narrator.
            GameObject temp3 = GameObject.FindGameObjectWithTag("ItemImage");   //to prevent a double placement of narrator image and item image the tag of the image gets changed: Userlimit
            temp3.tag = "Ignore";
            temp3.transform.parent = temp2.transform;
            // Uses the same mapped id, so itemImage must stay aligned with itemPrefabs.
            Instantiate(itemImage[id], conv, Quaternion.identity);              //new image on the narrator
        }
    }

    void DeleteTile(Vector3Int pos)   //deletes tilelayer of tilemap
    {
        currentTilemap.SetTile(pos, null);
    }

    public void startHover()    //when curser above menu
    {
        hover = true;
    }
    public void endHover()      //when curser exists menu
    {
        hover = false;
    }

    public void equipCursor()   // drag mod
    {
        onlyCurser = true;      //drag mod!
        // Update stops redrawing while onlyCurser is set, so the indicator is cleared here by
        // writing temp back.
        if (itemButtons[currentButtonPressed].tileplacement)
        {
            defaultTilemap.SetTile(tempPos, temp);  //removes last tileimage
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("ItemImage"));     //removes last cursorimage
        }
    }

    public void unEquipCursor()
    {
        onlyCurser = false;     //stops drag mod
    }
}
