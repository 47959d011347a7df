/*
 * Draws the aiming guide for bitok: a line from bitok to the contact point, a ghost circle where
 * bitok would touch, and deflection lines after impact. GetDirect circle-casts along the aim to
 * find the first board or ball hit, and Turn lays out the lines for that hit. When a hint is
 * active and hintLine is set, Turn casts again from the ghost circle and passes the result to
 * hintLine, which draws the next segment the same way.
 */
using UnityEngine;

public class Guideline : MonoBehaviour {

    public LineRenderer Line;
    public LineRenderer LineA;
    public LineRenderer LineB;
    public GameObject Circle;
    public Bitok bitok;
    public bool IsVisible;
    public SpriteRenderer circleSPR;
    public Sprite normalSprite;
    public Sprite errorSprite;

    public Color32 normalLineColor;
    public Color32 errorLineColor;

    public Guideline hintLine;

    public void Show()
    {
        IsVisible = true;
        Line.enabled = true;

        Circle.SetActive(true);

        LineA.enabled = true;
        LineB.enabled = true;
        
        // Show cascades to hintLine only while bitok.isHint is set, whereas Hide always cascades.
        if (bitok.isHint && hintLine != null)
          hintLine.Show();
    }

    public void Hide()
    {
        IsVisible = false;
        Line.enabled = false;

        Circle.SetActive(false);
        LineA.enabled = false;
        LineB.enabled = false;
        // Hiding ends any active hint, so a spent hint lasts only until the guide is next hidden.
        bitok.isHint = false;

        if (hintLine != null)
            hintLine.Hide();
    }
        
    public RaycastHit2D GetDirect(Vector3 pos, Vector3 direct, float radius)
    {
        RaycastHit2D hit = new RaycastHit2D();

        // Starts the cast a tenth of radius ahead along direct and sweeps a circle of
        // bitok.radius.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(pos + new Vector3((direct.normalized * radius/10).x, (direct.normalized * radius/10).y), bitok.radius, direct);

        // Returns the first hit tagged board or ball. If no hit has either tag, the last hit is
        // kept; with no hits at all, the default RaycastHit2D has no collider.
        if (hits.Length > 0)
        {
            hit = hits[0];
            for (int i = 0; i < hits.Length; i++)
            {
                hit = hits[i];
                if (hit.collider.tag == "board" || hit.collider.tag == "ball")
                {
                    break;
                }
            }
        }

        return hit;
    }


