/*
 * Shows up to three championship reward badges, chosen by which flag is set, and fires animator
 * trigger "1", "2" or "3" to match the number of badges. Clicking the button advances to NextMenu;
 * with no flag set it advances at once.
 */
using UnityEngine;

public class champBonus : MonoBehaviour {

    public GameObject NextMenu;
    public Animator anim;
    public GameObject button;

    public SpriteRenderer bn1, bn2, bn3;

    public Sprite win1, win2, win3, top10, top100, score500;

    public bool isWin1, isWin2, isWin3, isTop10, isTop100, isScore500;


    public TextMesh info;

	// Use this for initialization
	void Start () {
        // The flags are read only here, in Start, which runs once per component, so they must be
        // set before the first activation.
        anim.gameObject.SetActive(true);

        // The flags are tested in order and later ones overwrite the sprites. If several are set,
        // the last one decides the badges, though every matching trigger is still set.
        if (isWin1)
        {
            bn1.sprite = top100;
            bn2.sprite = top10;
            bn3.sprite = win1;
            anim.SetTrigger("3");
            
        }
        if (isWin2)
        {
            bn1.sprite = top100;
            bn2.sprite = top10;
            bn3.sprite = win2;
            anim.SetTrigger("3");
        } 
        
        if (isWin3)
        {
            bn1.sprite = top100;
            bn2.sprite = top10;
            bn3.sprite = win3;
            anim.SetTrigger("3");
        }

        if (isTop10)
        {
            bn1.sprite = score500;
            bn2.sprite = top100;
            bn3.sprite = top10;
            anim.SetTrigger("3");
        }
		if (isTop100)
        {
            bn1.sprite = score500;
            bn2.sprite = top100;
            anim.SetTrigger("2");
        }
        if (isScore500)
        {
            bn1.sprite = score500;
            anim.SetTrigger("1");
        }
        


        if (!isWin1 && !isWin2 && !isWin3 && !isTop10 && !isTop100 && !isScore500)
        {
            Next();
        }

	}

    void Next()
    {
        NextMenu.SetActive(true);
        gameObject.SetActive(false);
    }
	// Update is called once per frame
	void Update () {

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 touchXY = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(touchXY, Vector3.forward);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject == button)
                {
                    // The push animation is triggered just before Next deactivates this object.
                    button.GetComponent<Animator>().SetTrigger("push");

                    Next();
                }
            }
        }

	}
}
