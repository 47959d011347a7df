/*
 * Mirrors the player's coin, gem and hint totals from Stats into three text labels, rewriting a
 * label only when its value differs from the one cached in the shared static fields.
 */
using UnityEngine;

public class InAppPanel : MonoBehaviour {

	public static int coins;
	public static int gems;
	public static int hint;

	public TextMesh coins_t;
	public TextMesh crystals_t;
	public TextMesh hints_t;

	// Use this for initialization
	void Start () {
		coins = Stats.Coins;
		gems = Stats.Gems;

		// The spaces in the pattern group digits in threes, e.g. 1234567 shows as "1 234 567", and
		// Trim drops any spaces left at the edges for smaller values.
		coins_t.text = Stats.Coins.ToString ("# ### ##0").Trim ();
		crystals_t.text = Stats.Gems.ToString ("# ### ##0").Trim ();
		hints_t.text = Stats.Hint.ToString ("# ### ##0").Trim ();
	}
	
	// Update is called once per frame
	void Update () {

		// hint is not seeded in Start, so the first frame can rewrite the hints label with the
		// value it already shows.
		if (hint != Stats.Hint) {
			hint = Stats.Hint;
			hints_t.text = Stats.Hint.ToString ("# ### ##0").Trim ();
		}

		if (coins != Stats.Coins) {
			coins = Stats.Coins;
			coins_t.text = Stats.Coins.ToString ("# ### ##0").Trim ();
		}
		if (gems != Stats.Gems) {
			gems = Stats.Gems;
			crystals_t.text = Stats.Gems.ToString ("# ### ##0").Trim();
		}
	}
}
