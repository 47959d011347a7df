/*
 * Draws one calendar day either in a small "min" form at 0.7 scale, with its numbers greyed out
 * when the day comes before cday, or in a full-size "max" form with normal number colours.
 */
using UnityEngine;

public class dayCalendar : MonoBehaviour {

    public GameObject min,max;
    public TextMesh num1, num2;
    public Color32 minColor, maxColor, lostDay, normalDay;

    void Start () {

    }

    public void SetMin(int day, int cday)
    {
        min.SetActive(true);
        max.SetActive(false);
        num1.text = day.ToString();
        num2.text = day.ToString();
        GetComponent<SpriteRenderer>().color = minColor;
        transform.localScale = new Vector2(0.7f, 0.7f);
        // For a day that is not before cday, the number colours are left as they were.
        if (day < cday)
        {
            num1.color = lostDay;
            num2.color = lostDay;
        }
    }

    public void SetMax(int day)
    {
        min.SetActive(false);
        max.SetActive(true);
        num1.text = day.ToString();
        num2.text = day.ToString();
        GetComponent<SpriteRenderer>().color = maxColor;
        transform.localScale = new Vector2(1, 1);
        num1.color = normalDay;
        num2.color = normalDay;
    }

    void Update () {
	
	}
}
