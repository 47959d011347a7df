/*
 * Builds the avatar list on Start. Each Ava element in AvaXML becomes an AvatarCard under parent,
 * with its sprite loaded from Resources at patch plus the file attribute, and scroll.Load runs
 * after all cards exist.
 */
using UnityEngine;
using System.Xml;
using System.IO;

public class AvatarLoaderXML : MonoBehaviour {

    public GameObject cardPref;
    public Transform parent;

    public TextAsset AvaXML;

    public string patch;

    public Scroll scroll;
	
	private void Load()
    {
        XmlDocument Xmldoc = new XmlDocument();
        // With no resolver, neither parser fetches external entities or DTDs.
        Xmldoc.XmlResolver = null;
        
        Xmldoc.LoadXml(AvaXML.ToString());

        XmlTextReader reader = new XmlTextReader(new StringReader(AvaXML.ToString()));
        reader.XmlResolver = null;

        while (reader.Read())
        {
            if (reader.Name == "Ava")
            {
                string fileGet = reader.GetAttribute("file");
                // cost and level must be integers, because int.Parse throws otherwise, ending Load
                // before later cards and scroll.Load.
                int costGet = int.Parse(reader.GetAttribute("cost"));
                int levelGet = int.Parse(reader.GetAttribute("level"));

                Sprite contentGet = LoadSprite(patch + fileGet);

                bool isBuy = false;
                // A cost of 0 marks the avatar as already bought.
                if (costGet == 0) isBuy = true;

                CreateCard(contentGet, costGet, levelGet, fileGet, isBuy);
            }
        }
    }
	
	private Sprite LoadSprite(string patchToFile)
    {
        return Resources.Load<Sprite>(patchToFile);
    }
	
	private void CreateCard(Sprite content, int cost, int level, string file, bool isBuy)
    {
        AvatarCard card = Instantiate(cardPref, parent).GetComponent<AvatarCard>();
        card.nameItem = file;
        card.coins = cost;
        card.level = level;
        card.imgContent.sprite = content;
        card.name = "Avatar_" + file;
        card.isBuy = isBuy;
    }
	
	// Use this for initialization
	void Start () 
	{
		Load();
		scroll.Load();
	}
}
