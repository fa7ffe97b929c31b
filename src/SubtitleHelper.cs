/*
 * Sets the text and the colour of a subtitle Text element, with the colour chosen by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleHelper : MonoBehaviour
{
    public Text text;
    public GameObject panel;

    public void SetText(string s)
    {
        text.text = s;
    }

    public void SetColor(string s)
    {
        // Matching is exact and case sensitive. Eight lowercase names are recognised, and anything
        // else, including "White" or null, falls back to white.
        switch (s)
        {
            case "white":
                text.color = Color.white;
                break;
            case "yellow":
                text.color = Color.yellow;
                break;
            case "blue":
                text.color = Color.blue;
                break;
            case "gray":
                text.color = Color.gray;
                break;
            case "green":
                text.color = Color.green;
                break;
            case "red":
                text.color = Color.red;
                break;
            case "cyan":
                text.color = Color.cyan;
                break;
            case "magenta":
                text.color = Color.magenta;
                break;
            default:
                text.color = Color.white;
                break;
        }
    }
}
