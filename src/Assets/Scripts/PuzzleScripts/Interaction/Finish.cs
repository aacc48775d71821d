/*
 * Works as a level exit: when a "Player"-tagged object enters, it waits one second, destroys
 * itself and asks the LevelLoader for the next level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Finish : MonoBehaviour
{
    private LevelLoader levelLoader;
    private Collider2D coll;

    // Start is called before the first frame update
    void Start()
    {
        // The LevelLoader is only looked up in build index 2.
        if(SceneManager.GetActiveScene().buildIndex == 2)
        {
            levelLoader = GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<LevelLoader>();

        }
        
        coll = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Player")
        {
            StartCoroutine(nextLevel());
        }
    }

    IEnumerator nextLevel()
    {
        yield return new WaitForSeconds(1f);
        // Destroy takes effect at the end of the frame, so the NextLevel call below still runs.
        Destroy(gameObject);
        levelLoader.NextLevel();
    }
}
