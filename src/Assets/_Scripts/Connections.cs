/*
 * Each frame, shows or hides the child named "connection" depending on the scene build index. In
 * scene 1 it mirrors the level editor's onlyCurser flag, and for objects whose name contains
 * "Laser" it also toggles the sprite renderer on the Laser's aim point. In scene 2 the connection
 * stays active, but its Joint sprite is hidden, and so is "connection (1)" on objects tagged
 * Button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Connections : MonoBehaviour  //use for show/hide links
{
    LevelEditor editor;
    void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            // Looked up only in scene 1; the scene-1 branch in Update reads editor, so both scene
            // checks must agree.
            editor = GameObject.FindGameObjectWithTag("LevelEditorManager").GetComponent<LevelEditor>();
        }
    }
    void Update()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)              //only show connection in games editor
        {
            if (editor.onlyCurser)
            {
                transform.Find("connection").gameObject.SetActive(true);
                if (name.Contains("Laser"))
                {
                    gameObject.GetComponent<Laser>().aimPoint.GetComponent<SpriteRenderer>().enabled = true;
                }

            }
            else
            {
                transform.Find("connection").gameObject.SetActive(false);
                if (name.Contains("Laser"))
                {
                    gameObject.GetComponent<Laser>().aimPoint.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }

        if (SceneManager.GetActiveScene().buildIndex == 2)              //always show connection in game level
        {
            GameObject connection = transform.Find("connection").gameObject;
            connection.SetActive(true);
            connection.transform.Find("Joint").GetComponent<SpriteRenderer>().enabled = false;

            if (tag == "Button")
            {
                connection.transform.Find("connection (1)").GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }
}
