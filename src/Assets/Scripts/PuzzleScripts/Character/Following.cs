/*
 * Lets characters that are not under control replay the movement of the character ahead of them in
 * a chain. The active player's recordActivePlayer passes each sample (walk input, position,
 * airborne flag) to the next character. Its recordMe stores the sample and passes it on, so every
 * follower further down holds the same path. In FixedUpdate, a follower whose leader is far enough
 * away walks toward the oldest point, snaps through airborne stretches point by point, and drops
 * each point as it reaches it.
 */
using System.Collections.Generic;
using UnityEngine;



public class Following : MonoBehaviour
{
    public Brain brain;
    /// <summary>
    /// position, walkDirection and inAir are parallel: index k of each describes the same sample,
    /// so they are always added and removed together.
    /// </summary>
    private List<Vector3> position;
    private List<float> walkDirection;
    private List<bool> inAir;
    private Rigidbody2D rb;
    public bool started = false;
    private GameObject previousPlayer;
    private GameObject nextPlayer;


    private PlayerMovement move;

    /// <summary>
    /// Counts the extra snapping steps that still follow once a jump's next point is grounded.
    /// </summary>
    private int uebertrag = 0;
    private bool startJump = false;
    private bool returnInAir = false;
    public bool waitForDeath = false;


    public void SetFollowPath(GameObject follow)
    {
        previousPlayer = follow;
        started = true;
    }

    public void SetFollowingPlayer(GameObject next)
    {
        nextPlayer = next;
        started = true;

    }

    /// <summary>
    /// Scans back from the end for the first grounded index i above 0 and removes it along with
    /// everything after it; inAir [F,F,T,T] leaves only the first sample. Index 0 is never checked,
    /// so a path with no later grounded sample is left as it is.
    /// </summary>
    public void deletePath()
    {
        
        for (int i = inAir.Count - 1; i > 0; i--)
        {
            if (!inAir[i])
            {
                int count = inAir.Count - i;
                position.RemoveRange(i, count);
                inAir.RemoveRange(i, count);
                walkDirection.RemoveRange(i, count);
                break;
            }
        }
        waitForDeath = false;
    }



    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        brain = GetComponentInParent<Brain>();
        move = GetComponent<PlayerMovement>();

        position = new List<Vector3>();
        walkDirection = new List<float>();
        inAir = new List<bool>();

    }

    void FixedUpdate()
    {
        // Replay needs a leader, no player control and at least two points, because the steps
        // compare position[0] with position[1].
        if (previousPlayer != null && !move.activePlayer && position.Count >= 2)
        {
            repeating();
        }
    }



    /// <summary>
    /// Records nothing itself; it only starts the chain at the next character.
    /// </summary>
    public void recordActivePlayer(float walk, Vector3 pos, bool jump)
    {
        if(nextPlayer == null)
        {
            return;
        }
        nextPlayer.GetComponent<Following>().recordMe(walk, pos, jump);
    }

    public void recordMe(float walk, Vector3 pos, bool jump)
    {
        walkDirection.Add(walk);
        position.Add(pos);
        inAir.Add(jump);

        if (nextPlayer != null)
        {
            nextPlayer.GetComponent<Following>().recordMe(walk, pos, jump);
        }
    }

    private void deletePoints()
    {
        walkDirection.RemoveAt(0);
        position.RemoveAt(0);
        inAir.RemoveAt(0);
    }

    private void repeating()
    {

        // While waitForDeath is set, the follower holds at its next grounded point.
        if (waitForDeath && !inAir[0])
        {
            return;
            
        }


        // wenn der Player zum Startpunkt kommt, wird der erste Punkt gelöscht
        if (Mathf.Abs(position[0].x - position[1].x) < 0.2f && Mathf.Abs(position[0].y - position[1].y) < 0.1f && !inAir[0])
        {
            deletePoints();
        }
        if (position.Count < 2)     // ein Punkt allein ist noch kein Weg
        {
            return;
        }






        Debug.Log("Punkt: " + position[0].x.ToString() + "  ich bin:" + transform.position.x.ToString());

        // man wird zurückgeholt, wenn man nichtmehr einen Punkt in der nähe hat und dieser Punkt uns findet

        bool tooFarAway = false;
        // tooFarAway becomes true as soon as any grounded point is more than 3 units from the
        // leader.
        for (int i = 0; i < inAir.Count; i++)
        {

            if(!inAir[i] && Vector3.Distance(position[i], previousPlayer.transform.position) > 3)
            {
                tooFarAway = true;
                break;
            }
        }
        
        // Outside a jump, the follower waits while its next point is within 3 units of the leader
        // or no grounded point is over 3 units away. Once a jump or its carry-over has started, it
        // keeps going.
        if (!returnInAir && uebertrag == 0)
        {
            if(Vector3.Distance(position[0], previousPlayer.transform.position) < 3 || !tooFarAway)
            {
                return;
            }
        }

        returnInAir = inAir[0];


        // Reaching a point within 0.1 units either starts jump mode, if this point or the next is
        // airborne, or removes the point.
        if (Vector3.Distance(transform.position, position[0]) < 0.1)
        {
            if (!startJump)
            {
                if (inAir[0] || inAir[1])
                {
                    startJump = true;
                }
                else
                {
                    deletePoints();

                }
            }
            else
            {
                deletePoints();
            }
        }
        if (position.Count < 2)
        {
            return;
        }

        // Gravity goes back to normal every step and is lowered only while snapping through a
        // jump.
        rb.gravityScale = 1;
        if (inAir[0] || inAir[1] || uebertrag > 0)
        {
            if (startJump)
            {
                transform.position = position[0];
                rb.gravityScale = 0.1f;
                if (!inAir[1] && uebertrag == 0)
                {
                    // Example: snapping with uebertrag 0 reaches a point whose successor is
                    // grounded, so uebertrag becomes 2; the next two snapping steps count it down
                    // to 1 and then 0, and then normal walking resumes.
                    uebertrag = 2;
                }
                else if (uebertrag > 0)
                {
                    uebertrag--;
                }


                Vector3 a = transform.position - position[1];
                rb.velocity = a;
                deletePoints();

                return;
            }
        }

        startJump = false;

        // Horizontal walking is tried only while the next point is within one unit vertically.
        if (transform.position.y - position[0].y < 1 && transform.position.y - position[0].y > -1)
        {
            moveNpc(position[0].x - transform.position.x);
        }

         
    }

    /// <summary>
    /// Clamps the x offset to [-1, 1] and raises magnitudes below 0.2 to 0.3; 0 stays 0, 0.1
    /// becomes 0.3 and 2.5 becomes 1. The force is the speed difference times acceleration, or
    /// times deceleration when the target speed is near zero, raised to velocityPower.
    /// </summary>
    private void moveNpc(float inputSpeed)
    {
        //getting the max
        if (inputSpeed > 1)
        {
            inputSpeed = 1;
        }

        if(inputSpeed < 0.2 && inputSpeed > 0)
        {
            inputSpeed = 0.3f;
        }


        if (inputSpeed < -1)
        {
            inputSpeed = -1;
        }

        if(inputSpeed > -0.2 && inputSpeed < 0)
        {
            inputSpeed = -0.3f;
        }



        float targetSpeed = inputSpeed * move.topSpeed;
        float speedDif = targetSpeed - rb.velocity.x;

        float accelRate = (Mathf.Abs(targetSpeed) > 0.01f) ? move.acceleration : move.deceleration;
        float movement = Mathf.Pow(Mathf.Abs(speedDif) * accelRate, move.velocityPower) * Mathf.Sign(speedDif);

        rb.AddForce(movement * Vector2.right);
    }


}
