/*
 * Lets the player spend one hint to show the extended guide. A press works only when hints remain
 * and none is active. Update shows the button only while the kick panel is up and refreshes the
 * count label when Stats.Hint changes.
 */
using UnityEngine;

public class HintBtn : MonoBehaviour {

    public GameObject content;
    public Bitok bitok;
    public Button btn;
    public TextMesh count;
    public Guideline guid;

	// Use this for initialization
    int oldCount = -1;
	void Start () 
    {
        count.text = Stats.Hint.ToString("# ### ##0").Trim();
        btn.OnPushButton += OnEnableHint;

	
	}

    private void OnEnableHint(Button btn)
    {
        if (Stats.Hint > 0 && !bitok.isHint)
        {
            bitok.isHint = true;
            guid.Show();
            Stats.Hint--;
        }
    }

	// Update is called once per frame
	void Update () 
    {
        content.SetActive(Main.IsKickPanelShow());

        if (Stats.Hint != oldCount)
        {
            oldCount = Stats.Hint;
            count.text = Stats.Hint.ToString("# ### ##0").Trim();
        }
	}
}
