using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextWriter : MonoBehaviour
{
    public static Queue naratorTexts = new Queue();
    public float delay = 0.1f;               //unused: delay in sec for printing letters
    private string currentText = "";        //current saved text
    private bool coroutineIsRunning;        //true when text is written right now
    private float delayInMs = 0.05f;        //delay for letters
    private float ms;                       //needed when writing letters

    public void TypeText(string text)       //enqueue text to print
    {
        naratorTexts.Enqueue(text);
        if (!coroutineIsRunning)
        {
            StartCoroutine(ShowText());     //start printing of letters
        }
    }

    IEnumerator ShowText()
    {
        coroutineIsRunning = true;
        string nowTalking = naratorTexts.Dequeue().ToString();      //get just enqueued text
        for (int i = 0; i <= nowTalking.Length; i++)                //every character of text
        {
            currentText = nowTalking.Substring(0, i);               
            GetComponentInChildren<Text>().text = currentText;      //set current text to written 
            while (ms <= delayInMs)                                 //simple delay via counting
            {
                ms += Time.deltaTime;
                yield return null;
            }
            ms = 0;                                                 //if delay is done next letter is set
        }
        yield return new WaitForSeconds(3f);                        //wait 3 seconds after all letters are written
        if (naratorTexts.Count > 0)                                 //check if new text is on queue
        {
            StartCoroutine(ShowText());
        }
        else                                                        //hide narrator box when no text is left
        {
            gameObject.GetComponent<Image>().enabled = false;
            gameObject.GetComponentInChildren<Text>().enabled = false;
            coroutineIsRunning = false;
        }
    }
}
