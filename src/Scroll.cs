/*
 * Lays out child ScrolElement objects in a horizontal row and scrolls them by the offset seekX,
 * driven by mouse drags inside a vertical band, with decaying momentum, clamping to a range set in
 * Load and, in grid mode, a 0.2-second ease to the nearest page. A page step is the first
 * element's Width plus padding, and the page index goes to an optional ScrollPageViewer each
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scroll : MonoBehaviour {
	
	List<ScrolElement> elements;

	public float padding;
	float minX;
	float maxX;

	public float seekX;

	float maxSeekX;
	float minSeekX;

	float SelectX;
	float posX;

	public float minTouchY;
	public float maxTouchY;

	bool isCentered = false;

	public bool isGridSystem = false;
	public int numPage = 0;

	public float gridOldSeekX;
	public float gridNewSeekX;

	public float gridNewTime;

	public ScrollPageViewer scorlPageViewer;

	public bool isOptomizeEnable;

	// Use this for initialization
	void Start () {	
		Load ();
	}

	/// <summary>
	/// Call again after the children change. Example: three elements 2 wide with padding 0.5 sit at
	/// 1.5, 4 and 6.5, so maxX is 6.5.
	/// </summary>
	public void Load(){
		elements = new List<ScrolElement> ();

		int i = 0;
		float width = 0;
		maxX = 0;
		foreach(ScrolElement e in GetComponentsInChildren<ScrolElement> ()){
			elements.Add (e);

			if (i > 0) {
				maxX +=  e.Width + padding;
			} else {
				maxX += e.Width / 2 + padding;
			}
				


			e.transform.localPosition = new Vector3 (maxX, 0);
			width = e.Width;
			i++;
		}

		// OrthographicWidth is half the visible width; a row shorter than that gets a zero scroll
		// range.
		if (OrthographicWidth () > maxX) {
			maxX = 0;
		} 

		minX = padding;
		maxSeekX = 0;
		if (maxX > OrthographicWidth ()) {
			// With maxX 6.5, half-width 3, last width 2 and padding 0.5: 6.5 - 6 + 1 + 0.25 =
			// 1.75.
			maxSeekX = maxX - OrthographicWidth () - OrthographicWidth () + width / 2 + padding / 2;
		}

		minSeekX = 0;
	}

	float OrthographicWidth(){
		float orthographicSize = Camera.main.orthographicSize;
		float aspectRatio = (float)Screen.width / Screen.height;

		return orthographicSize * aspectRatio;
	}

	public void UpPage(){
		float width = 0;
		if (elements.Count > 0)
			width = elements [0].Width;
		// Snaps to the nearest page and adds one step. Example: width 2, padding 0.5, seekX 3.4
		// gives round(1.36) = 1, so the target is 2.5 + 2.5 = 5, reached over 0.2 seconds in
		// Update.
		gridNewSeekX = Mathf.RoundToInt(seekX / (width + padding))*(width + padding) + (width + padding);
		posX = 0;
		gridOldSeekX = seekX;
		gridNewTime = Time.time + 0.2f;
		isCentered = true;
	}

	public void DownPage(){
		float width = 0;
		if (elements.Count > 0)
			width = elements [0].Width;
		gridNewSeekX = Mathf.RoundToInt(seekX / (width + padding))*(width + padding) - (width + padding);
		posX = 0;
		gridOldSeekX = seekX;
		gridNewTime = Time.time + 0.2f;
		isCentered = true;
	}

	/// <summary>
	/// Snaps seekX at once, with no easing, and stops the momentum.
	/// </summary>
	public void Centered(){
		float width = 0;
		if (elements.Count > 0)
			width = elements [0].Width;
		
		seekX = Mathf.RoundToInt(seekX / (width + padding))*(width + padding);
		posX = 0;
	}

	public float GetCenteredPos(){
		float width = 0;
		if (elements.Count > 0)
			width = elements [0].Width;

		return Mathf.RoundToInt(seekX / (width + padding))*(width + padding);
	}


	void Update () {
		float width = 0;
		if (elements.Count > 0)
			width = elements [0].Width;

		// E.g. seekX 3.4 with a 2.5 step gives page 1.
		numPage = Mathf.RoundToInt(seekX / (width + padding));
		if (scorlPageViewer != null) {
			scorlPageViewer.Set (numPage);
		}

		if (Input.GetMouseButtonDown (0)) {
			float y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
			if (y > minTouchY && y < maxTouchY) {
				SelectX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
				isCentered = true;
			}
		}

		if (Input.GetMouseButton (0)) {
			float y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
			if (y > minTouchY && y < maxTouchY) {
				// posX is the drag distance since the last frame, reversed, so dragging left
				// raises seekX.
				posX = SelectX - Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
				SelectX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			}
		}

		// Releasing in grid mode starts an ease from the current offset to the nearest page.
		if (isGridSystem && Input.GetMouseButtonUp (0)) {
			gridNewSeekX = GetCenteredPos();
			posX = 0;
			gridOldSeekX = seekX;
			gridNewTime = Time.time + 0.2f;
		}

		if (isCentered && isGridSystem && !Input.GetMouseButton (0)) {
			if (gridNewTime >= Time.time) {
				// time runs from 0 to 1 across the 0.2 seconds; with 0.05 seconds left it is 0.75
				// of the way.
				float time = 1 - (gridNewTime - Time.time) / 0.2f;
				seekX = Mathf.Lerp (gridOldSeekX, gridNewSeekX, time);
			} else {
				isCentered = false;
				seekX = gridNewSeekX;
			}
		}

		if (seekX > maxSeekX) {
			seekX = maxSeekX;
		}
		if (seekX < minSeekX) {
			seekX = minSeekX;
		}

		// Momentum shrinks by a factor of 1.05 each frame. It is added after the clamp, so it can
		// push seekX past a limit; that frame skips layout and the next frame's clamp pulls it
		// back.
		if (Mathf.Abs (posX) >= 0) {
			seekX = seekX + posX;
			posX = posX / 1.05f;

			if (seekX <= maxSeekX && seekX >= minSeekX) {
				int i = 0;
				float x = -seekX;
				foreach (ScrolElement element in elements) {

					if (i > 0) {
						x +=  element.Width + padding;
					} else {
						x += element.Width / 2 + padding;
					}


					element.transform.localPosition = new Vector3 (x, 0);

					// Elements whose world x lies beyond twice the half-width from zero are
					// deactivated.
					if (isOptomizeEnable) {
						if (element.transform.position.x < OrthographicWidth () * -2 || element.transform.position.x > OrthographicWidth () * 2) {
							element.gameObject.SetActive (false);
						} else {
							element.gameObject.SetActive (true);
						}
					} else {
						if (!element.gameObject.activeSelf) {
							element.gameObject.SetActive (true);
						}
					}
					i++;
				}
			}
		}
	}
}
