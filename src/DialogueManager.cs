/*
 * Plays numbered voice lines for a chapter and shows their subtitles verse by verse. Start loads a
 * per-language XML resource and parses each Dialogue element into a list of timed, coloured
 * verses, and a dialogue's index is its position in that file. ShowDialogue posts the matching
 * sound event and, when subtitles are on, shows the first verse; each verse starts a TimeManager
 * timer that shows the next verse or hides the subtitle. The player's death ends the sequence both
 * in Update and when the next verse is due.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour
{
	public static DialogueManager instance = null;

	public SubtitleHelper subtitle;

	private int currentChapter;
	private XmlDocument xmlDoc;
	private TextAsset textXml;
    private List<Dialogue> dialogues;

	[HideInInspector]
	public bool isDialogueActive = false;


    public string fileName = "GistDemoDialogues";


    void Awake ()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
    }
	
	void Start()
	{
		LoadXmlFromAsset();
        ParseXml();
	}

	void Update()
	{
		if (GameSceneManager.instance.isPlayerDead)
		{
			HideDialogue();
		}
	}

	void LoadXmlFromAsset()
	{
		// The chapter number is the last character of the name, for example a name ending in "2"
		// gives chapter 2, so that character must be a digit.
		currentChapter = int.Parse((fileName.Substring(fileName.Length - 1, 1)));

        // The name is overwritten with a path such as "XML/de/" plus name plus "-de" for index 2,
        // and any unknown index falls back to English.
        switch (OptionsManager.instance.GetSelectedSubtitleLanguage())
        {
            case 0: // English
                fileName = "XML/en/" + fileName + "-en";
                break;

            case 1: // Turkish
                fileName = "XML/tr/" + fileName + "-tr";
                break;

            case 2: // German
                fileName = "XML/de/" + fileName + "-de";
                break;

            case 3: // French
                fileName = "XML/fr/" + fileName + "-fr";
                break;

            case 4: // Italian
                fileName = "XML/it/" + fileName + "-it";
                break;

            case 5: // Spanish
                fileName = "XML/sp/" + fileName + "-sp";
                break;

            case 6: // Portuguese
                fileName = "XML/br/" + fileName + "-br";
                break;

            case 7: // Russian
                fileName = "XML/ru/" + fileName + "-ru";
                break;

            case 8: // Chinese
                fileName = "XML/zh/" + fileName + "-zh";
                break;

            case 9: // Japan
                fileName = "XML/jp/" + fileName + "-jp";
                break;

            default:
                fileName = "XML/en/" + fileName + "-en";
                break;
        }

		xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		textXml = Resources.Load(fileName) as TextAsset;
		xmlDoc.LoadXml(textXml.text);
	}

    void ParseXml()
    {
        dialogues = new List<Dialogue>();
        XmlNodeList eList = xmlDoc.GetElementsByTagName("Dialogue");

        foreach (XmlNode e in eList)
        {
            Dialogue dialogue;
            dialogue.verses = new List<Verse>();

            // Each child of a Dialogue element is a verse whose children are, in order, the text,
            // the duration in seconds and an optional colour.
            foreach (XmlNode v in e)
            {
                Verse verse;

                XmlNode n = v.FirstChild;
                verse.text = n.InnerText;

                n = n.NextSibling;
                // Invariant culture makes a value like 2.5 parse the same whatever the system
                // locale is.
                verse.time = float.Parse(n.InnerText, System.Globalization.CultureInfo.InvariantCulture);

                n = n.NextSibling;
                if (n != null)
                {
                    verse.color = n.InnerText;
                }
                else
                {
                    verse.color = "white";
                }

                dialogue.verses.Add(verse);
            }
            dialogues.Add(dialogue);
        }
    }

	public void ShowDialogue(int i)
    {
        // For example, dialogue 4 in chapter 3 posts "Play_c3d4"; the sound plays even when
        // subtitles are off.
        string wwiseEvent = "Play_c" + currentChapter + "d" + i;
        AkSoundEngine.PostEvent(wwiseEvent, GameSceneManager.instance.GetActivePlayerController().gameObject);

        if (OptionsManager.instance.GetSelectedSubtitle() != 0)
        {
            RevealDialogue();
            isDialogueActive = true;
            ShowVerse(i, 0);
        }
    }

	void ShowVerse(int d, int v)
	{
		if (!GameSceneManager.instance.isPlayerDead)
		{
			string t = dialogues[d].verses[v].text;
			string c = dialogues[d].verses[v].color;

			// An empty verse hides the panel but still runs its timer, which works as a timed
			// pause.
			if (t == string.Empty)
			{
				subtitle.panel.SetActive(false);
			}
			else
			{
				subtitle.panel.SetActive(true);
			}

			subtitle.SetText(t);
			subtitle.SetColor(c);



			// Each timer shows the following verse, so a dialogue runs its verses in order until
			// the last one hides the subtitle.
			TimeManager.instance.StartTimer(dialogues[d].verses[v].time, () =>
			{
				if (dialogues[d].verses.Count > v + 1)
				{
					ShowVerse(d, v + 1);
					isDialogueActive = true;
				}
				else
				{
					HideDialogue();
					isDialogueActive = false;
				}
			}, false
		);
		}
		else
		{
			HideDialogue();
			isDialogueActive = false;
		}
    }

	public void HideDialogue()
	{
		subtitle.gameObject.SetActive(false);

	}

	public void RevealDialogue()
	{
		subtitle.gameObject.SetActive(true);

	}


	public void SetSubtitle(SubtitleHelper s)
	{
		subtitle = s;
	}

	/// <summary>
	/// Holds one dialogue's verses in the order they appear in the XML.
	/// </summary>
	public struct Dialogue
	{
		public List<Verse> verses;
	}

	public struct Verse
	{
		public string text;
		public float time;
		public string color;
	}
}
