/*
 * Keeps a shadow and an optional highlight attached to a followed target, offset in opposite
 * directions along the angle to a light; it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ball_decals : MonoBehaviour {
	public Transform target;
	public Transform light_pos;
	public Transform shadow;
	public Transform blik;
	public Vector3 pos;
	public float max;

	Vector3 oldPosBlik = new Vector3();
	Vector3 oldPosShadow = new Vector3();

	// Use this for initialization
	void Start () {
		
	}



	// Update is called once per frame
	void Update () {
		if (target != null) {
			transform.position = target.position;
			// Distance is capped at max and divided by 16, so a ball 8 units from the light moves
			// its decals by 0.5.
			float d = Vector2.Distance (transform.position, light_pos.position);
			if (d > max) {
				d = max;
			}

			float z = d / 16;

			float angle = mt.Angle2 (light_pos.position, transform.position, 0) - 180;

			float Sin_alpha = Mathf.Sin (angle * Mathf.PI / 180);
			float Cos_alpha = Mathf.Cos (angle * Mathf.PI / 180);
			// Sine drives x and cosine drives y, so angle 90 gives offset (z, 0).
			float ShX = z * Sin_alpha;
			float Shy = z * Cos_alpha;

			// Offsets are kept in fields so that, with no target, the decals stay at the last
			// offsets around this object.
			oldPosShadow = new Vector3(ShX, Shy, 0);


			angle = mt.Angle2 (light_pos.position, transform.position, 0);

			Sin_alpha = Mathf.Sin (angle * Mathf.PI / 180);
			Cos_alpha = Mathf.Cos (angle * Mathf.PI / 180);
			ShX = z * Sin_alpha;
			Shy = z * Cos_alpha;

			// The highlight uses the opposite direction from the shadow and z of -1.
			oldPosBlik = new Vector3(ShX, Shy, -1);
		}

		shadow.position = transform.position + oldPosShadow;
		if (blik != null) {
			blik.position = transform.position + oldPosBlik;
		}
	}
}
