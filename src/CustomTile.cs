/*
 * Create-menu asset that pairs a tile with a string id and its LevelManager.Tilemaps value.
 */
using UnityEngine;
using UnityEngine.UI;


[CreateAssetMenu(fileName = "New Customtile", menuName = "LevelEditor/Tile")]
public class CustomTile : ScriptableObject       //helper to save tiles better
{
    public UnityEngine.Tilemaps.TileBase tile;
    public string id;
    public LevelManager.Tilemaps tilemap;
}
