/*
 * Shows a single bonus. Show picks an icon and a count label for the bonus type and reveals
 * Content; Hide, also reached through the close button, conceals Content and raises OnHide so a
 * listener can show the next bonus.
 */
using UnityEngine;
using System;

public class BonusWin : MonoBehaviour {
	public GameObject Content;
	public SpriteRenderer BonusIcon;
	public TextMesh BonusCount;
	public Button btnClose;
	public Sprite[] Icons;
	public Sprite[] Smiles;
	public Sprite[] Special;

    /// <summary>
    /// Starts as an empty delegate so Hide can invoke it with no subscribers.
    /// </summary>
    public Action OnHide = () => { };
	
	void Start()
    {
		btnClose.OnPushButton += Close;
		Hide();
	}

    void OnDestroy()
    {
        btnClose.OnPushButton -= Close;
    }

    public void Show(FortuneCell.eType type, int count, string bonusID = "", int id = 0)
    {
        // Only coins, gems, hint, score and xp map to Icons; other types keep whatever sprite was
        // set last.
        if (type == FortuneCell.eType.coins)
        {
            BonusIcon.sprite = Icons[0];
        }
        if (type == FortuneCell.eType.gems)
        {
            BonusIcon.sprite = Icons[1];
        }
        if (type == FortuneCell.eType.hint)
        {
            BonusIcon.sprite = Icons[2];
        }
        if (type == FortuneCell.eType.score)
        {
            BonusIcon.sprite = Icons[3];
        }
        if (type == FortuneCell.eType.xp)
        {
            BonusIcon.sprite = Icons[4];
        }
        // Literal spaces group the digits, so 1234567 becomes "1 234 567", and Trim strips the
        // spaces left in front of shorter numbers.
        BonusCount.text = count.ToString("# ### ##0").Trim();

        // The smile branches run after the count is written, so they blank it; for smile, id
        // indexes Smiles directly.
        if (type == FortuneCell.eType.smile)
        {
            BonusCount.text = string.Empty;
            BonusIcon.sprite = Smiles[id];
        }
        if (type == FortuneCell.eType.smilePack)
        {
            BonusCount.text = string.Empty;
            BonusIcon.sprite = Special[0];
        }

        Content.SetActive(true);
	}

    public void Hide()
    {
        Content.SetActive(false);
        OnHide();
	}

    void Close(Button btn)
    {
        Hide();
    }
}
