/*
 * Drives the end-of-match panel. SetWin or SetLose fills the coin and chip labels, moves the
 * result marker onto a player photo, reports chips to the league and plays coin particles after a
 * delay. Start snapshots the player's experience and level. Show opens the panel and measures the
 * experience gained since that snapshot. While isExpAnim is set, Update counts that gain into the
 * bar one point per frame and rolls over into new levels.
 */
using UnityEngine;

public class EndLevel : MonoBehaviour {
    public static EndLevel instance;
    public GameObject winObj;
    public SpriteRenderer playerPhoto1;
    public SpriteRenderer playerPhoto2;
    public GameObject contetnt;
    public TextMesh coins;
    public TextMesh chips;
    public GameObject particleCoins;
    public GameObject winText1;
    public GameObject winText2;
    //REVANSH
    public bool hitRevanch = false;

    public TextMesh curLevelText;
    public TextMesh nextLevelText;

    public Transform oldExpBar;
    public Transform newExpBar;

    public TextMesh addExpText;

    public bool isExpAnim = false;
    public int oldLevel = 0;
    public int newLevel = 0;
    public bool isLevelUP = false;

    public int currentLevel = 0;
    public float currentExp = 0;
    public float currentExpToTotal = 0;

    public int currentOldExp = 0;
    public int addedExp = 0;

    public int totalExpFromEndLevel = 0;
    public int currentExpFromEndLevel = 0;
    public int levelExpExpFromEndLevel = 0;
    public int nextExpFromEndLevel = 0;


    public void Show()
    {
        contetnt.SetActive(true);
        SetConfig();
        winObj.SetActive(false);
        hitRevanch = false;
        ManagerGameTabs.Instance.Show(contetnt);
        
        print("Show EndLevel");

        // Both bars start at the snapshot fraction, so 40 of 100 gives a 0.4 scale; only the new
        // bar grows during the animation.
        float value = (float)currentExpFromEndLevel / nextExpFromEndLevel;
        oldExpBar.localScale = new Vector2(value, 1f);
        newExpBar.localScale = new Vector2(value, 1f);

        currentExp = currentExpFromEndLevel;
        currentLevel = levelExpExpFromEndLevel;
        curLevelText.text = currentLevel.ToString();
        nextLevelText.text = (currentLevel + 1).ToString();

        currentOldExp = (int)currentExp;

        // Gain since Start: for example, a total of 1250 now minus 1200 at the snapshot shows +50.
        addedExp = Stats.totalExp - totalExpFromEndLevel;
        addExpText.text = "+" + addedExp;
    }

    public void Hide()
    {
        contetnt.SetActive(false);
        print("Hide EndLevel");
    }

    public void SetWin()
    {
		coins.text = "0";
		chips.text = "0";

		if (session.coins > 0) {
        	coins.text = string.Empty + session.coins;
		}
		if (session.chips > 0) {
	     	chips.text = string.Empty + session.chips;
		}
		if (session.chips == 0) {
			chips.text = string.Empty + session.coins;
		}

        winObj.SetActive(true);
		winObj.transform.position = playerPhoto1.transform.position;
		winText1.SetActive (true);
		winText2.SetActive(false);

		// Only a win credits session coins to Stats; both outcomes report chips to the league,
		// each with its own win flag.
		Ligas.Instance.AddScore (session.chips, true);
		Stats.Coins += session.coins;

        particleCoins.transform.rotation = Quaternion.Euler(0f, -90f, 90f);
        // The particles appear 2 seconds later, and EnabParticle hides them again 4 seconds after
        // that.
        Invoke("EnabParticle", 2f);
    }

    public void SetLose(bool exit = false)
    {
		coins.text = "0";
		chips.text = "0";

		if (session.coins > 0) {
        	coins.text = string.Empty + session.coins;
		}
		if (session.chips > 0) {
	     	chips.text = string.Empty + session.chips;
		}
		if (session.chips == 0) {
			chips.text = string.Empty + session.coins;
		}

		winObj.SetActive(true);
		winText1.SetActive (false);
		winText2.SetActive(true);
		winObj.transform.position = playerPhoto2.transform.position;

        // The 180-degree turn around x flips the emitter relative to its orientation on a win.
        particleCoins.transform.rotation = Quaternion.Euler(180f, -90f, 90f);

		// When exit is true the league report is skipped, so leaving a match records no league
		// score here.
		if (!exit) {
			Ligas.Instance.AddScore (session.chips, false);
		}
        Invoke("EnabParticle", 2f);
    }

    private void EnabParticle()
    {
        particleCoins.SetActive(true);
        Invoke("DisabParticle", 4f);
    }

    private void DisabParticle()
    {
        particleCoins.SetActive(false);
    }

    public void SetConfig()
    {
		if (Players.Player1.Photo != null) {
			playerPhoto1.sprite = Players.Player1.Photo;
		}
		if (Players.Player2.Photo != null) {
			playerPhoto2.sprite = Players.Player2.Photo;
		}
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Show compares later totals against this snapshot, so experience awarded before Start
        // runs does not count as gained.
        totalExpFromEndLevel = Stats.totalExp;
        currentExpFromEndLevel = Stats.GetCurrentExpFromExp(Stats.totalExp);
        levelExpExpFromEndLevel = Stats.level;
        nextExpFromEndLevel = Stats.GetLevelExpFromTotalExp(Stats.totalExp);
    }

    // Update is called once per frame
    void Update()
    {
        if (isExpAnim)
        {
            // The level-up check comes before the increment. At 100 of 100 the surplus carries
            // over, the next threshold is computed from the snapshot total plus the experience
            // animated so far, and the old bar empties.
            if ((int)currentExp >= nextExpFromEndLevel)
            {
                int next = Stats.GetLevelExpFromTotalExp(totalExpFromEndLevel + (int)currentExpToTotal);
                currentExpToTotal = 0;
                currentExp = (int)currentExp - nextExpFromEndLevel;
                currentOldExp = 0;

                nextExpFromEndLevel = next;
                
                currentLevel++;
                curLevelText.text = currentLevel.ToString();
                nextLevelText.text = (currentLevel + 1).ToString();
                
                oldExpBar.localScale = new Vector2(0, 1f);

                print("Бонус за уровень");
            }

            // Each frame adds one point until addedExp is spent, and addedExp drops by exactly one
            // each time. For example, 90 of 100 with +15 reaches 100 after 10 frames, rolls over
            // on the next frame, and ends at 5 of the next level.
            if (addedExp > 0)
            {
                currentExp++;
                currentExpToTotal++;

                if (currentOldExp != (int)currentExp)
                {
                    addedExp -= (int)currentExp - currentOldExp;
                    currentOldExp = (int)currentExp;
                }
            }

            float value = currentExp / nextExpFromEndLevel;
            newExpBar.localScale = new Vector2(value, 1f);
        }
    }
}
