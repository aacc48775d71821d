using UnityEngine;

public class ItemController : MonoBehaviour
{
    public int id;
    public bool clicked;
    public bool tileplacement;
    LevelEditor editor;

    void Start()
    {
        editor = GameObject.FindGameObjectWithTag("LevelEditorManager").GetComponent<LevelEditor>();
    }

    public void ButtonClicked()
    {
        clicked = true;

        Destroy(GameObject.FindGameObjectWithTag("ItemImage")); //destroys cursorimage
        if (!tileplacement)     //if action belongs to item it create the image for cursor
        {
            Vector2 temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            Vector2 conv = Camera.main.ScreenToWorldPoint(temp);
            int id2 = id;
            if (id2 > 83 && id2 % 2 == 0)
            {
                id2 -= 1;
            }
            if (id < 50)
            {
                id2 -= 27;
            }
            else
            {
                id2 -= 73;
            }
            Debug.Log(id2);
            Instantiate(editor.itemImage[id2], conv, Quaternion.identity);
        }
        editor.currentButtonPressed = id;                       //set current
        editor.unEquipCursor();                                 //if player is in drag-mod this ends it
        transform.parent.gameObject.SetActive(false);           //hide submenu
    }
}
