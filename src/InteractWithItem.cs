using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractWithItem : MonoBehaviour
{
    private LevelEditor editor;
    private void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            editor = GameObject.FindGameObjectWithTag("LevelEditorManager").GetComponent<LevelEditor>();
        }
    }

    private void OnMouseOver()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            if (!LevelManager.instance.deleted)
            {
                if (Input.GetMouseButton(1))    //if player hovers over item and right-clicks the item gets destroyed
                {
                    if (name.Contains("Laser"))     //for lasers the parent isn't destroyed because it contains all lasers physics and sprite lasers..
                    {
                        Destroy(transform.parent.gameObject);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }

    private void OnMouseUp()
    {
        if (name.Contains("Door"))      //for door-switches
        {
            GameObject connection = transform.Find("OnOff").gameObject;     //sets both sprite of door open or close
            connection.SetActive(!connection.activeInHierarchy);
        }
    }

    private void OnMouseDrag()
    {
        if (SceneManager.GetActiveScene().buildIndex == 1 && editor.onlyCurser)
        {
            Vector2 temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);       //dragable items
            Vector2 conv = Camera.main.ScreenToWorldPoint(temp);
            transform.position = conv;
        }
    }
}
