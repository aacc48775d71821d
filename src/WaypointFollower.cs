/*
 * Moves the object each frame toward the current waypoint at a fixed speed, advancing through the
 * list in a loop once within 0.1 units of it. Trigger callbacks remember one overlapping Player
 * object, which Update shifts by the same step so it rides along.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointFollower : MonoBehaviour
{
    [SerializeField] public List<GameObject> waypoints;
    [SerializeField] private float speed = 2f;      //speed of the object
    private int currentGoal;
    public bool DauerhaftAus;
    bool MoveWith;
    GameObject WhosMovin;
    private void Update()
    {
        if (Vector2.Distance(transform.position, waypoints[currentGoal].transform.position) <= .1f)     //checks if goal is reached
        {
            if (waypoints.Count > 1)        //set next Goal
            {
                currentGoal++;
                // With three waypoints, index 2 advances to 3, which wraps back to 0, so the path
                // loops.
                if (currentGoal >= waypoints.Count)
                {
                    currentGoal = 0;
                }
            }
            else        //if just start and end stop moving
            {
                DauerhaftAus = true;
                try
                {
                    GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                }
                catch { };
            }
        }
        Vector3 newTrans = Vector2.MoveTowards(transform.position, waypoints[currentGoal].transform.position, Time.deltaTime * speed);        //move towards towards next goal
        // Dif is the old position minus the new one, so subtracting it from the rider applies the
        // platform's step.
        Vector3 Dif = transform.position - newTrans;
        transform.position = newTrans;

        if (MoveWith)       //if tag is a player move player too
        {
            WhosMovin.transform.position = WhosMovin.transform.position - Dif;

        }
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag != "Player")
        {
            return;
        }
        MoveWith = true;
        WhosMovin = other.gameObject;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Exits by colliders other than the recorded rider are ignored, so the ride continues.
        if (other.gameObject != WhosMovin)
        {
            return;
        }
        MoveWith = false;
        WhosMovin = null;
    }
}
