/*
 * Draws and connects the wire a player drags out from a button's joint. While dragging, the wire
 * end snaps to any other Joint within 0.2 units of the mouse, otherwise it follows the mouse. On
 * release it records the joint's grandparent as a target, or falls back to the start point.
 * ActivatePower and DeactivatePower then switch every recorded laser or door by its name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bestimmt das Verhalten, der gespanwten Wires.
/// </summary>

public class SpawnWire : MonoBehaviour
{
    public SpriteRenderer wireEnd;
    public List<GameObject> connections;
    public Vector3 startPoint;
    private bool connected;
    private GameObject connect;
    void Update()
    {
        // Each frame the start point follows the parent's position, replacing any value set from
        // outside.
        startPoint = transform.parent.position;
    }

    void OnMouseDrag()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition); // nimmt die PositionS
        mousePos.z = 0;

        Collider2D[] hits = Physics2D.OverlapCircleAll(mousePos, 0.2f);

        foreach (Collider2D hit in hits) //Nimmt von allen CollidersS, die sich im Radius befinden, die beiden Cellbounds
        {
            if (hit.gameObject != gameObject && hit.gameObject.tag == "Joint") //falls connect.
            {
                UpdateWirePos(hit.transform.position); // setzt das verbundene respektive connected
                connected = true;
                connect = hit.gameObject;
                return;
            }
        }
        connected = false;
        UpdateWirePos(mousePos);
    }

    /// <summary>
    /// Skips targets already listed and targets tagged Button, so one button never powers another.
    /// </summary>
    void OnMouseUp() //Platziert die grösse des Wires NOCHMAAAAAAAAAAAAAL
    {
        if (connected)
        {
            if (connections.Count > 0)
            {
                if (!connections.Contains(connect.transform.parent.parent.gameObject) && connect.transform.parent.parent.gameObject.tag != "Button")//fallsnichtschonconnected
                {
                    connections.Add(connect.transform.parent.parent.gameObject);//fügelespectaneinzu
                }
            }
            else if (connect.transform.parent.parent.gameObject.tag != "Button")
            {
                connections.Add(connect.transform.parent.parent.gameObject); // fügt hinzu
            }
        }
        else
        {
            // Dropping the wire away from a joint shrinks it back to zero length.
            UpdateWirePos(startPoint);
        }
    }

    /// <summary>
    /// Moves the wire end to newPos, turns it to point from startPoint and stretches the sprite to
    /// the distance: start (0,0) and end (3,4) give width 5. Multiplying by lossyScale.x flips the
    /// direction under a mirrored parent, and z = -1 draws the wire in front.
    /// </summary>
    public void UpdateWirePos(Vector3 newPos)
    {
        transform.position = newPos;

        Vector3 _endPos = newPos - startPoint;
        transform.right = _endPos * transform.lossyScale.x;

        float _distance = Vector2.Distance(startPoint, newPos);
        wireEnd.size = new Vector2(_distance, wireEnd.size.y);
        transform.position = new Vector3(transform.position.x, transform.position.y, -1f);

    }

    /// <summary>
    /// Chooses the component by the object's name, so a target with neither "Laser" nor "Door" in
    /// its name is left unchanged.
    /// </summary>
    public void ActivatePower()
    {
        Debug.Log(connections.Count);
        foreach (GameObject _connection in connections)
        {
            Debug.Log(_connection.name);
            if (_connection.gameObject.name.Contains("Laser"))
            {
                _connection.GetComponent<Laser>().powered = true;
            }
            if (_connection.gameObject.name.Contains("Door"))
            {
                _connection.GetComponent<Door>().powered = true;
                _connection.GetComponent<ChangeSprite>().Change();
            }
        }
    }

    public void DeactivatePower()
    {
        foreach (GameObject _connection in connections)
        {
            if (_connection.gameObject.name.Contains("Laser"))
            {
                _connection.GetComponent<Laser>().powered = false;
            }
            if (_connection.gameObject.name.Contains("Door"))
            {
                _connection.GetComponent<Door>().powered = false;
                _connection.GetComponent<ChangeSprite>().ChangeBack();
            }
        }
    }

}
