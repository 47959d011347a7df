/*
 * Turns a drag that starts on this object's collider into a cue shot. While the press is held, the
 * downward pull distance sets the cue scale, the cursor position, the colour and the force. On
 * release the ball is kicked if the pull was far enough, then everything resets.
 */
using UnityEngine;

public class KickPanel : MonoBehaviour {
    public Bitok gBitok;
    public GameObject cue;
    public float maxForce;
    private bool isSelected;
    private float dist;
    private Vector3 mousePosition;
    private Vector3 mTouch;
    private float minVerticalLimit;
    private float maxVerticalLimit=5.27f;
    public float force;
    public float cueOffset;
    public GameObject cursor;
    public float maxLenght;
    public Gradient colors;
    SpriteRenderer spr;

    void Start()
    {
        cue.transform.localScale = new Vector3(0,1,1);
        cursor.transform.localPosition = new Vector3(maxLenght, 0, 0);
        spr = cue.GetComponent<SpriteRenderer>();
        spr.color = colors.Evaluate(0f);
    }

    void Update()
    {

        if (mt.IsMotion)
            return;

        mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);


        if (Players.CurrentPlayer != null)
        {
            // Heavier players hit harder: Mass 3 gives 1200 + 600 = 1800.
            maxForce = 1200 + Players.CurrentPlayer.Mass * 200;
        }
        else
        {
            maxForce=1200;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (isSelected == false)
            {
               RaycastHit2D hit=Physics2D.Raycast(mousePosition, Vector3.forward);
               if (hit.collider != null)
               {
                   if (hit.collider.gameObject == gameObject)
                   {
                       isSelected = true;
                       mTouch = mousePosition;
                   }
               }
            } 
        }

        if (isSelected)
        {           
            // The pull is measured downward from the touch point and clamped between
            // minVerticalLimit and 5.27, so dragging upward gives no force.
            float dist = mTouch.y - mousePosition.y;
            if (dist < minVerticalLimit)
            {
                dist = minVerticalLimit;
            }

            if (dist > maxVerticalLimit)
            {
                dist = maxVerticalLimit;
            }

            // Every value below is the pull fraction dist / maxVerticalLimit or its complement.
            // For example, dist 2.635 with maxForce 1800 gives fraction 0.5, force 900 and
            // cueOffset 0.5, with the cue at half scale and the cursor at half of maxLenght.
            float unpulled = 1f - dist / maxVerticalLimit;

            cue.transform.localScale = new Vector3(1f-unpulled, 1f, 1);

            force = dist * maxForce / maxVerticalLimit;

            cueOffset = force / maxForce;

            gBitok.setCueOffset(cueOffset);

            cursor.transform.localPosition = new Vector3(unpulled*maxLenght, 0, 0);

            spr.color = colors.Evaluate(1f - unpulled); 


        }

        if (Input.GetMouseButtonUp(0))
        {
            if (isSelected)
            {
                // A pull of 5 percent of the range or less, about 0.26 units, releases without a
                // shot.
                if (cueOffset > 0.05f)
                {
                    gBitok.Kick(force);
                }
                cue.transform.localScale = new Vector3(0, 1, 1);
                cursor.transform.localPosition = new Vector3(maxLenght, 0, 0);


                cueOffset = 0f;
                force = 0f;

                gBitok.setCueOffset(cueOffset);
                spr.color = colors.Evaluate(0f); 
            }
            // Selection is cleared on any release, even one that began off the panel.
            isSelected = false;
        }

    }
}
