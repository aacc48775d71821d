/*
 * Turns a laser toward an aim point object and draws its beam as a two-point LineRenderer. The
 * beam is on when exactly one of startState and powered is true. It stops at the first hit that is
 * neither the laser itself nor tagged Ignore, kills a player it hits, and turns a cop around once
 * each time the cop enters it. For 0.6 seconds after the first Update, only the rotation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Laser : MonoBehaviour
{

    [SerializeField]
    private float rayDistance = 100f;
    public Transform laserFirePoint;
    public LineRenderer m_lineRenderer;
    public bool startState = true;
    public bool powered;
    public float rotationModifyer;
    public GameObject aimPoint;
    private bool started = false;
    private GameObject copInBeam;   // der Cop, den der Strahl schon umgedreht hat

    private void rotateLaser()
    {
        Vector2 difference = aimPoint.transform.position - transform.position;
        // The angle is measured from the x axis minus rotationModifyer, and the rotation eases
        // toward it by 20 × deltaTime each frame.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg - rotationModifyer;
        Quaternion rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 20f);
    }

    private void shootLaser()
    {
        GameObject lastCop = copInBeam;
        copInBeam = null;
        // RaycastAll returns hits nearest first. With a single hit and an active aim point, the
        // else branch draws the beam at the full rayDistance.
        if (Physics2D.RaycastAll(transform.position, transform.up, rayDistance).Length > 1 || !aimPoint.activeInHierarchy)
        {
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, transform.up, rayDistance))
            {

                if (hit.transform.gameObject == gameObject || hit.transform.gameObject.tag == "Ignore")
                {
                    continue;
                }
                else
                {
                    drawRay(laserFirePoint.position, hit.point);
                    if (hit.transform.gameObject.tag == "Player")
                    {
                        hit.transform.gameObject.GetComponent<PlayerInteraction>().killPlayer();
                    }
                    // copInBeam carries over between frames, so a cop that stays in the beam is
                    // flipped only when it first enters.
                    if(hit.transform.gameObject.name.Contains("Cop"))
                    {
                        copInBeam = hit.transform.gameObject;
                        if (copInBeam != lastCop)
                        {
                            hit.transform.gameObject.GetComponent<CopPatrol>().Flip();
                        }
                    }
                    break;
                }
            }
        } 
        else
        {
            drawRay(laserFirePoint.position, laserFirePoint.position + laserFirePoint.transform.up * rayDistance);
        }
    }


    private void drawRay(Vector2 startpos, Vector2 endpos)
    {
        m_lineRenderer.SetPosition(0, startpos);
        m_lineRenderer.SetPosition(1, endpos);
    }


    private void Update()
    {
        rotateLaser();
        // Wenn der Raycast mehr als einen Hit hat, rendere laser.

        if (started)
        {

            if (startState && !powered)
            {
                shootLaser();
            }
            else if (!startState && powered)
            {
                shootLaser();
            }
            else
            {
                // A switched-off beam shrinks to zero length and forgets the cop, so a cop still
                // in place is flipped again when the beam comes back.
                copInBeam = null;
                drawRay(laserFirePoint.position, laserFirePoint.position);
            }
        }
        else
        {
            // Until started is set, each frame starts another waitAtStart coroutine; the first to
            // finish after 0.6 seconds turns the beam on.
            StartCoroutine(waitAtStart());
        }

    }

    IEnumerator waitAtStart()
    {
        yield return new WaitForSeconds(0.6f);
        started = true;
    }
    
}
