using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField] public int acceleration; //acceleration of player
    [SerializeField] public int deceleration; //deceleration of player
    [SerializeField] public float topSpeed;   //max player Speed
    [SerializeField] float friction;        //friction applied if player isn't pressing controls
    [SerializeField] public float jumpForce;  //force applied by jump
    [SerializeField] public float velocityPower; //another powerfactor
    [SerializeField] public float jumpCutMultiplier; //reduces upward velocity if player releases jump early
    [SerializeField] float jumpCoyoteTime;  //coyotetime to jump for ledges
    [SerializeField] float jumpBuffer;      //jumpbuffer to jump if the player presses the jump key while falling
    [SerializeField] float fallGravity;     //gravity applied while falling
    [SerializeField] float gravityScale;    //need because with physics 2d custom gravity was inpossible; usual gravity applied while jumping
    [SerializeField] LayerMask groundLayer; //checks when on ground
    [SerializeField] LayerMask inactiveGroundLayer; //neccceary for doors 
    private Collider2D coll;                //collider of the player
    private Animator ani;                   //animator of the player
    private SpriteRenderer sprite;          //renderer for the player
    private Rigidbody2D rb;                 //Rigidbody of the player
    private Following follow;               //interface for following; needs changes if another following is added
    private float coyoteTimer;              //timer to count to get if coyote time should be applied
    private float jumpBufferTimer;          //timer to count to get if jump buffer should be applied
    public bool activePlayer;               //bool to get if the player should listen to controls
    [SerializeField] AudioSource jumpSound; //soundeffect on jump
    [SerializeField] AudioSource fallSound; //soundeffect for falling sound
    bool start = true;                      //bool to check if new player-followinG should be set 
    void Start()
    {
        coll = GetComponent<BoxCollider2D>();
        ani = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        follow = GetComponent<Following>();
        if (SceneManager.GetActiveScene().buildIndex == 1)          //in levelEditor the player mustn't move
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

    void record(bool jump)
    {
        //simple recording of player's movement...not working
        follow.recordActivePlayer(Input.GetAxisRaw("Horizontal"), transform.position, jump);
    }

    void Update()
    {
        if (!activePlayer)                      //if player doesn't listen to controls do nothing
        {
            return;
        }
        if (SceneManager.GetActiveScene().buildIndex != 1)      //in game level camera should always follow player
        {
            Camera.main.transform.position = new Vector3(transform.position.x, transform.position.y, -10);
        }
        if (isGrounded())                       //if player is on ground reset coyoteTimer; coyoteTimer starts to count down after player jumps
        {
            if (coyoteTimer <= 0f)              //starts landing sound if player lands
            {
                fallSound.Play();
            }
            coyoteTimer = jumpCoyoteTime;
        }
        else
        {
            coyoteTimer -= Time.deltaTime;      //count down coyoteTimer
        }


        if (Input.GetButtonDown("Jump"))        //set jump buffer 
        {
            jumpBufferTimer = jumpBuffer;
        }
        else
        {
            jumpBufferTimer -= Time.deltaTime;  //count down jumpbuffer
        }

        if (jumpBufferTimer > 0f && coyoteTimer > 0.001f)       //if player presses jump and coyote time is set reset jumpbuffer and start jump
        {
            Jump(true);
            jumpBufferTimer = 0f;
        }
        if (Input.GetButtonUp("Jump") && rb.velocity.y > 0.1f)      //if player releases jump button while jumping jump cut 
        {
            Jump(false);
            record(false);
            coyoteTimer = 0f;
        }

        if (rb.velocity.y < 0.1)            //is player is falling apply increased gravity
        {
            rb.gravityScale = gravityScale * fallGravity;
        }
        else
        {
            rb.gravityScale = gravityScale;
        }
    }
    void FixedUpdate()
    {
        //friction
        if (isGrounded() && Mathf.Abs(Input.GetAxisRaw("Horizontal")) < 0.1f)       //apply friction if player isn't moving in x direction
        {
            float amount = 0f;
            if (!activePlayer)      //friction for followers gets applied faster to prevent past flung follower landing on player or wall
            {
                amount = Mathf.Min(Mathf.Abs(rb.velocity.x), Mathf.Abs(friction * 5f));
            }
            else
            {
                amount = Mathf.Min(Mathf.Abs(rb.velocity.x), Mathf.Abs(friction));
            }
            amount *= Mathf.Sign(rb.velocity.x);
            rb.AddForce(Vector2.right * -amount, ForceMode2D.Impulse);
        }

        //movement 
        if (!activePlayer)              //if player is a follower do nothing else
        {
            return;
        }
        float dir = Input.GetAxisRaw("Horizontal");
        float targetSpeed = dir * topSpeed;

        float newspeed = targetSpeed - rb.velocity.x;
        float accelrate = (Mathf.Abs(targetSpeed) > 0.01f) ? acceleration : deceleration;
        float movement = Mathf.Pow(Mathf.Abs(newspeed) * accelrate, velocityPower) * Mathf.Sign(newspeed);

        rb.AddForce(movement * Vector2.right);
        if (dir != 0f)
        {
            record(false);
        }

        if (start)                      //checks if the newest follow is the next player
        {
            if (SceneManager.GetActiveScene().buildIndex != 1)
            {
                start = false;
                GetComponentInParent<Brain>().changeFollowList();
            }
        }


        // animation and sprite direction
        if (rb.velocity.x >= 0.1f || rb.velocity.x <= -0.1f)
        {
            ani.SetBool("Walking", true);
        }
        else
        {
            ani.SetBool("Walking", false);
        }

        if (rb.velocity.y >= 0.1f)
        {
            ani.SetBool("Jumping", true);
            ani.SetBool("Walking", false);
        }
        else
        {
            ani.SetBool("Jumping", false);
        }

        if (rb.velocity.y <= -0.1f)
        {
            ani.SetBool("Falling", true);
            ani.SetBool("Walking", false);

        }
        else
        {
            ani.SetBool("Falling", false);
        }

        if (rb.velocity.x >= 0f)
        {
            sprite.flipX = false;
        }
        else if (rb.velocity.x < -0.1f)
        {
            sprite.flipX = true;
        }
    }
    void Jump(bool JumpCut)
    {
        if (JumpCut)    //usual jump
        {
            jumpSound.Play();
            rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
        }
        else            //jump cut/ jump reduction
        {
            rb.AddForce(Vector2.down * (rb.velocity.y / 2) * (1 - jumpCutMultiplier), ForceMode2D.Impulse);
        }
    }
    public bool isGrounded()     //checks if player is grounded
    {
        if (Physics2D.BoxCast(coll.bounds.center, coll.bounds.size, 0f, Vector2.down, .1f, groundLayer))
        {
            return true;
        }
        return false;
    }
}
