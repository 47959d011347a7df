using UnityEngine;

/// <summary>
/// One chat line: wraps its text, measures its height as width, and loads the sender's photo.
/// </summary>
public class chatMessage : MonoBehaviour {

	public TextMesh userName;
	public TextMesh message;
	public TextMesh time;
	public SpriteRenderer userIco;

	public TextMesh level;
	public TextMesh likes;
	public float lineWidth;
	public GameObject split;
	public float width;
	public string login;
	public Color32 meColor;

	public SpriteRenderer flag;

	public int wrapInt = 50;
	public float NormalWidth = 1f;

	// Use this for initialization
	void Start () {

		// A width of zero means CalcWidth has not run yet.
		if (width == 0f) {
			CalcWidth ();
		}

	}

	public void CalcWidth () {
		message.text = wrap (message.text, wrapInt);
		// Height is lines × lineWidth plus NormalWidth, e.g. 3 lines × 0.3 + 1 = 1.9. The
		// separator is placed before NormalWidth is added.
		width = (message.text.Split ('\n').Length * lineWidth);
		split.transform.localPosition = new Vector3 (split.transform.localPosition.x, -width - 0.1f);
		width += NormalWidth;
		// Rich-text tags are added after measuring so they do not change the wrap; every mention
		// of the local player's name is coloured blue.
		message.text = message.text.Replace(Players.Player1.Name, "<color=blue>" + Players.Player1.Name + "</color>");

		if (login == Players.Player1.Login) {
			userName.color = meColor;
		}
	}

	public void LoadPhoto () {
		// Removing before adding prevents a double subscription when this is called again.
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
		PhotoCache.OnLoadPhoto += OnLoadSprite;
		PhotoCache.GetPhoto (login);
	}

	private void OnLoadSprite (PhotoCache.Photo photoUser) {
	// The event fires for every photo, so only a matching login is used, and the handler
	// unsubscribes after its photo arrives.
	if (photoUser.login == login) {
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
		if (photoUser.photo != null) {
		userIco.sprite = photoUser.photo;
		}
		}
	}

	void OnDestroy () {
		PhotoCache.OnLoadPhoto -= OnLoadSprite;
	}

	public string wrap (string text, int len) {

		string lines = string.Empty;

		// A literal backslash-n sequence in the text also counts as a line break.
		text = text.Replace("\\n", "\n").Trim(); // Trim to remove any extra linebreaks 

		// Split the text into an array of lines or paragraphs 

		string[] paragraphs = text.Split('\n'); 

		// loop through the paragraphs and word wrap each one 

		foreach (string paragraph in paragraphs) { // split the paragraph into an words 

			string[] words = paragraph.Split (' '); // Loop through each word and count the # of characters that they span. When 
													// you reach the max length, insert a linebreak
			int curlen = 0;

			foreach(string word in words)
			{
				if (word.Length <= len) {
					curlen += word.Length;
					// curlen counts characters plus one for each space; a word that would go past
					// len starts a new line.
					if (curlen > len) 
					{

						lines += "\n" + word + " ";  // If we've reached the max length, insert a linebreak.
						curlen = word.Length + 1;

					} else { 
						lines += word + " ";
						curlen ++;
					}
				} else {
					// word longer than len
					for (int i=0;i<word.Length;i++) {
						if (curlen > len) 
						{
							lines += "\n" + word [i].ToString ();  // If we've reached the max length, insert a linebreak.
							curlen = 1;
						} else {
							lines += word [i].ToString ();
						}
						curlen++;
					}
				}
			} 

			lines += "\n"; // Finally, add a newline to space out the paragraphs.

		} // trim and output the word wrapped text

		return lines.Trim(); 
	}

	// Update is called once per frame
	void Update () {
	}
}
