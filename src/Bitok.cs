/*
 * Controls the cue ball. Each frame Update decides whether aiming is allowed, turns pointer taps
 * and drags into an aim angle, smooths that angle over recent samples, places the cue behind the
 * ball and periodically casts along the aim to update the guideline. When the ball-in-hand rule is
 * active, the player can drag the ball to a free spot inside set bounds. ToBoard instead drops the
 * ball at a random free spot. Kick applies the strike force, clears hand placement, sends the
 * strike to the network for Player 1 and plays a sound chosen by the force.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bitok : MonoBehaviour {
    private Rigidbody2D rig;

    public GameObject cue;
    public float cueOffset;
    /// <summary>
    /// The guideline cast runs once every maxCounterFromGuidLines + 1 selected frames: with 1,
    /// every second frame.
    /// </summary>
    public int maxCounterFromGuidLines=1;

    public Vector2 direct;
    private Vector3 ballPosition;
    public float radius;

    private float angle;
    private float angleInMemory;
    private Vector3 oldMP;
    private bool isSelected;
    private float tapTime;
    private bool isTapInBoard;
    private float addCueOffset;
    public Guideline GuideLine;

    public List<Ball> CollisionsList;

    /// <summary>
    /// Each bounds pair is tested with A as the left and top edge and B as the right and bottom
    /// edge: x must lie between A.x and B.x, y between B.y and A.y.
    /// </summary>
    public Vector2 boardA;
    public Vector2 boardB;
    public Vector2 boardHandA;
    public Vector2 boardHandB;
    public Vector2 homeA;
    public Vector2 homeB;

    public GameObject hand;

    public bool inHand;

    CircleCollider2D circleCollider2D;
    int counterFromGuidLines;
    public GameObject handCircle;
    public TextMesh debugInfo;

    float newAngleCue;
    float oldAngleCue;
    /// <summary>
    /// Recent aim angles, up to 10, used to steady the cue while the pointer jitters.
    /// </summary>
    List<float> angleCue;
    public bool isHint =false;

	// Use this for initialization
	void Start () {
        rig = GetComponent<Rigidbody2D>();
        direct = new Vector2();
        // Starting aim angle in degrees, also used as the cue sprite's z rotation.
        angle = 270;
        direct=mt.Angle2Vector(angle+180, 0);
        CollisionsList = new List<Ball>();
        circleCollider2D = GetComponent<CircleCollider2D>();
        angleCue = new List<float>();
	}
    
	// Update is called once per frame
	void Update () {

        // Aiming is off while mt.IsMotion is set or the ball is being carried by hand; the
        // guideline and cue are hidden.
        if (mt.IsMotion||inHand==true)
        {
            GuideLine.Hide();
            isSelected = false;
            cue.SetActive(false);
        }
        else if(mt.IsKicked==false)
        {
            // When it is not this player's move, the cue is shown but isSelected stays false, so
            // no input is read.
            if (Main.IsTrueMove() == true)
            {
                if (isSelected == false)
                {
                    isSelected = true;
                    GuideLine.Show();
                    cue.SetActive(true);
                }
            }
            else
            {
                cue.SetActive(true);
            }
        }
        else
        {
            GuideLine.Hide();
            isSelected = false;
        }


        if (isSelected)
        {
            Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Only a press inside the table bounds arms tap-and-drag aiming.
            if (mp.x > boardA.x && mp.x < boardB.x && mp.y > boardB.y && mp.y < boardA.y)
            {
                if (Input.GetMouseButtonDown(0) == true)
                {
                    isTapInBoard = true;
                    debugInfo.text = "Нажали в пределах стола";
                }
            }
            // Aim input is read only while Main.IsKickPanelShow() and mt.GetActiveLayer(0) both
            // hold.
            if (isTapInBoard && Main.IsKickPanelShow() && mt.GetActiveLayer(0))
            {
                //проверяем попадение в стол
                if (Input.GetMouseButtonUp(0) == true)
                {
                    // A release within 0.2 s of the press counts as a single tap, so the aim snaps
                    // straight at the tapped point.
                    if (Time.time < tapTime)
                    {
                        direct = (mp - transform.position);
                        angle = mt.Angle2(Vector2.zero, direct.normalized) + 90;
                        debugInfo.text = "Одиночное нажатие";
                        angleCue.Clear();
                    }


                    isTapInBoard = false;
                }
                if (Input.GetMouseButtonDown(0) == true)
                {
                    // A press records the tap deadline and the pointer's current angle around the
                    // ball, which later drag frames are measured from.
                    tapTime = Time.time + 0.2f;
                    angleInMemory = mt.Angle2(transform.position, mp);
                    angle = mt.Angle2(Vector2.zero, direct.normalized) + 90;
                    oldAngleCue = angle;
                    debugInfo.text = "Сохранение позиции";
                    direct = (mp - transform.position);
                    angleCue.Clear();
                    angleCue.Add(angle);
                }
                if (Input.GetMouseButton(0) == true)
                {
                    // Dragging turns the aim by the change in the pointer's angle around the ball,
                    // not to the pointer itself: if mt.Angle2 gives 40 one frame and 45 the next,
                    // curAngle is -5 and angle rises by 5.
                    float curAngle = angleInMemory - mt.Angle2(transform.position, mp);
                    angleInMemory = mt.Angle2(transform.position, mp);
                    angle -= curAngle;
                    debugInfo.text = "Долго нажатие";
                    direct = (mp - transform.position);

                    newAngleCue += (mt.Angle2(Vector2.zero, direct.normalized) +90 - oldAngleCue);
                    oldAngleCue = newAngleCue;
                    angleCue.Add(angle);
                    // Once more than 10 samples pile up, the list restarts, so smoothing only
                    // looks at a short recent window.
                    if(angleCue.Count>10)
                        angleCue.Clear();
                }
         
            }
            // If every sample lies within 3 degrees of the first, the aim becomes their mean:
            // samples 100, 101 and 102 give 101. A single sample off by more than 3 leaves the
            // angle as it is.
            if (angleCue.Count > 0)
            {
                float firstAngle = angleCue[0];
                float meanAngle = 0;
                bool isBad = false;
                foreach (float item in angleCue)
                {
                    meanAngle += item;
                    if (Mathf.Abs(firstAngle - item) > 3)
                    {
                 
                        isBad = true;
                        break;
                    }
                }
                meanAngle = meanAngle/angleCue.Count;
                if (isBad == false)
                {
                    angle = meanAngle;
                }

            }

            // The direction is rebuilt from the final angle every frame, so taps, drags and
            // smoothing all feed through angle.
            direct = mt.Angle2Vector(angle + 90);
            oldMP = mp;

            cue.transform.rotation = Quaternion.Euler(0, 0, angle);
            Vector2 vectorForCue = mt.Angle2Vector(angle - 90);
            Vector3 OffsetToCurve = new Vector3(vectorForCue.x, vectorForCue.y) * (cueOffset + addCueOffset);
            // The cue sits at z = -1, offset from the ball by the angle - 90 vector scaled by
            // cueOffset plus the extra offset from setCueOffset.
            cue.transform.position = new Vector3(transform.position.x, transform.position.y, -1) + OffsetToCurve;
        }
        if (isSelected)
        {
            // Counts selected frames to throttle the guideline cast.
            counterFromGuidLines++;

            if (counterFromGuidLines > maxCounterFromGuidLines)
            {
                // The circle cast starts a tenth of a radius ahead of the ball along the aim and
                // sweeps a circle of the ball's radius.
                RaycastHit2D[] hit = Physics2D.CircleCastAll(transform.position + new Vector3((direct.normalized * radius / 10).x, (direct.normalized * radius / 10).y), radius, direct);
                if (hit.Length > 0)
                {

                    RaycastHit2D objectBall = hit[0];
                   
                    // Takes the first hit tagged "board" or "ball"; if none has either tag, the
                    // loop ends on the last hit.
                    for (int i = 0; i < hit.Length; i++)
                    {
                        objectBall = hit[i];
                        if (hit[i].collider.tag == "board" || hit[i].collider.tag == "ball")
                            break;
                    }

                    // The last argument grows with the current player's Accuracy: 0.1 + 0.3 per
                    // point, so 0.7 at accuracy 2.
                    GuideLine.Turn(gameObject.transform, objectBall,0.1f+(Players.CurrentPlayer.Accuracy*0.3f));

                }
                counterFromGuidLines = 0;
            }
        }
        //если включена настройка рука
        //двигать биток только в пределах стола до опр. момента. Проверить на наличие объектов в полигоне удара
        if (Rules.instance.isHandBall &&Main.IsKickPanelShow() && mt.GetActiveLayer(0))
        {
          
            // The hand appears at the ball's position, semi-transparent (alpha 150) until picked
            // up.
            if (!hand.activeSelf)
            {
                hand.transform.position = transform.position - new Vector3(0, 0, 1);
                hand.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 150);
                hand.SetActive(true);
            }
            //тыкнули в руку - можно двигать
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D[] hits = Physics2D.RaycastAll(mouse, Vector3.forward);
               
                foreach (RaycastHit2D hit in hits)
                {
                    // The ball is picked up only when the press lands on handCircle; the hand then
                    // turns fully opaque.
                    if (hit.collider != null && hit.collider.gameObject == handCircle)
                    {
                        inHand = true;
                        //выключаем коллайдер у биты, иначе события на руке отработают на биту
                        circleCollider2D.enabled = false;
                        hand.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
                    }
                }

            }
            //отжали мышь - НЕ можно двигать 
            if (Input.GetMouseButtonUp(0))
            {
                // Any release drops the ball and turns its collider back on.
                inHand = false;
                circleCollider2D.enabled = true;
                hand.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 150);
            }
            //можно двигать
            if (inHand == true)
            {
                //приводим к позиции мыши
                Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                hand.transform.position = mp-new Vector3(0,0,-1);
                //проверка на стол
                bool isInBoard = true;
                //если перемещение только в доме - меняем границы перемещения
                if (mp.x > boardHandA.x && mp.x < boardHandB.x && mp.y > boardHandB.y && mp.y < boardHandA.y)
                {

                }
                else
                {
                    // The ball may only go inside the hand bounds, and inside the home bounds as
                    // well when isHomeBall is set.
                    isInBoard = false;
                }

                if (Rules.instance.isHomeBall)
                {
                    if (mp.x > homeA.x && mp.x < homeB.x && mp.y > homeB.y && mp.y < homeA.y)
                    {

                    }
                    else
                    {
                        isInBoard = false;
                    }
                }
                //проверка на коллайдеры шаров (все шары кроме биты)
                foreach (Ball tek in Main.instance.CBalls)
                {
                    // Every ball except the cue ball needs at least 0.5 units of clearance from
                    // the pointer.
                    if (tek.Type != Ball.BallType.Bitok)
                    {
                        float dist = Vector2.Distance(tek.transform.position, mp);
                        if (dist < 0.5f)
                        {
                            isInBoard = false;

                        }

                    }
                }
                // On an invalid spot the hand still follows the pointer, but the ball stays at its
                // last valid position.
                if (isInBoard)
                {
                    transform.position = new Vector3(mp.x, mp.y, transform.position.z);
                }

            }
        }
        else
        {
            if (hand.activeSelf)
            hand.SetActive(false);
        }
    }
    public void ToBoard()
    {
        // Calls Revert on the Ball, then samples random spots until one is 0.5 units clear of
        // every other ball.
        GetComponent<Ball>().Revert();
        //ставим биток в любом месте - у руки
        bool isFind = true;
        Vector3 mp = new Vector3();
        while (isFind)
        {
            bool isEmpty = true;
            // With isHomeBall set, the home-area sample replaces the table-wide one, so only home
            // spots are tried.
            mp = new Vector3(Random.Range(boardHandA.x, boardHandB.x), Random.Range(boardHandB.y, boardHandA.y));
            if (Rules.instance.isHomeBall)
            {
                mp = new Vector3(Random.Range(homeA.x, homeB.x), Random.Range(homeB.y, homeA.y));
            }
            print(mp);
            foreach (Ball tek in Main.instance.CBalls)
            {
                if (tek.Type != Ball.BallType.Bitok)
                {
                    float dist = Vector2.Distance(tek.transform.position, mp);
                    if (dist < 0.5f)
                    {
                        isEmpty = false;
                    }
                }
            }
            if (isEmpty)
            {
                isFind = false;
                break;
            }
        }
        transform.position = new Vector3(mp.x, mp.y, transform.position.z);
        // Clearing velocity keeps the ball from drifting off the chosen spot.
        rig.velocity = Vector2.zero;
    }
    public void setCueOffset(float offset)
    {
        // Extra pull-back of the cue on top of cueOffset; Kick sets it back to 0.
        addCueOffset = offset;
    }
    public void SetDirect(Vector2 newDirect)
    {
        direct = newDirect;
        angle = mt.Angle2(Vector2.zero, direct.normalized)+ 90;
        // Resetting the samples to the new angle stops smoothing from averaging it with the old
        // aim.
        angleCue.Clear();
        angleCue.Add(angle);

    }
    public void Kick(float force)
    {
        // A pick-up may have left the collider off; the ball must collide once struck.
        if(circleCollider2D.enabled==false)
        circleCollider2D.enabled = true;
        rig.AddForce(direct.normalized*force, ForceMode2D.Force);
        mt.IsKicked = true;
        // Striking ends ball-in-hand for this shot and hides the hand.
        Rules.instance.isHandBall = false;
        inHand = false;
        hand.SetActive(false);
        // The opponent's table replays this strike from the same spot.
        if (Players.CurrentPlayer == Players.Player1)
        {
            Package p = new Package();
            p.AddString("CMD", "Force");
            p.AddFloat("x", (direct.normalized * force).x);
            p.AddFloat("y", (direct.normalized * force).y);
            p.AddFloat("px", transform.position.x);
            p.AddFloat("py", transform.position.y);
            Net.AddSystemData(p);
        }
        setCueOffset(0);
        // Sound is picked by force band: below 500 "cue0", 500 to under 1000 "cue1", 1000 to under
        // 1350 "cue2", 1350 and above "cue3"; a force of 1200 plays "cue2".
        if (force < 500)
        {
            SoundCache.Instance.PlaySound("cue0",0.3f);
        }
        if (force >= 500&& force < 1000)
        {
            SoundCache.Instance.PlaySound("cue1", 0.3f);
        }
        if (force >= 1000 && force < 1350)
        {
            SoundCache.Instance.PlaySound("cue2", 0.3f);
        }
        if (force >= 1350)
        {
            SoundCache.Instance.PlaySound("cue3", 0.3f);
        }
 
    }
}
