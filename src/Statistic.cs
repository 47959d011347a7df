/*
 * Fills a statistics screen from Stats and Ligas at Start: counters, a win rate, a league badge
 * and the LigaBar level. OnChangeName reads the input field through GetInputName and, when the
 * result is non-empty and differs from Player1's name, applies it to Player1 and the name label
 * and passes it to Fox.ChangeName.
 */
using UnityEngine;
using UnityEngine.UI;

public class Statistic : MonoBehaviour {
    public TextMesh NameText;
    public InputField InputName;

    public TextMesh levelText;
    public TextMesh gamesText;
    public TextMesh winsText;
    public TextMesh winLoseText;
    public TextMesh ballsText;
    public TextMesh seriesText;

    public TextMesh win1text;
    public TextMesh win2text;
    public TextMesh win3text;
    public TextMesh winToptext;

    //image ligi


    public LigaBar ligabar;

    public SpriteRenderer ligaSPR;
    public Sprite ligaL3;
    public Sprite ligaL2;
    public Sprite ligaL1;

    public Sprite ligaG1;
    public Sprite ligaG2;
    public Sprite ligaG3;

    void Start () {
		InputName.text =  Players.Player1.Name;
        levelText.text = Stats.level.ToString();
        gamesText.text = Stats.countGames.ToString();
        winsText.text = Stats.countWins.ToString();
        ballsText.text = Stats.countBalls.ToString();
        seriesText.text = Stats.countSeries.ToString();
        winLoseText.text = "0 %";
        // Integer division truncates: 7 wins in 9 games gives 700 / 9 = 77, shown as "77 %".
        if (Stats.countGames > 0 && Stats.countWins > 0)
            winLoseText.text = ((Stats.countWins * 100) / Stats.countGames).ToString() + " %";

        win1text.text = Stats.countWin1.ToString();
        win2text.text = Stats.countWin2.ToString();
        win3text.text = Stats.countWin3.ToString();
        winToptext.text = Stats.countWinTop.ToString();


        // Negative leagues -3 to -1 take the L badges and bar level numLiga + 4, so -3 gives level
        // 1; other values take a G badge chosen by nextLigaNum and bar level numLiga + 3, which
        // SetLiga clamps into its range.
        if (Ligas.numLiga < 0)
        {

            if (Ligas.numLiga == -3)
                ligaSPR.sprite = ligaL3;
            if (Ligas.numLiga == -2)
                ligaSPR.sprite = ligaL2;
            if (Ligas.numLiga == -1)
                ligaSPR.sprite = ligaL1;

            ligabar.SetLiga(Ligas.numLiga + 4);

        }
        else
        {
            if (Ligas.nextLigaNum == 1)
                ligaSPR.sprite = ligaG1;
            if (Ligas.nextLigaNum == 2)
                ligaSPR.sprite = ligaG2;
            if (Ligas.nextLigaNum == 3)
                ligaSPR.sprite = ligaG3;


            // E.g. numLiga 0 gives bar level 3.
            ligabar.SetLiga(Ligas.numLiga + 3);
            print(Ligas.nextLigaNum + 3);
        }
    }

	public void OnChangeName(){
		// Each GetInputName call recomputes from the same field text, so the calls agree.
		if (GetInputName() != string.Empty && GetInputName() != Players.Player1.Name) {
			Players.Player1.Name = GetInputName ();
			NameText.text = Players.Player1.Name;
			Fox.ChangeName (GetInputName ());
		} 
	}

	/// <summary>
	/// Trim runs before the removals, so " Bob ." yields "Bob " with a trailing space; letters,
	/// digits and unlisted characters pass through.
	/// </summary>
	string GetInputName(){
		string name = InputName.text;
		name = name.Trim ();
		name = name.Replace ("\n", string.Empty);
		name = name.Replace (";", string.Empty);
		name = name.Replace (":", string.Empty);
		name = name.Replace ("\\", string.Empty);
		name = name.Replace ("/", string.Empty);
		name = name.Replace ("|", string.Empty);
		name = name.Replace ("*", string.Empty);
		name = name.Replace ("-", string.Empty);
		name = name.Replace ("+", string.Empty);
		name = name.Replace ("(", string.Empty);
		name = name.Replace (")", string.Empty);
		name = name.Replace ("=", string.Empty);
		name = name.Replace ("@", string.Empty);
		name = name.Replace ("!", string.Empty);
		name = name.Replace ("$", string.Empty);
		name = name.Replace ("%", string.Empty);
		name = name.Replace ("^", string.Empty);
		name = name.Replace ("&", string.Empty);
		name = name.Replace ("*", string.Empty);
		name = name.Replace (".", string.Empty);
		name = name.Replace (",", string.Empty);
		name = name.Replace ("'", string.Empty);
		name = name.Replace ("\"", string.Empty);
		name = name.Replace ("~", string.Empty);

		return name;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
