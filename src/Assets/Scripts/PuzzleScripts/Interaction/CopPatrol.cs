/*
 * Walks a cop back and forth in build-index scene 2 and turns it around at ledges found below
 * groundCheck and whenever its collider touches the ground layer. In scene 1 its body is static
 * and its animator is off. Laser also calls Flip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CopPatrol : MonoBehaviour
{


    public bool mustPatrol;
    public Rigidbody2D rb;
    public float walkingspeed;
    private bool flip;
    public Transform groundCheck;
    public LayerMask groundLayer;
    public Collider2D coll;

    private Animator ani;


    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        ani = GetComponent<Animator>();
        mustPatrol = true;
        if(SceneManager.GetActiveScene().buildIndex == 1)
        {
            rb.bodyType = RigidbodyType2D.Static;
            ani.enabled = false;
        }
        else
        {
            rb.bodyType = RigidbodyType2D.Dynamic;
            ani.enabled = true;
        }
    }

    void FixedUpdate()
    {
        if (mustPatrol)
        {
            // flip is set when no ground-layer collider lies within 0.1 units of groundCheck.
            flip = !Physics2D.OverlapCircle(groundCheck.position, .1f, groundLayer);
        }
    }

    private void Update()
    {
        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            if (flip || coll.IsTouchingLayers(groundLayer))
            {
                Flip();
                flip = false;
            }
            if (mustPatrol)
            {
                Patrol();
            }
        }
        
    }

    void Patrol()
    {
        // The x velocity is walkingspeed times the fixed timestep, set each frame; walkingspeed
        // 100 with a 0.02 s step gives 2 units per second.
        rb.velocity = new Vector2(walkingspeed * Time.fixedDeltaTime, rb.velocity.y); ;
    }

    public void Flip()
    {
        mustPatrol = false;
        // Negating scale.x mirrors the cop, and negating walkingspeed reverses its direction.
        transform.localScale = new Vector2(transform.localScale.x * (-1), transform.localScale.y);
        walkingspeed *= -1;
        mustPatrol = true;
    }

}
