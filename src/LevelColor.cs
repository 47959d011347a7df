/*
 * Colours this sprite by level band, reading Stats.level for P1 or Players.Player2.Level for P2.
 * Update calls SetColor every frame, but the sprite is recoloured only when the level differs from
 * the cached one.
 */
using UnityEngine;

public class LevelColor : MonoBehaviour {

    public enum ePlayer
    {
        P1, P2,
    }

    public ePlayer Player;
    SpriteRenderer spr;
    Color32 c1 = new Color32(0, 139, 16,255);
    Color32 c2 = new Color32(0, 108, 209,255);
    Color32 c3 = new Color32(199, 112, 0,255);
    Color32 c4 = new Color32(178, 0, 0,255);
    Color32 c5 = new Color32(157, 0, 167,255);
    Color32 c6 = new Color32(0, 21, 35,255);
    /// <summary>
    /// -1 differs from any non-negative level, so the first SetColor paints the sprite.
    /// </summary>
    int oldLevel = -1;

    public void SetColor()
    {
        bool isChange=false;
        if (Player == ePlayer.P1)
        {
            if (Stats.level != oldLevel)
            {
                oldLevel = Stats.level;
                isChange = true;
            }
        }
        if (Player == ePlayer.P2)
        {
            if (Players.Player2.Level != oldLevel)
            {
                oldLevel = Players.Player2.Level;
                isChange = true;
            }
        }

        if (isChange)
        {
            // The bands are up to 9, 10–19, 20–29, 30–49, 50–79, and 80 and above; level 35 gets
            // c4. champLider uses the same thresholds.
            if (oldLevel <= 9)
            {
                spr.color = c1;
            }
            if (oldLevel > 9 && oldLevel <= 19)
            {
                spr.color = c2;
            }
            if (oldLevel > 19 && oldLevel <= 29)
            {
                spr.color = c3;
            }
            if (oldLevel > 29 && oldLevel <= 49)
            {
                spr.color = c4;
            }
            if (oldLevel > 49 && oldLevel <= 79)
            {
                spr.color = c5;
            }
            if (oldLevel > 79)
            {
                spr.color = c6;
            }
        }
    }

	// Use this for initialization
	void Start () {
        spr = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
        SetColor();

	}
}
