/*
 * Computer opponent for the second player. On its turn it sweeps circle casts from the cue ball
 * around each object ball and scores the aim directions that reach a legal ball and send it into a
 * pocket, either directly or off one cushion. It then turns the cue toward the best direction and
 * strikes. Update drives the whole sequence. SimpleAI runs as a coroutine that fills
 * DirectionHits; SetCueToPosition starts a half-second turn of the cue, and a pull-back and Kick
 * follow on a two-second timer. isBrain, isEndBrain and isEndAnim carry this sequence across
 * frames, and Kick or a player change resets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI :MonoBehaviour
{
	public Ball whiteBall;
	public Ball[] balls;
	public GameObject[] lunkas;
	public float radius;
	public LayerMask layerLuza;
	public LayerMask layerLuzaFromCast;
	public bool isBrain;
	public bool isEndBrain;

	/// <summary>
	/// Step in degrees between casts. Each ball gets about 2*angleAccuracy/accuracy casts, so 10
	/// and 0.5 give 40 casts.
	/// </summary>
	[Tooltip("Точность, чем ниже тем точнее, но больше времени на просчет, оптимально от 1 до 0.5")]
	public float accuracy=0.5f;//Точность, чем ниже тем точнее, но больше времени на просчет, оптимально от 1 до 0.5
	/// <summary>
	/// Half-width in degrees of the sweep around each ball's bearing.
	/// </summary>
	[Tooltip("Точность, чем больше тем точнее, но уменьшает производительность")]
	public int angleAccuracy=10;   //Точность, чем больше тем точнее, но уменьшает производительность

	Bitok bitok;
	Vector2 oldDirect;
	Vector2 newDirect;
	/// <summary>
	/// Time at which the current cue-turn animation ends.
	/// </summary>
	float newTime;
	/// <summary>
	/// Strike time, two seconds after the search ends; the cue pull-back runs from one second to
	/// half a second before it.
	/// </summary>
	float newTimeIsEndBrain;
	float newForce;
	/// <summary>
	/// Length in seconds of the cue turn toward the chosen direction.
	/// </summary>
	float newReactTime=0.5f;
	float timeC;
	bool isEndAnim;

	public GameObject aiprogress;
	public Animator animProgress;
	public TextMesh procent;
	/// <summary>
	/// A candidate aim direction and its score; after sorting, the highest weight is used.
	/// </summary>
	public class DirectionHit
	{
		public Vector2 direct;
		public int weight;
		public DirectionHit(Vector2 direct, int weight)
		{
			this.direct = direct;
			this.weight = weight;
		}

	}
	public List<DirectionHit> DirectionHits;
	Vector3 Direct(RaycastHit2D hit)
	{
		Vector3 direct = Vector3.zero;
		Vector2 v = hit.normal;
		Vector3 vecNormal = new Vector3(hit.normal.x, hit.normal.y,-1);
		Vector3 v1 = new Vector3(transform.position.x, transform.position.y, -0.1f);
		float angle90 = mt.Angle2(Vector2.zero, vecNormal);
		float px90 = Mathf.Sin(angle90 * Mathf.Deg2Rad) * radius;
		float py90 = Mathf.Cos(angle90 * Mathf.Deg2Rad) * radius;
		Vector3 normalRad = new Vector3(px90, py90);
		Vector3 v2 = new Vector3(hit.point.x, hit.point.y, -0.1f);
		Vector3 v3 = new Vector3(v2.x, v2.y, -1) - normalRad;

		// np is the hit normal turned 90 degrees. Reflecting across it flips the tangent part of
		// the vector from the hit point to the cue ball and keeps the normal part, which gives the
		// leg leaving the cushion.
		Vector3 np = new Vector3(-v.y, v.x).normalized;
		direct = Vector3.Reflect(whiteBall.transform.position - v2, np).normalized;

	return direct;
	}
	/// <summary>
	/// Builds a vector of length radius whose x is the sine and y the cosine of mt.Angle2's value
	/// for the normal, taken as degrees. Callers subtract it from a hit point to back off from the
	/// cushion.
	/// </summary>
	public Vector3 ShiftNormal(RaycastHit2D hit, float radius)
	{
		Vector2 v = hit.normal;
		Vector3 vecNormal = new Vector3(hit.normal.x, hit.normal.y, -1);

		float angle90 = mt.Angle2(Vector2.zero, vecNormal);
		float px90 = Mathf.Sin(angle90 * Mathf.Deg2Rad) * radius;
		float py90 = Mathf.Cos(angle90 * Mathf.Deg2Rad) * radius;
		Vector3 shiftNormal = new Vector3(px90, py90);
		return shiftNormal;
	}
	Vector3 Direct(RaycastHit2D hit, Transform p1)
	{
		Vector3 direct = Vector3.zero;
		Vector2 v = hit.normal;
		Vector3 vecNormal = new Vector3(hit.normal.x, hit.normal.y,-1);
		float angle90 = mt.Angle2(Vector2.zero, vecNormal);
		float px90 = Mathf.Sin(angle90 * Mathf.Deg2Rad) * radius;
		float py90 = Mathf.Cos(angle90 * Mathf.Deg2Rad) * radius;
		Vector3 normalRad = new Vector3(px90, py90);
		Vector3 v2 = new Vector3(hit.point.x, hit.point.y, -0.1f);
		Vector3 v3 = new Vector3(v2.x, v2.y, -1) - normalRad;
		Vector3 np = new Vector3(-v.y, v.x).normalized;
		// Same mirroring as the other Direct, but taken toward p1. The z component is dropped so
		// the result stays in the table plane.
		direct = Vector3.Reflect(p1.position - v2, np).normalized;
		return new Vector3(direct.x, direct.y);
	}
	void GetShootToBall()
	{
		if (Rules.instance.isOpenTable && !Rules.instance.isSolid && !Rules.instance.isStrip)
		{
			//Проверка на все шары
			foreach (Ball ball in balls)
			{

				Vector2 directLine = new Vector2((whiteBall.transform.position - ball.transform.position).x, (whiteBall.transform.position - ball.transform.position).y).normalized;
				float angle = mt.Angle2(whiteBall.transform.position, ball.transform.position, 1);
				int a1 = (int)angle - 10;
				while (a1 < angle + 10)
				{
					directLine = mt.Angle2Vector(a1, 1);
					RaycastHit2D[] AllDiaHit = Physics2D.CircleCastAll(transform.position + new Vector3((directLine.normalized * radius / 10).x, (directLine.normalized * radius / 10).y), radius, directLine);
					foreach (RaycastHit2D lineDiaHit in AllDiaHit)
					{
						if (lineDiaHit.collider.tag == "board" || lineDiaHit.collider.tag == "ball")
						{
							if (lineDiaHit.collider.tag == "board")
							{

								Vector3 direct = Direct(lineDiaHit);
								RaycastHit2D[] AllBallHit = Physics2D.CircleCastAll(transform.position + new Vector3((direct.normalized * radius / 10).x, (direct.normalized * radius / 10).y), radius, direct);
								RaycastHit2D ballHitCircle1 = lineDiaHit;
								for (int i = 0; i < AllBallHit.Length; i++)
								{
									ballHitCircle1 = AllBallHit[i];

									if (ballHitCircle1.collider.tag != "ball")
										break;
									if (ballHitCircle1.collider.tag == "ball" && ballHitCircle1.collider.GetComponent<Ball>() == ball)
									{
										Vector3 direct2 = Direct(ballHitCircle1);
										RaycastHit2D[] AllSecondHit1 = Physics2D.CircleCastAll(transform.position + new Vector3((direct2.normalized * radius / 10).x, (direct2.normalized * radius / 10).y), radius, direct2);
										RaycastHit2D ballHitCircle = lineDiaHit;
										for (int i2 = 0; i2 < AllSecondHit1.Length; i2++)
										{
											ballHitCircle = AllSecondHit1[i2];
											if (ballHitCircle1.collider.tag == "luza")
											{
												DirectionHits.Add(new DirectionHit(direct2, 7));
											}
										}
									}
								}
							}
						}

						if (lineDiaHit.collider.tag == "board" || lineDiaHit.collider.tag == "ball" || lineDiaHit.collider.tag == "luza")
							break;
					}
					a1++;
				}
			}
		}
	}
	/// <summary>
	/// With neither group assigned, any ball except the 8 is legal. With isSolid set, strip balls
	/// are legal while countStripBalls &gt; 0; isStrip does the same with solids. The 8 becomes
	/// legal once that count reaches zero. For example, isStrip with countSolidBalls == 0 returns
	/// true only for Ball8.
	/// </summary>
	public bool GetRulesBall(Ball ball)
	{
		bool result = false;
		if (!Rules.instance.isSolid && !Rules.instance.isStrip)
		{
			if (ball.Type != Ball.BallType.Ball8)
				result = true;
		}
		if(Rules.instance.isSolid)
		{
			if (ball.Type == Ball.BallType.Strip && Rules.instance.countStripBalls > 0)
				result = true;
		}
		if (Rules.instance.isStrip)
		{
			if (ball.Type == Ball.BallType.Solid && Rules.instance.countSolidBalls > 0)
				result = true;
		}

		if (Rules.instance.isStrip && Rules.instance.countSolidBalls == 0)
		{
			if (ball.Type == Ball.BallType.Ball8)
				result = true;
		}
		if (Rules.instance.isSolid && Rules.instance.countStripBalls == 0)
		{
			if (ball.Type == Ball.BallType.Ball8)
				result = true;
		}
		return result;
	}
	IEnumerator SimpleAI()
	{
		aiprogress.SetActive(true);
		animProgress.SetTrigger("on");
		procent.text = "0%";
		isEndBrain = false;
		// isBrain is set before the first yield, so Update does not start a second search on the
		// next frame.
		isBrain = true;
		foreach (GameObject luza in lunkas)
		{
			// Pockets move to the Default layer so the casts can hit them; they go back to layer 2
			// afterwards.
			luza.layer = 0;
		}
		// Layer 2 is Unity's Ignore Raycast layer, which Physics2D casts skip by default, so casts
		// starting inside the cue ball do not hit it.
		whiteBall.gameObject.layer = 2;
		DirectionHits.Clear();
		int ip = 0;
		//Проверка прямой линии
		foreach (Ball ball in balls)
		{
			ip++;
			procent.text = (ip*100/balls.Length)+"%";
			// Yields once per ball so the percentage text redraws and the work spreads over
			// frames.
			yield return true;
			Vector2 directLine = new Vector2((ball.transform.position - whiteBall.transform.position).x, (ball.transform.position - whiteBall.transform.position).y).normalized;
			float angle= mt.Angle2(whiteBall.transform.position, ball.transform.position, 1) + 180;
			float origAngle = angle;
			for (float a1 = angle - angleAccuracy; a1 < angle + angleAccuracy; a1 +=accuracy)
			{
				directLine = mt.Angle2Vector(a1, 1);
				RaycastHit2D[] AllDiaHit = Physics2D.CircleCastAll(whiteBall.transform.position, radius, directLine);
				foreach (RaycastHit2D lineDiaHit1 in AllDiaHit)
				{
					// Only the first board or ball along the cast counts (see the break below), so
					// a direction scores only when the target ball is struck first and is legal.
					if (lineDiaHit1.collider.tag == "ball" && ball == lineDiaHit1.collider.GetComponent<Ball>() && GetRulesBall(ball))
					{
						Debug.DrawLine(whiteBall.transform.position + new Vector3((directLine.normalized * radius / 10).x, (directLine.normalized * radius / 10).y), lineDiaHit1.point, new Color(255, 0, 255));
						DirectionHits.Add(new DirectionHit(directLine, 1));
						// The direction from the contact point to the ball's centre is the way the
						// struck ball travels.
						Vector2 directBall = (new Vector2(lineDiaHit1.transform.position.x, lineDiaHit1.transform.position.y) - lineDiaHit1.point).normalized;
						Debug.DrawRay(lineDiaHit1.transform.position, directBall, new Color(255, 255, 255));
						// The target ball is hidden from its own cast, then restored.
						ball.gameObject.layer = 2;
						RaycastHit2D[] AllDiaHitFromBallToLuza = Physics2D.CircleCastAll(lineDiaHit1.transform.position, radius, directBall);
						ball.gameObject.layer = 0;
						foreach (RaycastHit2D hitToLuza in AllDiaHitFromBallToLuza)
						{
							if (hitToLuza.collider.tag == "luzaAI")
							{
								Debug.DrawLine(lineDiaHit1.transform.position, hitToLuza.point, new Color(0, 0, 255));
								// A straight pot scores 10. origAngle equals angle, so the
								// subtraction adds nothing.
								DirectionHits.Add(new DirectionHit(directLine, 10 - (int)((Mathf.Abs(origAngle - angle)) / 5)));
								break;
							}
							if (hitToLuza.collider.tag == "board")
							{
								Vector3 direct1 = Direct(hitToLuza, lineDiaHit1.transform);
								// The bank cast starts radius+0.2 back from the cushion along the
								// normal, so it does not begin inside the board.
								Vector3 indent = ShiftNormal(hitToLuza, radius + 0.2f);
								Debug.DrawLine(lineDiaHit1.transform.position, new Vector3(hitToLuza.point.x, hitToLuza.point.y) - indent, new Color(0, 0, 255));
								Debug.DrawRay(new Vector3(hitToLuza.point.x, hitToLuza.point.y) - indent, direct1, Color.yellow);

								//Проверка луз
								ball.gameObject.layer = 2;
								RaycastHit2D[] AllBallToLuzaHit = Physics2D.CircleCastAll(new Vector3(hitToLuza.point.x, hitToLuza.point.y) - indent, radius, direct1);
								ball.gameObject.layer = 0;

								foreach (RaycastHit2D hit2 in AllBallToLuzaHit)
								{
									if (hit2.collider.tag == "luzaAI")
									{
										Debug.DrawLine(hitToLuza.point, hit2.point, new Color(0, 0, 255));
										// A one-cushion pot scores 9, one below a straight pot.
										DirectionHits.Add(new DirectionHit(directLine, 9 - (int)((Mathf.Abs(origAngle - angle)) / 5)));
										break;
									}
									if (hit2.collider.tag == "board" || (hit2.collider.tag == "ball" && hit2.collider.GetComponent<Ball>() != ball))
									{
										break;
									}
								}
								// Only the first cushion is followed; a second bank is not tried.
								break;
							}
							if (hitToLuza.collider.tag == "board" || (hitToLuza.collider.tag == "ball" && hitToLuza.collider.GetComponent<Ball>() != ball))
							{
								break;
							}
						}
							// The target has been handled for this direction, so later hits along
							// the same cast are ignored.
							break;
					}
					if (lineDiaHit1.collider.tag == "board" || lineDiaHit1.collider.tag == "ball")
						break;
				}
			}
		}

		foreach (GameObject luza in lunkas)
		{
			luza.layer = 2;
		}
		if(DirectionHits.Count==0)
		{
			// If nothing was found, a random direction with weight 1 is added so SetCueToPosition
			// and Kick always have an entry.
			DirectionHits.Add(new DirectionHit(new Vector2(Random.Range(-1f,1f),Random.Range(-1f, 1f)), 1));
		}
		SetCueToPosition(true);
		aiprogress.SetActive(false);
		whiteBall.gameObject.layer = 0;
		isEndBrain = true;
		newTimeIsEndBrain = Time.time + 2f;
		// Random.Range with int arguments excludes the upper bound, so the force lies between 2000
		// and 2999.
		newForce = 1500f + Random.Range(500, 1500);
	}
	/// <summary>
	/// Sorts the candidates by descending weight and starts a turn from the cue's current direction
	/// to the best one. Unless force is set, a new turn is accepted only after the previous one has
	/// ended.
	/// </summary>
	public void SetCueToPosition(bool force=false)
	{
		if(DirectionHits.Count>0)
		{
			if (newTime <= Time.time || force)
			{
				DirectionHits.Sort(SortDirectionHits);
				newDirect = DirectionHits[0].direct;
				oldDirect = bitok.direct;
				newTime = Time.time + newReactTime;
				isEndAnim = false;
			}
		}
	}
	/// <summary>
	/// The order is descending by weight; List.Sort is not stable, so ties can come out in any
	/// order.
	/// </summary>
	int SortDirectionHits(DirectionHit a, DirectionHit b)
	{
		return b.weight - a.weight;
	}
	void Start()
	{
		DirectionHits = new List<DirectionHit>();
		bitok = whiteBall.GetComponent<Bitok>();
		Players.OnSetPlayer += OnSetPlayer;
		// Levels 0 to 7 widen the sweep and shrink the step as they rise. Levels above 8 get 0.5
		// and 10. Level 8 matches no branch and keeps the inspector values.
		int level = Stats.level;
		if(level==0)
		{
			accuracy = 3;
			angleAccuracy = 2;
		}
		if(level==1)
		{
			accuracy = 2.5f;
			angleAccuracy = 2;
		}
		if (level == 2)
		{
			accuracy = 2f;
			angleAccuracy = 3;
		}
		if (level == 3)
		{
			accuracy = 1.7f;
			angleAccuracy = 3;
		}
		if (level == 4)
		{
			accuracy = 1.5f;
			angleAccuracy = 4;
		}
		if (level == 5)
		{
			accuracy = 1.3f;
			angleAccuracy = 4;
		}
		if (level == 6)
		{
			accuracy = 1f;
			angleAccuracy = 6;
		}
		if (level == 7)
		{
			accuracy = 0.7f;
			angleAccuracy = 8;
		}
		if (level >8)
		{
			accuracy = 0.5f;
			angleAccuracy = 10;
		}
	}
	void OnDestroy()
	{
		Players.OnSetPlayer -= OnSetPlayer;
	}
	void OnSetPlayer(Player player)
	{
		// Clearing both flags lets the next AI turn start a fresh search.
		isBrain = false;
		isEndBrain = false;
	}
	void Kick()
	{
		bitok.SetDirect(DirectionHits[0].direct);
		bitok.Kick(newForce);
		DirectionHits.Clear();
		isBrain = false;
		isEndBrain = false;
		// Setting mt.IsKicked makes Update's guard skip the AI until it is cleared.
		mt.IsKicked = true;
	}
	void Update()
	{
		timeC = Time.time;
		// The AI runs only on Player2's turn in an ai game under way, when no kick is pending and
		// mt.IsMotion is false.
		if (Players.CurrentPlayer == Players.Player2 && !mt.IsKicked && !mt.IsMotion && session.typeGame == session.eTypeGame.ai && session.Instance.state == session.eState.startGame)
		{
			if (!isBrain)
			{
				StartCoroutine(SimpleAI());
			}
			if (isBrain && DirectionHits.Count > 0 &&  !isEndAnim)
			{
				if (newTime >= Time.time)
				{
					// Progress through the cue turn. With 0.2 s of the 0.5 s left, p = 1 - 0.2/0.5
					// = 0.6.
					float p = 1 - (newTime - Time.time) / newReactTime;
					if (p < 0)
						p = 0;
					if (p > 1)
						p = 1;
					Vector2 new_t = Vector2.Lerp(oldDirect, newDirect, p);
					bitok.SetDirect(new_t);
				}
				else
				{
					Vector2 new_t = Vector2.Lerp(oldDirect, newDirect, 1);
					bitok.SetDirect(new_t);
					isEndAnim = true;
				}
			}
			if (isBrain && isEndBrain)
			{
				// The pull-back runs only between one second and half a second before the strike
				// time.
				if (Time.time > newTimeIsEndBrain - 1 && DirectionHits.Count > 0 && newTimeIsEndBrain - 0.5f >= Time.time)
				{
					// p goes from 0 at T-1 to 1 at T-0.5. The offset at full pull is force/3000,
					// so a force of 2400 gives 0.8.
					float p=1-(newTimeIsEndBrain - 0.5f-Time.time)/0.5f;
					if (p < 0)
						p = 0;
					if (p > 1)
						p = 1;
					float f = Mathf.Lerp(0,newForce,p);
					bitok.setCueOffset((f) / 3000);
				}
				// The strike waits for the strike time and for the cue turn to finish.
				if (Time.time > newTimeIsEndBrain && isEndAnim && DirectionHits.Count > 0)
				{
					Kick();
				}
			}
		}
	}
}
