/*
 * At scene start, gives both players the default cue "001" and Player 1 a time of 10, then
 * switches Player 1 to the cue saved in Prefs along with its accuracy, mass and time stats.
 * Accuracy later widens the guideline in Bitok, and SetCueSprite loads the cue image by the
 * player's cue number.
 */
using UnityEngine;

public class CueManager : MonoBehaviour {
    public static CueManager Instance;

    public SpriteRenderer cue;
    public SpriteRenderer cue_kick;
    public Sprite cue1, cue2;

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        // These defaults hold when no cue was selected; Player 2 always keeps "001".
        Players.Player1.NumCue = "001";
        Players.Player2.NumCue = "001";
        Players.Player1.SetNewTime(10);
        if (Prefs.GetString("selectcard_Cue") != string.Empty)
        {
            Players.Player1.NumCue = Prefs.GetString("selectcard_Cue");


            // Stat keys join "Cue_", the cue number and the stat name, such as "Cue_001accuracy".
            int accuracy = Prefs.GetInt("Cue_" + Players.Player1.NumCue + "accuracy");
            int mass = Prefs.GetInt("Cue_" + Players.Player1.NumCue + "mass");
            int time = Prefs.GetInt("Cue_" + Players.Player1.NumCue + "time");
            // Each time point adds 2 to a base of 20: a time stat of 3 gives 26.
            Players.Player1.SetNewTime(20 + time*2);
            Players.Player1.Accuracy = accuracy;
            Players.Player1.Mass = mass;
        }
        SetCueSprite(Players.Player1);
    }
    public void SetCueSprite(Player player)
    {
        // Only the aiming cue's sprite is set; cue_kick is left as it is.
        cue.sprite = Resources.Load<Sprite>("CuesSprites/" + player.NumCue);
    }
}
