/*
 * Keeps one ball's state for a turn: which balls it touched, whether it reached a cushion or
 * pocket after contact, and whether it was potted. It plays impact sounds scaled by speed and
 * moves potted balls to tray positions. NextTurn clears the per-turn state, Revert also clears the
 * potted flag, and ResetAll additionally puts the ball back where it started.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
	public enum BallType
	{
		Null=-1,
		Bitok,
		Solid,
		Strip,
		Ball8,
	}
	public BallType Type;
	public int Num;
	public List<Ball> CollisionsList;
	public bool OnBoard;
	public bool IsInStok;
	public bool IsOnLuza;
	public GameObject Stok;
	Rigidbody2D rig;
	public Vector3 startPosition;
	void Start ()
	{

		CollisionsList = new List<Ball>();
		rig = GetComponent<Rigidbody2D>();
		startPosition = transform.position;
	}

	void Update()
	{

	}
	void OnCollisionEnter2D(Collision2D obj)
	{
		if(obj.collider.tag=="board")
		{
			
			// The cue ball counts as having reached a cushion only after it has touched another
			// ball.
			if (Type == BallType.Bitok && CollisionsList.Count > 0)
			{
				OnBoard = true;

			}
			else if (Type != BallType.Bitok)
			{
				OnBoard = true;
			}
			// Half the speed, capped at 1, sets the volume between 0.5 and 1; a speed of 1 gives
			// 0.75. The integer Random.Range picks board0 to board2.
			float lpsize = rig.velocity.magnitude/2;
			if (lpsize > 1)
				lpsize = 1;
			float p= Mathf.Lerp(0.5f,1f, lpsize);
			SoundCache.Instance.PlaySound("board"+Random.Range(0,3),p);
			
		}
		if(obj.collider.tag=="ball" || obj.collider.tag=="bitok")
		{
			Ball b1 = obj.gameObject.GetComponent<Ball>();
			if (b1 != null)
			{
				CollisionsList.Add(b1);
			}
			// The speed, capped at 1, sets the volume between 0.05 and 0.3; the clip is ball0 to
			// ball3.
			float lpsize = rig.velocity.magnitude;
			if (lpsize > 1)
				lpsize = 1;			
			float p = Mathf.Lerp(0.05f, 0.3f, lpsize);
			SoundCache.Instance.PlaySound("ball"+Random.Range(0,4), p);
		}
		if(obj.collider.tag=="luza")
		{
			if(Type!=BallType.Bitok)
				OnBoard = true;
		}
	}
	public void NextTurn()
	{
		CollisionsList.Clear();
		OnBoard = false;
		IsOnLuza = false;
	}
	public void Revert()
	{
		CollisionsList.Clear();
		OnBoard = false;
		IsOnLuza = false;
		IsInStok = false;
	}
	void OnTriggerEnter2D(Collider2D obj)
	{
		if (obj.tag == "luza" && Main.IsTrueMove() )
		{
			IsOnLuza = true;
			IsInStok = true;
			if (Type != BallType.Bitok && Type!=BallType.Ball8)
			{
				// Object balls line up along x, 0.6 apart in potting order, so the third one
				// potted sits 1.2 to the right of Stok. The cue ball and the 8 ball have fixed
				// spots below the tray.
				transform.position = Stok.transform.position + new Vector3(Rules.instance.stokCounter * 0.6f, 0);
				Rules.instance.stokCounter++;
			}
			if (Type == BallType.Bitok)
			{
				transform.position = Stok.transform.position + new Vector3(0,- 0.6f);
			}
			if (Type == BallType.Ball8)
			{
				transform.position = Stok.transform.position + new Vector3(0.6f,- 0.6f);
			}

			// The ball is stopped so it stays at its tray position.
			rig.velocity = Vector2.zero;
			OnBoard = true;
		}
	}
	public void ResetAll()
	{
		Revert();
		rig.velocity = Vector2.zero;
		transform.position = startPosition;
	}
}
