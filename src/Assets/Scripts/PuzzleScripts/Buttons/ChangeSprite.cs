/*
 * Swaps a SpriteRenderer between the sprite it shows at wake and a configured replacement. Objects
 * whose name contains "OnOff" also act as clickable toggles that switch their parent's sprite as
 * well and flip the parent Door's start state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSprite : MonoBehaviour
{
    private SpriteRenderer sprite;
    public Sprite newSprite;
    public Sprite oldSprite;
    public bool on = false;
    

    // Start is called before the first frame update
    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        // Whatever the renderer shows at wake replaces any value set in the inspector, so
        // ChangeBack always restores the initial look.
        oldSprite = sprite.sprite;
    }

    private void OnMouseDown()
    {
        
        if (name.Contains("OnOff"))
        {
            if (on)
            {
                ChangeBack();
                transform.parent.GetComponent<ChangeSprite>().ChangeBack();
            }
            else
            {
                Change();
                transform.parent.GetComponent<ChangeSprite>().Change();
            }
            on = !on;
            // Door reads openOnStart every frame, so this toggle changes the door's resting state
            // at once.
            GetComponentInParent<Door>().openOnStart = on;
        }
    }


    public void Change()
    {
        sprite.sprite = newSprite;
    }


    public void ChangeBack()
    {
        sprite.sprite = oldSprite;
    }
}
