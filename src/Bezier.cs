using UnityEngine;

public static class Bezier {
	public static float Curve(float from, float control, float to, float t) {
		// Quadratic Bezier: t = 0 gives from and t = 1 gives to. With from 0, control 10, to 0 and
		// t 0.5, the result is 5.
		return from * (1f - t) * (1f - t) + control * 2f * (1f - t) * t + to * t * t;
	}

	public static Vector3 Curve(Vector3 from, Vector3 control, Vector3 to, float t) {
		from.x = Curve(from.x, control.x, to.x, t);
		from.y = Curve(from.y, control.y, to.y, t);
		from.z = Curve(from.z, control.z, to.z, t);
		return from;
	}
	
	/* From and to are the start/end point
	 * and curve is any additional point that we want control over.
	 * The idea is that the curve will pass through the 3rd
	 * specified point, rather than near it. 
	 */
	public static Vector3 Control(Vector3 from, Vector3 to, Vector3 curve) {
		Vector3 n = Vector3.Normalize (to - from);
		float l = Vector3.Dot (n, curve - from);
		Vector3 t = from + n * l;
		// Doubles curve's offset from its projection on the from-to line, because a quadratic's
		// midpoint reaches only half of its control point's sideways offset.
		return t + (curve - t) * 2;
	}
}