    /// <summary>
    /// length from 0 to 10 scales deflection lines as a fraction of 10 units, e.g. 5 draws half.
    /// </summary>
    public void Turn(Transform transformTurn, RaycastHit2D hit, float length = 1.0f)
    {

        Transform a = transformTurn;
        float radius = bitok.radius;

        Vector2 v = bitok.direct;
        Vector3 h = new Vector3(hit.point.x, hit.point.y, -0.1f);
        Vector3 normal = new Vector3(hit.normal.x, hit.normal.y, -1);
        Vector3 aPos = new Vector3(a.position.x, a.position.y, -0.1f);

        float angle = mt.Angle2(Vector3.zero, normal) ;

        // Converts the angle into an offset of one radius; subtracting it from the contact point
        // gives the ghost circle position and the end of Line.
        float positionX = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;
        float positionY = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;

        Vector3 hmr = new Vector3(positionX, positionY);

        Line.SetPosition(0, aPos);
        Line.SetPosition(1, h - hmr);

        
        Circle.transform.position = h - hmr;

        if (hit.collider.tag == "board")
        {
            Vector2 normal2D = hit.normal;
            Vector3 shortpoint = new Vector3(h.x, h.y, -1) - hmr;
            LineA.SetPosition(0, shortpoint);
            Vector3 perpendicularLine = new Vector3(-normal2D.y, normal2D.x).normalized;
            // Reflecting the vector from h back toward transformTurn across the wall tangent flips
            // its along-wall part and keeps its away-from-wall part, which gives the bounce
            // direction.
            Vector3 endPointlLine = Vector3.Reflect(a.position - h, perpendicularLine).normalized;
            Vector3 nextPointLine = new Vector3(endPointlLine.x, endPointlLine.y, -1) * 10 + h;
            // The Lerp factor 1-((10-length)/10) equals length/10, so the default length of 1
            // draws one tenth of the 10-unit line.
            nextPointLine = Vector3.Lerp(shortpoint, nextPointLine, (1-((10-length)/10)));
            LineA.SetPosition(1, nextPointLine);
            LineB.enabled = false;
            Color32 color = new Color32(255, 255, 255, 255);
            Color32 colorLine = normalLineColor;
            // Uses full opacity while the kick panel is shown and alpha 100 otherwise; the ball
            // branch repeats the same rule.
            if (Main.IsKickPanelShow())
            {
                color = OpacityColor(color, 255);
                colorLine = OpacityColor(normalLineColor, 255);
            }
            else
            {
                color = OpacityColor(color, 100);
                colorLine = OpacityColor(colorLine, 100);
            }
            circleSPR.color = color;
            Line.startColor = colorLine;
            Line.endColor = colorLine;
            LineA.startColor = colorLine;
            LineA.endColor = colorLine;
            circleSPR.sprite = normalSprite;
            // With a hint active, LineA is hidden and the recursion draws the bounce instead,
            // casting from the ghost circle along the 10-unit bounce direction.
            if (hintLine != null && bitok.isHint)
            {
                LineA.enabled = false;
                nextPointLine = new Vector3(endPointlLine.x, endPointlLine.y, -1) * 10 + h;
                RaycastHit2D hit2 = GetDirect(Circle.transform.position, nextPointLine - shortpoint, bitok.radius);
                hintLine.Turn(Circle.transform, hit2, length);
            }
        }


        if (hit.collider.tag == "ball")
        {
            LineB.enabled = true;
            Vector3 pathDestoA = new Vector3();
            Vector3 pathDestoB = new Vector3();
            
            Vector2 normal2D = hit.normal;


            Vector3 angleDir = (hit.transform.position - h).normalized;
            angleDir += hit.transform.position;


            Vector3 shortpoint = new Vector3(h.x, h.y, -1) - hmr;
            LineA.SetPosition(0, shortpoint);

            Vector3 perpendicularLine = Vector3.zero;
            // newPos points from the contact point to the struck ball's centre; LineB extends
            // along it.
            Vector3 newPos = (hit.transform.position - h).normalized;
            Vector3 endPos = new Vector3(newPos.y, -newPos.x);
            // The sign of mt.AngleSigned decides which perpendicular LineA takes; at exactly 0,
            // the perpendicular set just above stays.
            float _angle = mt.AngleSigned(v.normalized, (hit.transform.position - h).normalized, hit.normal);
            if (_angle > 0)
            {
                endPos = new Vector3(newPos.y, -newPos.x);
            }
            else if (_angle < 0)
            {
                endPos = new Vector3(-newPos.y, +newPos.x);
            }
            // Adding hit.transform.position and then subtracting (hit.transform.position - h)
            // leaves endPos*10 + h, so LineA runs 10 units from the contact point before the
            // radius offset and length scaling are applied.
            perpendicularLine = new Vector3(endPos.x, endPos.y).normalized * 10 + hit.transform.position - (hit.transform.position - h);
            perpendicularLine = new Vector3(perpendicularLine.x, perpendicularLine.y, -1) - hmr;
            perpendicularLine = Vector3.Lerp(shortpoint, perpendicularLine, (1-((10-length)/10)));
            LineA.SetPosition(1, perpendicularLine);
            pathDestoA = perpendicularLine;
         
            LineB.SetPosition(0, shortpoint);
            perpendicularLine = (hit.transform.position - h).normalized * 10 + hit.transform.position;
            perpendicularLine = new Vector3(perpendicularLine.x, perpendicularLine.y, -1);
            perpendicularLine = Vector3.Lerp(shortpoint, perpendicularLine, (1-((10-length)/10)));
            LineB.SetPosition(1, perpendicularLine);
            pathDestoB = perpendicularLine;
           
            var curBall = hit.collider.GetComponent<Ball>();

            // A legal target keeps both deflection lines in normal colours. Otherwise the ghost
            // circle shows errorSprite in the line colour and both deflection lines are hidden,
            // leaving only Line.
            if (curBall != null && Rules.instance.GetLegalBall(curBall))
            {
                Color32 color = new Color32(255, 255, 255, 255);
                Color32 colorLine = normalLineColor;
                if (Main.IsKickPanelShow())
                {
                    color = OpacityColor(color, 255);
                    colorLine = OpacityColor(normalLineColor, 255);
                }
                else
                {
                    color = OpacityColor(color, 100);
                    colorLine = OpacityColor(colorLine, 100);
                }
                circleSPR.sprite = normalSprite;
                circleSPR.color = color;
                Line.SetColors(colorLine, colorLine);
                LineA.SetColors(colorLine, colorLine);
                LineB.SetColors(colorLine, colorLine);
                LineA.enabled = true;
                LineB.enabled = true;
            }
            else
            {
                Color32 color = new Color32(255, 255, 255, 255);
                Color32 colorLine = normalLineColor;
                if (Main.IsKickPanelShow())
                {
                    color = OpacityColor(color, 255);
                    colorLine = OpacityColor(normalLineColor, 255);
                }
                else
                {
                    color = OpacityColor(color, 100);
                    colorLine = OpacityColor(colorLine, 100);
                }
                circleSPR.sprite = errorSprite;
                circleSPR.color = colorLine;
                LineA.enabled = false;
                LineB.enabled = false;
                Line.SetColors(colorLine, colorLine);
            }

            if (hintLine != null && bitok.isHint)
            {
                // perpendicularLine now holds the end of LineB, so the hint follows the struck
                // ball's path, with the cast starting four radii ahead of the ghost circle.
                RaycastHit2D hit2 = GetDirect(Circle.transform.position + (perpendicularLine - shortpoint).normalized * (bitok.radius*4), perpendicularLine - shortpoint, bitok.radius);
                hintLine.Turn(Circle.transform, hit2, length);
            }
        }

    }

    private Color32 OpacityColor(Color32 color, byte opacity)
    {
        return new Color32(color.r, color.g, color.b, opacity);
    }
}
