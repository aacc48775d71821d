/*
 * In build index 2, sets a door open or closed every frame from two flags. The door is open when
 * exactly one of openOnStart and powered is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Door : MonoBehaviour
{

    public bool openOnStart;
    public bool powered;
    private BoxCollider2D coll;

    private void Start()
    {
        coll = GetComponent<BoxCollider2D>();
    }


    // Update is called once per frame
    void Update()
    {
        if(SceneManager.GetActiveScene().buildIndex == 2)
        {

            // This is openOnStart XOR powered. For example, true and true gives a closed door, and
            // false and true gives an open one.
            if ((openOnStart && !powered) || (!openOnStart && powered))
            {
                coll.enabled = false;
                gameObject.layer = 0;
                GetComponent<ChangeSprite>().Change();
            }
            else
            {
                gameObject.layer = 6;
                coll.enabled = true;
                GetComponent<ChangeSprite>().ChangeBack();
            }
        }

        
    }
}
