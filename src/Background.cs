/*
 * Activates the background object, assigns it the level manager's sprite at index id, and stores
 * id as the manager's current background.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    private string path;

    [SerializeField] private GameObject SpriteBackground;

    public int id;

    // changes the background sprite when background is changed
    public void changeBackground()
    {
        SpriteBackground.SetActive(true);
        SpriteBackground.GetComponent<SpriteRenderer>().sprite = LevelManager.instance.sprite[id];

        LevelManager.instance.backgroundId = id;
    }
}
