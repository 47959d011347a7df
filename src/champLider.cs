/*
 * One row of a leaders table, which loads its photo by login and colours its level badge. Unless
 * noadded is set, it grows in, slides from oldPos to newPos over TimeTrans, and shrinks out before
 * telling its champLobby to drop it and destroying itself. A quick tap on its photo zone opens the
 * shared user info panel, and its place icon follows numPos.
 */
using UnityEngine;

public class champLider : MonoBehaviour {
    public float TimeTrans = 0.2f;
    public TextMesh num;
    public SpriteRenderer photo;
    public TextMesh NamePlayer;
    public TextMesh level;
    public TextMesh score;

    public string login;
    public int numPos;

    public Color32 myPos;
    public Color32 myTextPos;

    public float width;
    public float maxwidth;

    public bool added;
    public bool removed;

    public champLobby chmpl;

    public float newTime;
    public Vector2 oldPos;
    public Vector2 newPos;

    public GameObject farsh;

    public float minY;
    public float maxY;

    public float offsetY;

    Vector2 lerp;

    public Renderer[] rendObjs;
    public string mainLayer;
    public string UpLayer;
    public string DownLayer;

    public bool top10, noadded;

    public chatUserInfo userInfo;

    float timeClick;

    public GameObject photoZone;


    public bool isMe;

    public SpriteRenderer liderIcon;
    public Sprite[] liderIcons;
    public int oldNumPos;

    public SpriteRenderer levelSpr;

    public Color32[] colorsLevel;

	// Use this for initialization
	void Start () {
        added = true;
        if (noadded)
        {
            added = false;
        }
        // The width set in the inspector becomes the target height, and growth starts from zero.
        maxwidth = width;
        width = 0f;
        lerp = transform.localPosition;

        
        if (!noadded)
        {

        }

        // "-" hides the level; any other text must parse as an integer or int.Parse throws. The
        // thresholds cascade so the highest one passed wins: level 35 gets colorsLevel[3].
        if (level.text != "-")
        {
            int levelint = int.Parse(level.text);

            levelSpr.color = colorsLevel[0];


            if (levelint > 9)
            {
                levelSpr.color = colorsLevel[1];
            }
            if (levelint > 19)
            {
                levelSpr.color = colorsLevel[2];
            }
            if (levelint > 29)
            {
                levelSpr.color = colorsLevel[3];
            }
            if (levelint > 49)
            {
                levelSpr.color = colorsLevel[4];
            }
            if (levelint > 79)
            {
                levelSpr.color = colorsLevel[5];
            }

        }
        else
        {
            level.gameObject.SetActive(false);
        }


	}

   public void LoadPhoto()
    {
        // Removing the handler first keeps repeated calls from adding it twice.
        PhotoCache.OnLoadPhoto -= OnLoadSprite;
        PhotoCache.OnLoadPhoto += OnLoadSprite;
        PhotoCache.GetPhoto(login);
    }


    void OnLoadSprite(PhotoCache.Photo photoUser)
    {
        // The event is shared by every row, so each row keeps only the photo for its own login and
        // stops listening once it arrives. A null photo leaves the current sprite in place.
        if (photoUser.login == login)
        {
            PhotoCache.OnLoadPhoto -= OnLoadSprite;
            if (photoUser.photo != null)
                photo.sprite = photoUser.photo;
        }

    }

    void OnDestroy()
    {
        PhotoCache.OnLoadPhoto -= OnLoadSprite;
    }

	// Update is called once per frame
	void Update () {
        if (!noadded)
        {
            // farsh is shown only while the row's y lies strictly between maxY and minY.
            if (transform.localPosition.y < minY && transform.localPosition.y > maxY)
            {
                farsh.SetActive(true);
            }
            else
            {
                farsh.SetActive(false);
            }
            if (added)
            {
                // Growth runs at 3 units per second, so a maxwidth of 1 takes about a third of a
                // second.
                width += 3f * Time.deltaTime;
                if (width >= maxwidth)
                {
                    width = maxwidth;
                    added = false;

                  
                }

                transform.localScale = new Vector2(transform.localScale.x, width / maxwidth);
            }
            if (removed)
            {
                width -= 3f * Time.deltaTime;
                transform.localScale = new Vector2(transform.localScale.x, width / maxwidth);
                // At zero height the row tells chmpl to drop it from the top-10 list or the main
                // list, then destroys itself.
                if (width <= 0f)
                {
                    if (chmpl != null)
                    {
                        if (!top10)
                        {
                            chmpl.RemoveUser(this);
                        }
                        else
                        {
                            chmpl.RemoveUserTop(this);
                        }
                    }
                    Destroy(this.gameObject);
                }
            }

            // t reaches 1 at newTime. Vector2.Lerp clamps t, so the row holds oldPos until
            // TimeTrans before newTime and holds newPos afterward. With TimeTrans 0.2, at 0.1 s
            // before newTime the row sits midway. offsetY is added after the lerp.
            float lerpTime = 1f- (newTime - Time.time) / TimeTrans;

            lerp = Vector2.Lerp(oldPos, newPos, lerpTime);

            transform.localPosition = new Vector2(lerp.x, lerp.y + offsetY);
        }


        if (Input.GetMouseButtonDown(0))
        {
                        if (mt.GetActiveLayer(0))
                        {
                            // A release counts as a tap only if it comes within 0.15 s of the
                            // press.
                            timeClick = Time.time + 0.15f;


                        }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (mt.GetActiveLayer(0))
            {
                // RaycastAll lets the photo zone respond even when other colliders lie over it.
                RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition),  Vector3.forward);


                foreach (RaycastHit2D hit in hits)
                {
                    if (hit.collider != null)
                    {
                        if (hit.collider.gameObject == photoZone)
                            if (timeClick > Time.time)
                            {
                                userInfo.NameUser.text = NamePlayer.text;
                                userInfo.login = login;
                                userInfo.GetComponent<Animator>().SetTrigger("chat");
                                userInfo.SetUserInfo();
                            }
                    }
                }
            }
        }

        // The icon updates only when numPos changes. Places 1–3 use liderIcons[numPos - 1], and
        // every other place clears the icon.
        if (numPos != oldNumPos)
        {
            oldNumPos = numPos;
            if (numPos > 0 && numPos < 4)
            {
                liderIcon.sprite = liderIcons[numPos - 1];
            }
            else
            {
                liderIcon.sprite = null;
            }
        }
	}
}
