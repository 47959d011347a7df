using UnityEngine;

/// <summary>
/// Size of one item, used by Scroll for layout and paging.
/// </summary>
public class ScrolElement : MonoBehaviour {
	public float Width;
	public float Height;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
