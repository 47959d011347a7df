/*
 * Builds the flag shop at start. It reads each Flag element of the XML asset and loads the sprite
 * at patch plus its file attribute from Resources. It then instantiates a card under parent with
 * that cost, level and sprite, and calls scroll.Load once every card exists.
 */
using UnityEngine;
using System.Xml;
using System.IO;

public class FlagsLoaderXML : MonoBehaviour
{

	public GameObject cardPref;
	public Transform parent;

	public TextAsset FlagXML;
    public string patch;

	public Scroll scroll;

	void Load()
    {
		XmlDocument doc = new XmlDocument ();
		doc.XmlResolver = null;
		doc.LoadXml (FlagXML.ToString());
		XmlTextReader reader = new XmlTextReader(new StringReader(FlagXML.ToString()));
		reader.XmlResolver = null;
		while(reader.Read ()){
			if (reader.Name == "Flag") {
				string file = reader.GetAttribute("file");
				int cost = int.Parse(reader.GetAttribute("cost"));
				int level = int.Parse(reader.GetAttribute("level"));

				Sprite sprite = LoadSprite (patch + file);

				CreateCard (sprite, cost, level, file);
			}			
		}

	}


	Sprite LoadSprite(string patchToFile)
    {
        return Resources.Load<Sprite>(patchToFile);
	}

	void CreateCard(Sprite content, int cost, int level, string file)
    {
        FlagCard card = Instantiate(cardPref, parent).GetComponent<FlagCard>();
        card.coins = cost;
		card.level = level;

		card.imgContent.sprite = content;

        // The object name gets a Flag_ prefix, while nameItem keeps the bare file that Card uses
        // in its saved keys.
        card.name = "Flag_" + file;
        card.nameItem = file;
    }

    void Start()
    {
        Load();
		scroll.Load ();
    }
}
