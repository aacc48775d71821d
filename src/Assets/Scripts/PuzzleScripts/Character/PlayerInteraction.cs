/*
 * Handles one player character's trigger contacts and its death. Traps kill it, narrators speak,
 * trashcans change sprite, and buttons change sprite and power their wire. On death it plays the
 * sound and the animation, and if this player was active it asks Brain to hand control on.
 * Horizontal motion is held at zero until the body lands, and then the body is made static.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerInteraction : MonoBehaviour
{
    /** Animationen triggern vom PLayer? **/
    private Animator ani;
    private PlayerMovement move;
    private Rigidbody2D rb;
    private Brain brain;
    private bool dead = false;
    [SerializeField]
    private AudioSource deathSound;

    // Start is called before the first frame update
    void Start()
    {
        move = GetComponent<PlayerMovement>();
        ani = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        // If no object is tagged "Brain", the lookup throws, the exception is swallowed and brain
        // stays null.
        try
        {
            brain = GameObject.FindWithTag("Brain").GetComponent<Brain>();
        }
        catch
        {

        }
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Trap")
        {
            killPlayer();
        }

        if (other.tag == "Narrator")
        {
            try
            {
                other.GetComponent<Narrator>().NarratorTalks();
                Debug.Log("walked in");
            }
            catch
            {
                //this is only used in the marmeladen screen most of the time
            }
            
        }

        if (other.tag == "Trashcan")
        {
            other.GetComponent<ChangeSprite>().Change();
        }

        if(other.tag == "Button")
        {
            // Expects a child named "connection" with a SpawnWire somewhere below it.
            other.transform.Find("connection").GetComponentInChildren<SpawnWire>().ActivatePower();
            other.GetComponent<ChangeSprite>().Change();
        }
    }

    public void killPlayer()
    {
        // Death only applies in build index 2, and the dead flag makes later trap hits do nothing.
        if(SceneManager.GetActiveScene().buildIndex == 2 && !dead)
        {
            deathSound.Play();
            ani.SetTrigger("Dead");

            if (move.activePlayer)
            {
                brain.NextPlayerActive(gameObject);
            }
            rb.velocity = new Vector2(0, rb.velocity.y);
            dead = true;


        }
    }


    private void Update()
    {

        // Falling below y = -200 counts as death, and the body is made static so it stops falling.
        if(transform.position.y <= -200f)
        {
            ani.SetTrigger("Dead");

            if (GetComponent<PlayerMovement>().activePlayer)
            {
                brain.NextPlayerActive(gameObject);
            }
            rb.bodyType = RigidbodyType2D.Static;

        }

        if (dead)
        {
            // Waiting for zero vertical speed lets the body land before it is frozen. Brain skips
            // players whose body is not Dynamic when it picks the next one.
            if(rb.velocity.y == 0)
            {
                rb.bodyType = RigidbodyType2D.Static;
            }
            rb.velocity = new Vector2(0, rb.velocity.y);

        }


    }
}
