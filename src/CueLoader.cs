/*
 * Runs the paging of the cue shop. Prefabs Cue/1 to Cue/14 load one per frame, and each page
 * object is instantiated the first time it is shown, then only toggled active. Start also parses
 * the cue XML into cuesInfo, which CueCard.Awake reads through the static Instance. The coroutine
 * makes its first instantiation one frame after its first yield, by which point Start has run
 * LoadCueInfo. Page buttons and the up and down buttons move the tab marker, and Update places a
 * second marker on the page stored by CueCard.Select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Xml;
using System.IO;

public class CueLoader : MonoBehaviour
{

    public static CueLoader Instance;

    public List<GameObject> cues;

    public Button up_btn;
    public Button down_btn;

    public List<Button> page_btn;

    public int page;

    /// <summary>
    /// Holds one instance per page, null until that page is first shown; Start sizes it to 12
    /// slots.
    /// </summary>
    public GameObject[] currentObj;

    public GameObject updateObj;

    public GameObject tab;
    public GameObject selectablePage;
	int selpage;

	public TextAsset xmlInfo;

	[Serializable]
	public class cueInfo
    {
		public string id;
		public int cost;
		public int level;
    }

	public List<cueInfo> cuesInfo;

    private void Awake()
    {
        // Set in Awake so that it exists before any CueCard.Awake calls GetInfo.
        Instance = this;
    }
    
    void Start()
    {
        currentObj = new GameObject[12];
       

        StartCoroutine (LoadCues());

        up_btn.OnPushButton += UpPage;
        down_btn.OnPushButton += DownPage;

        foreach (Button btn in page_btn)
        {
            btn.OnPushButton += SetPage;
        }

        // The upgrade panel prefab is instantiated half a second after Start, under the prefab's
        // own name.
        Invoke("LoadUpdate", 0.5f);
        tab.transform.position = page_btn[page].transform.position;

		LoadCueInfo ();
    }

	void LoadCueInfo()
    {
		XmlDocument doc = new XmlDocument ();
		doc.XmlResolver = null;
		doc.LoadXml (xmlInfo.ToString());
		XmlTextReader reader = new XmlTextReader(new StringReader(xmlInfo.ToString()));
		reader.XmlResolver = null;
		while(reader.Read ())
		{
			// Each Cue element must carry file, cost and level attributes; int.Parse throws if
			// cost or level is missing or not a number.
			if (reader.Name == "Cue")
			{
				string file = reader.GetAttribute("file");
				int cost = int.Parse(reader.GetAttribute("cost"));
				int level = int.Parse(reader.GetAttribute("level"));

				cueInfo ci = new cueInfo();
				ci.id = file;
				ci.cost = cost;
				ci.level = level;

				cuesInfo.Add (ci);
			}			
		}		

	}

	/// <summary>
	/// The linear scan keeps the last match, so a duplicated id resolves to the later XML entry; it
	/// returns null when nothing matches.
	/// </summary>
	public cueInfo GetInfo(string id)
    {
		cueInfo cifo = null;

		foreach (cueInfo ci in cuesInfo) {
			if (ci.id == id) {
				cifo = ci;
			}
		}

		return cifo;
	}

    /// <summary>
    /// Loads Cue/1 to Cue/14 into cues, so page n uses prefab Cue/(n+1). Page 0 is built on the
    /// frame after the first yield, once cues holds one prefab.
    /// </summary>
    IEnumerator LoadCues()
    {
        int i = 1;
        while (i < 15)
        {
            GameObject g = Resources.Load<GameObject>("Cue/" + i);
            cues.Add(g);
            yield return true;            
            if (cues.Count == 1)
            {
                currentObj[0] = Instantiate(cues[0], Vector3.zero, Quaternion.identity);
                SetPageInObj(currentObj[0], 0);
            }                       
            i++;
        }
    }

    void LoadUpdate()
    {
        GameObject g = Instantiate(updateObj, Vector3.zero, Quaternion.identity);
        g.name = updateObj.name;
    }

    void SetPage(Button btn)
    {
        currentObj[page].SetActive(false);
        // The page index comes from the PageButtonID on the pressed button and indexes cues,
        // currentObj and page_btn alike.
        page = btn.gameObject.GetComponent<PageButtonID>().id;

        if (currentObj[page] == null)
        {
            currentObj[page] = Instantiate(cues[page], Vector3.zero, Quaternion.identity);
            SetPageInObj(currentObj[page], page);
        }

        else
        {
            currentObj[page].SetActive(true);
        }

        tab.transform.position = page_btn[page].transform.position;
    }

    void SetPage(int setPage)
    {
        currentObj[page].SetActive(false);
        page = setPage;

        if (currentObj[page] == null)
        {
            currentObj[page] = Instantiate(cues[page], Vector3.zero, Quaternion.identity);
            SetPageInObj(currentObj[page], page);
        }
        else
        {
            currentObj[page].SetActive(true);
        }

        tab.transform.position = page_btn[page].transform.position;
    }

    void UpPage(Button btn)
    {
        // With all 14 prefabs loaded, the test lets page rise to 11, the last of the 12 currentObj
        // slots.
        if (page + 1 < cues.Count - 2)
        {
            currentObj[page].SetActive(false);
            page++;

            if (currentObj[page] == null)
            {
                currentObj[page] = Instantiate(cues[page], Vector3.zero, Quaternion.identity);
                SetPageInObj(currentObj[page], page);
            }

            else
            {
                currentObj[page].SetActive(true);
            }

            tab.transform.position = page_btn[page].transform.position;
        }
    }

    void DownPage(Button btn)
    {
        // Stops at page 0.
        if (page - 1 >= 0)
        {
            currentObj[page].SetActive(false);
            page--;

            if (currentObj[page] == null)
            {
                currentObj[page] = Instantiate(cues[page], Vector3.zero, Quaternion.identity);
                SetPageInObj(currentObj[page], page);
            }

            else
            {
                currentObj[page].SetActive(true);
            }

            tab.transform.position = page_btn[page].transform.position;
        }
    }

    void SetPageInObj(GameObject obj, int setPage)
    {
        // Only direct children of the page object are checked for a CueCard, because
        // GetComponentInChildren<Transform> yields the page's own Transform.
        foreach (Transform t in obj.GetComponentInChildren<Transform>())
        {           
            CueCard card = t.GetComponent<CueCard>();
            if (card != null)
            {
                card.PageInShop = setPage;
            }
        }
    }

    void Update()
    {
		// Read on every frame because CueCard.Select can change it at any time; a value outside
		// the page button range hides the marker.
		selpage = Prefs.GetInt("cue_selectable_page");
        if (selpage >= 0 && selpage < page_btn.Count)
        {     
            selectablePage.SetActive(true);
            selectablePage.transform.position = page_btn[selpage].transform.position;            
        }
        else
        {
            selectablePage.SetActive(false);
        }
    }
}
