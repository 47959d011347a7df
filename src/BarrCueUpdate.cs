/*
 * Lays the els segments out in a row centred on this object and colours them to show the current,
 * next and maximum upgrade levels. Optional text labels can sit at both ends.
 */
using UnityEngine;

public class BarrCueUpdate : MonoBehaviour {

    public SpriteRenderer[] els;

    public Color32 normalColor;
    public Color32 currentColor;
    public Color32 nextColor;
    public Color32 maxColor;


    public float width;

    public TextMesh minValueText;
    public TextMesh maxValueText;

    public bool isNotFormatText;
    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < els.Length; i++)
        {
            // Slot i sits at i*width minus half the row length, so 5 els with width 1 land at -2,
            // -1, 0, 1 and 2.
            els[i].transform.localPosition = new Vector3((i * width) - ((els.Length-1) * width / 2f), 0);
        }

        if (!isNotFormatText)
        {
            if (minValueText != null)
            {
                // The labels take the slot just past each end, -3 and 3 in that example.
                minValueText.transform.localPosition = new Vector3((-1 * width) - ((els.Length - 1) * width / 2f), 0);
            }
            if (maxValueText != null)
            {
                maxValueText.transform.localPosition = new Vector3((els.Length * width) - ((els.Length - 1) * width / 2f), 0);
            }
        }
        else
        {
            maxValueText.gameObject.SetActive(false);
        }
	}
	
	public void Set(int current, int next, int max)
    {
        // Later rules overwrite earlier ones, so current beats next and next beats max. For
        // example, current 2, next 3 and max 5 over 6 els gives two current, one next, two max and
        // one normal segment; next shows only when next <= max.
        for (int i = 0; i < els.Length; i++)
        {
            els[i].color = normalColor;

            if (i < max) els[i].color = maxColor;

            if (i < next && next <= max) els[i].color = nextColor;
            
            if (i < current) els[i].color = currentColor;
        }
    }

    public void Set(int current, int next, int max, int minValue, int maxValue)
    {
        for (int i = 0; i < els.Length; i++)
        {
            els[i].color = normalColor;

            if (i < max) els[i].color = maxColor;

            if (i < next && next <= max) els[i].color = nextColor;

            if (i < current) els[i].color = currentColor;
        }

        // minValueText shows the current level, and maxValueText shows the maxValue argument.
        if (minValueText != null) minValueText.text = current.ToString();
        if (maxValueText != null) maxValueText.text = maxValue.ToString();

    }

    public void Set2(int current, int next, int max, int maxValue)
    {
        for (int i = 0; i < els.Length; i++)
        {
            els[i].color = normalColor;

            if (i < max) els[i].color = maxColor;

            if (i < next && next <= max) els[i].color = nextColor;

            if (i < current) els[i].color = currentColor;
        }

        // Only minValueText is written, as current/maxValue, for example 2/5.
        if (minValueText != null) minValueText.text = current + "/" + maxValue;

    }
}
