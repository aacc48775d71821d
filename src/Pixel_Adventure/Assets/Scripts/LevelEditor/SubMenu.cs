/*
 * Switches editor panels: one handler hides every TileMenu entry and toggles the ownTiles entries,
 * and another keeps only the chosen Themes entry active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Behandelt das Verhalten des SubMenus. 
/// </summary>
public class SubMenu : MonoBehaviour
{

    [SerializeField]
    public List<GameObject> TileMenu;
    [SerializeField]
    public List<GameObject> ownTiles;
    [SerializeField]
    public List<GameObject> Themes;

    public void ButtonClicked()
    {
        foreach (GameObject _data in TileMenu)
        {
            _data.SetActive(false);
        }


        foreach (GameObject _data in ownTiles)
        {
            // activeInHierarchy is also false when a parent is inactive, so such a tile is
            // switched on.
            _data.SetActive(!_data.activeInHierarchy);
        }
    }

    /// <summary>
    /// A chosen value outside 0 to Count-1 deactivates every theme.
    /// </summary>
    public void SwitchTheme(int chosen)
    {
        for (int i = 0; i < Themes.Count; i++)
        {
            if (i != chosen)
            {
                Themes[i].SetActive(false);
            }
            else
            {
                Themes[i].SetActive(true);
            }
        }
    }
}
