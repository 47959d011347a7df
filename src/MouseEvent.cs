/*
 * Turns the mouse position into 2D enter, stay, exit and down events for colliders under the
 * cursor, broadcast through four Action fields. One shared instance lives across scene loads, and
 * the colliders dictionary remembers which colliders were hit last frame so Update can tell new
 * hits from continuing ones and report those no longer hit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MouseEvent : MonoBehaviour {

	public static MouseEvent Instance_;
	/// <summary>
	/// Reading Instance creates a GameObject with this component when none exists.
	/// </summary>
	public static MouseEvent Instance{
		get {
			if (Instance_ == null) {
				Instance_ = new GameObject ("MouseEvent").AddComponent<MouseEvent> ();
			}
			return Instance_;
		}
	}

	public Dictionary<Collider2D, bool> colliders = new Dictionary<Collider2D, bool> ();

	/// <summary>
	/// Each action starts as an empty delegate, so it can be invoked with no subscribers.
	/// </summary>
	public Action<Collider2D> OnMouseStay2D = delegate (Collider2D a) { return; };
	public Action<Collider2D> OnMouseEnter2D = delegate (Collider2D a) { return; };
	public Action<Collider2D> OnMouseExit2D = delegate (Collider2D a) { return; };
	public Action<Collider2D> OnMouseDown2D = delegate (Collider2D a) { return; };

	void Start(){
		// A placed object becomes the shared one when there is none yet; a second one is removed.
		if (Instance_ == null) {
			Instance_ = this;
		}
		if (Instance_ == this) {
			DontDestroyOnLoad (this.gameObject);
		} else {
			Destroy (this.gameObject);
		}
	}
	/// <summary>
	/// Clearing the static reference lets the Instance getter create a fresh object later.
	/// </summary>
	void OnDestroy(){
		if (Instance_ == this) {
			Instance_ = null;
		}
	}
	void Update () {
		Vector3 currentPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// Casts along the z axis from the cursor's world point to collect every 2D collider under
		// the pointer.
		RaycastHit2D[] hits = Physics2D.RaycastAll (currentPoint, Vector3.forward);

		// Marking all entries false first leaves any collider not hit again this frame false, so
		// it is reported as exited below. E.g. A hit last frame and B hit now: B gets Enter, A
		// gets Exit and is removed.
		foreach (Collider2D c in new List<Collider2D>(colliders.Keys)) {
			colliders [c] = false;
		}

		foreach (RaycastHit2D r in hits) {

			if (r.collider != null) {
				if (colliders.ContainsKey (r.collider)) {
					colliders [r.collider] = true;
					OnMouseStay2D (r.collider);
				} else {
					colliders.Add (r.collider, true);
					OnMouseEnter2D (r.collider);
				}
			}

			if (Input.GetMouseButtonDown (0))
				OnMouseDown2D (r.collider);
		}

		// Keys are copied to a list because entries are removed inside the loop.
		foreach (Collider2D c in new List<Collider2D>(colliders.Keys)) {
			if (!colliders[c]) {
				OnMouseExit2D (c);
				colliders.Remove (c);
			}
		}
	}
}
