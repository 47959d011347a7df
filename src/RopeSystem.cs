/*
 * Redraws the line renderer through the points' positions every physics step and destroys the
 * whole object after five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopeSystem : MonoBehaviour {
	public LineRenderer rope;
	public List<Transform> points;

	public SpriteRenderer smileSPR;

	// Use this for initialization
	void Start () 
	{
		rope.SetVertexCount(points.Count);
		Destroy(gameObject,5f);
	}
	
	void FixedUpdate()
	{
		for (int i = 0; i < points.Count; i++)
		{
			rope.SetPosition(i,points[i].position);
		}
	}
}
