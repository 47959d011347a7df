/*
 * Animates a TextMesh as a row of dots that grows by one dot each second and then starts again
 * from a single dot.
 */
using UnityEngine;

public class DOTS : MonoBehaviour {

    public int maxDots;
    TextMesh dots;
    int count;
    float time;
	// Use this for initialization
	void Start () {
        dots = GetComponent<TextMesh>();
        dots.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
        if (time < Time.time)
        {
            time = Time.time + 1;
            dots.text += ".";
            // With maxDots 3 the text cycles through one, two, three and four dots.
            if (count > maxDots)
            {
                dots.text = ".";
                count = 0;
            }
            count++;
        }
	}
}
