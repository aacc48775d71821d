/*
 * Keeps the list of player characters, which are this object's children in hierarchy order.
 * StartLevel builds the list and makes the first child active. changeFollowList chains each player
 * to the one before it. When the active player dies, NextPlayerActive stops all following and,
 * after a delay, gives control to the next still-dynamic player after it, or shows the game-over
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Brain : MonoBehaviour
{

    public List<GameObject> players;
    private GameObject activePlayer;
    [SerializeField]
    private GameObject GameOverMenu;

    /// <summary>
    /// Must run before changeFollowList or NextPlayerActive, because both index players.
    /// </summary>
    public void StartLevel()
    {
        players = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            players.Add(transform.GetChild(i).gameObject);
        }
        foreach(GameObject player in players)
        {
            player.GetComponent<PlayerMovement>().activePlayer = false;
            
        }
        // With no children, players[0] throws and the exception is swallowed, which leaves no
        // active player. Layer 8 marks the active player.
        try
        {
            players[0].GetComponent<PlayerMovement>().activePlayer = true;
            players[0].layer = 8;
        }
        catch
        {

        }
        

    }

    public void DyingPlayer()
    {
    }


    /// <summary>
    /// Links both ways: player i records i-1 as its path, and i-1 records i as its follower.
    /// </summary>
    public void changeFollowList()
    {
        for (int i = 1; i < players.Count; i++)     //each player follows the one before it
        {
            players[i].GetComponent<Following>().SetFollowPath(players[i - 1]);
            players[i - 1].GetComponent<Following>().SetFollowingPlayer(players[i]);
        }
    }


    public void NextPlayerActive(GameObject player)
    {
        // With only one player there is nobody to switch to, so the game ends at once.
        if(players.Count != 1)
        {
            foreach(GameObject playerr in players)
            {
                playerr.GetComponent<Following>().waitForDeath = true;
            }
            StartCoroutine(setNextPlayer(player));
        }
        else
        {
            GameOverMenu.SetActive(true);
        }
        
            


    }

    IEnumerator setNextPlayer(GameObject player)
    {
        yield return new WaitForSeconds(1.2f);
        bool found = false;
        int deadPlayerIndex = players.IndexOf(player);

        // If the dead player is last in the list, nobody after it qualifies and the game-over menu
        // opens.
        if (deadPlayerIndex != players.Count - 1)
        {
            // Only players after the dead one are checked, in order. For example, with 4 players
            // and index 1 dead, i runs 1 to 2 and checks indices 2 and 3.
            for (int i = 1; i < players.Count - deadPlayerIndex; i++)
            {
                if (players[deadPlayerIndex + i].gameObject.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic)
                {
                    players[deadPlayerIndex + i].GetComponent<PlayerMovement>().activePlayer = true;
                    players[deadPlayerIndex + i].layer = 8;
                    found = true;

                    player.GetComponent<PlayerMovement>().activePlayer = false;
                    player.layer = 6;
                    foreach (GameObject playerr in players)
                    {
                        playerr.GetComponent<Following>().deletePath();
                    }
                    break;
                }
                
            }
        }

        if (!found)
        {
            GameOverMenu.SetActive(true);
        }


    }

}
