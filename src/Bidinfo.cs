using UnityEngine;

public class Bidinfo : MonoBehaviour {
    public GameObject content;
    public TextMesh bid;
    private int oldBid;

    // Update is called once per frame
    void Update() {
      
        // Only reformats the text when the session coins change.
        if (oldBid != session.coins)
        {
            oldBid = session.coins;
            bid.text = (oldBid.ToString("# ### ##0")) + "";
        }
        // A negative value hides the stake display entirely.
        if (oldBid < 0)
        {
          content.SetActive(false);
        }
        else
        {
            content.SetActive(true);
        }
		
	}
}
