/*
 * Shows the tagged textbox and types this object's text into it, then turns off its own trigger so
 * the same narrator cannot fire again.
 */
using UnityEngine;
using UnityEngine.UI;
public class Narrator : MonoBehaviour
{
    public GameObject narratorImage;
    public string text;

    // Start is called before the first frame update
    void Start()
    {
        narratorImage = GameObject.FindGameObjectWithTag("Textbox");
    }


    public void NarratorTalks()
    {
        narratorImage.gameObject.GetComponent<Image>().enabled = true;
        narratorImage.gameObject.GetComponentInChildren<Text>().enabled = true;
        // An empty or null text still shows the box but types nothing.
        if(text != "" && text != null)
        {
            narratorImage.GetComponent<TextWriter>().TypeText(text);
        }
        
        
        // Without this, every new player contact would call NarratorTalks again.
        GetComponent<CapsuleCollider2D>().enabled = false;

    }
}
