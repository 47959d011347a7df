/*
 * Copies this preset's accuracy and angle onto the linked AI on MouseDown.
 */
using UnityEngine;

public class AIPreset : MonoBehaviour {
	public AI ai;
	public float accuracy = 0.5f;
	public int angle = 10;

	public void MouseDown()
	{
		ai.accuracy=accuracy;
		ai.angleAccuracy=angle;
	}

}
