using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameSaving : MonoBehaviour
{
    public GameObject narrator;             //only needed in leveleditor; is the narratorobject the input is applied on
    [SerializeField] InputField input;      //input field for narrator text
    public void resume()                    //hide esc menu
    {
        gameObject.SetActive(false);
    }

    public void narratorText()             //sets text to narrator but doesn't save in portable yet
    {
        narrator.GetComponent<Narrator>().text = input.text;
        gameObject.SetActive(false);
    }

    public void ecapeQuit()             //close whole application
    {
        Application.Quit();
    }

    public void toStartMenu()
    {
        SceneManager.LoadScene(0);  //switch to start menu
    }

    public void goToLevelEditor()
    {
        SceneManager.LoadScene(1);     //switch to level editor
    }
}
