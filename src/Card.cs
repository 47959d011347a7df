/*
 * Drives one shop item's buy, select and upgrade state and the look of its button. MouseDown
 * spends coins and saves the buy and select flags. Update compares the saved selected name for
 * tagItem with nameItem each frame, so selecting one card deselects, on their next frame, the
 * other cards of that tagItem whose nameItem differs. A dirty flag limits visual rebuilds to
 * frames where state changed. Subclasses hook in through the four action delegates, and
 * OnUpdateWheel fires every fourth frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    public string tagItem; 
    public string nameItem;
    public int coins;
    public int level;
    public bool isUpdate;

    public bool isLock;
	public bool isBuy;
    public bool isSelected;

    public SpriteRenderer buttonSPR;
    public Sprite lockSprite;
	public Sprite buySprite;
	public Sprite selectSprite;

	public TextMesh descr;
	public Color32 lockColor;
	public Color32 buyColor;
	public Color32 selectColor;
	public GameObject icon;

    /// <summary>
    /// Delegates start as empty lambdas, so MouseDown and Update call them without a null check;
    /// subclasses add handlers with +=.
    /// </summary>
    public System.Action OnBuy = () => { };
    public System.Action OnSelect = () => { };
    public System.Action OnUpgrade = () => { };
    public System.Action OnUpdateWheel = () => { };

    public GameObject locktable;
    public TextMesh locktext;
    public GameObject button;

    private bool isDirt;
    
    /// <summary>
    /// Three exclusive branches. The first buys the item when it is affordable and the level is
    /// reached, and this also selects it. The second selects an owned item. The third upgrades a
    /// selected item that allows upgrades. Anything else, such as too few coins, does nothing.
    /// </summary>
    private void MouseDown() 
    {
        if (!isBuy && Stats.Coins >= coins && Stats.level >= level)
        {
            isBuy = true;
			Stats.Coins -= coins;
            // Keys join tagItem and nameItem; tag T and name N give buy_T_N, the key Start reads
            // back.
            Prefs.SetInt("buy_" + tagItem + "_" + nameItem, 1);

            isSelected = true;          
            Prefs.SetInt("select_" + tagItem + "_" + nameItem, 1);
            // The per-tag selectcard key holds a single name, so writing it here makes Update on
            // the other cards of this tag drop their selection.
            Prefs.SetString ("selectcard_"+tagItem, nameItem);     
            OnBuy();
            OnSelect();

            isDirt = true;
		}
		else if (isBuy && !isSelected) 
        {            
            Prefs.SetInt("select_" + tagItem + "_" + nameItem, 1);
			Prefs.SetString ("selectcard_"+tagItem, nameItem);		
			OnSelect ();

			isDirt = true;
		}
        else if (isBuy && isSelected && isUpdate) {
            OnUpgrade();
            isDirt = true;
        }
	}
   
    private void Start() 
    {        
        // Only ownership is restored here; selection comes from Update reading selectcard on every
        // frame.
        if (Prefs.GetInt("buy_" + tagItem + "_" + nameItem) == 1) {
            isBuy = true;
        }
        
        // Forces the first Update to draw the button.
        isDirt = true;
	}

    int UpdateWheelCounter;
    private void Update() {
        
        if (Prefs.GetString("selectcard_"+tagItem) == nameItem)
        {
            if (!isSelected)
            {
                isSelected = true;
                isDirt = true;
            }           
        }
        else
        {
            if (isSelected) {
                Prefs.SetInt("select_" + tagItem + "_" + nameItem, 0);
                
                isDirt = true;
            }
            isSelected = false;         
        }

        // An item is locked only while it is unbought and below the required level, so an owned
        // item never shows as locked.
        if (!isBuy && Stats.level < level) {
            isLock = true;
        }
        else {
            isLock = false;
        }

		// The blocks below run in order and later ones overwrite earlier ones, so the look goes
		// selected, then locked, then owned, then for sale.
		if (isDirt) {

			if (!isBuy ) {
				buttonSPR.sprite = buySprite;

				descr.color = buyColor;
				locktable.SetActive (false);
				icon.SetActive (true);
                // Spaces in the pattern are literal and unused leading positions leave blank
                // space, hence the Trim; 1500 becomes "1 500".
                descr.text = coins.ToString("# ### ##0").Trim();
                button.SetActive (true);
            }

			if (isBuy ) {
				buttonSPR.sprite = selectSprite;

                descr.color = selectColor;
                locktable.SetActive (false);
				icon.SetActive (false);                
				descr.text = loc.get ("select");
				button.SetActive (true);
            }

            if (isLock)
            {
                buttonSPR.sprite = lockSprite;
                
                descr.color = lockColor;
                locktable.SetActive(true);
				icon.SetActive (false);
                locktext.text = "XP "+level;               
                button.SetActive(false);
            }


            if (isSelected )
            {
				buttonSPR.sprite = lockSprite;
                descr.color = lockColor;
				locktable.SetActive (false);
				icon.SetActive (false);
				descr.text = loc.get ("selected");
                if (isUpdate)
                {                    
                    descr.text = loc.get("upgrade");
                }
                button.SetActive(true);
            }
            isDirt = false;
        }

        // The counter starts at 0 and fires on reaching 4, then resets and is incremented to 1, so
        // the event comes on the fifth frame and every fourth frame after that.
        if (UpdateWheelCounter > 3) {
            OnUpdateWheel();
            UpdateWheelCounter = 0;
        }
        UpdateWheelCounter++;


    }
}
