/*
 * Runs the start menu: its buttons load a scene by build index or quit, and NewGame first fills
 * the shared VorhandeneLevels state with the level folders. FixedUpdate spawns prefab copies on a
 * step counter and, past a spawn limit, removes objects tagged Player.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.IO;
/// <summary>
/// Behandelt das Verhalten des StartMenus.
/// </summary>
public class StartMenu : MonoBehaviour
{
    [SerializeField]
    public GameObject prefab;
    /// <summary>
    /// Counts fixed steps since the last spawn and is reset to 0 on each spawn.
    /// </summary>
    int i;
    /// <summary>
    /// Number of prefab copies spawned so far; it is never reset.
    /// </summary>
    int anzahl;
    public void GoToLevelEditor()
    {
        SceneManager.LoadScene(1);
    }

    public void NewGame()
    {
        VorhandeneLevels.LevelNumber = 0;
        VorhandeneLevels.LevelList = Directory.GetDirectories(Application.dataPath + "/StreamingAssets/Levels/");
        // Sorting with string.Compare puts the level folders in path order.
        System.Array.Sort(VorhandeneLevels.LevelList, (x, y) => string.Compare(x, y));
        foreach (string str in VorhandeneLevels.LevelList)
        {
            if (str.Contains("LevelAusprobieren"))
            {
                // This copy leaves out the folder whose path contains LevelAusprobieren: entries
                // before it keep their index, and entries after it move down one.
                string[] temp = new string[VorhandeneLevels.LevelList.Length - 1];
                bool first = false;
                for (int i = 0; i < VorhandeneLevels.LevelList.Length; i++)
                {
                    if (!first)
                    {
                        if (VorhandeneLevels.LevelList[i].Contains("LevelAusprobieren"))
                        {
                            first = true;                           
                        }
                        else
                        {
                            temp[i] = VorhandeneLevels.LevelList[i];
                        }
                    }
                    else
                    {
                        temp[i - 1] = VorhandeneLevels.LevelList[i];
                    }
                }
                VorhandeneLevels.LevelList = temp;
            }
            else
            {
                Debug.Log(str);
            }
        }
        SceneManager.LoadScene(2);
    }

    public void Quit()
    {
        Application.Quit();
    }


    void FixedUpdate()
    {
        i++;
        // A spawn happens every 101 fixed steps, since i must pass 100, at a random x in -8 to 8
        // and y 8.
        if (i > 100)
        {
            i = 0;
            anzahl++;
            Vector3 randomPos = new Vector3(Random.Range(-8f, 8f), 8, 0);
            Instantiate(prefab, randomPos, Quaternion.identity);
        }
        // From the 51st spawn on, this runs on every fixed step and destroys all Player-tagged
        // objects.
        if (anzahl > 50)
        {
            GameObject[] _players = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject _data in _players)
            {
                Destroy(_data);
            }
        }

    }
}
