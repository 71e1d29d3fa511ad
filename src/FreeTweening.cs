/*
 * Static curve helpers. Interpolate maps a 0..1 parameter onto a sequence of float or Vector3
 * keys: it finds the segment that t falls in and runs a Catmull-Rom blend over the four keys
 * around it, with indices clamped at both ends. The Bezier methods evaluate quadratic and cubic
 * curves directly. GameEntity.BlowUp uses the Vector3 overload to animate scale.
 */
using UnityEngine;

public class FreeTweening : MonoBehaviour {
	public static float Interpolate(float[] values, float t) {
		// length is the share of t given to each segment, and mod keeps only the fractional part
		// of t / length, which is the progress inside the current segment.
		float length = 1f / (values.Length - 1);
		float mod = t / length;
		mod -= (int)mod;
		
		float i = (values.Length - 1) * t; 
		float iPrev = i - 1f;
		float iNext = i + 1f;
		float iNextNext = i + 2f;
		
		iPrev = iPrev < 0f ? 0f : iPrev;
		i = i < values.Length ? i : values.Length - 1;
		iNext = iNext < values.Length ? iNext : values.Length - 1;
		iNextNext = iNextNext < values.Length ? iNextNext : values.Length - 1;
		
		float pr = values[(int)iPrev];
		float p0 = values[(int)i];
		float p1 = values[(int)iNext];
		float p2 = values[(int)iNextNext];
		
		return CatmullRom(pr, p0, p1, p2, mod, 1f, 1f);
	}
	
	public static Vector3 Interpolate(Vector3[] points, float t) {
		t = Mathf.Clamp01(t);
		float length = 1f / (points.Length - 1);
		float mod = t / length;
		mod -= (int)mod;
		
		// Example with 5 points and t = 0.3: length is 0.25, mod is 1.2 - 1 = 0.2, and i =
		// floor(1.2) = 1, so the curve runs from points[1] to points[2] at 0.2, with points[0] and
		// points[3] as neighbours. At t = 1, mod is 0 and i lands on the last point.
		float i = Mathf.Floor((points.Length - 1) * t);
		float iPrev = i - 1f;
		float iNext = i + 1f;
		float iNextNext = i + 2f;
		
		// Clamping repeats the first or last key as a neighbour at the ends, so every index stays
		// inside the array.
		iPrev = iPrev < 0f ? 0f : iPrev;
		i = i < points.Length ? i : points.Length - 1;
		iNext = iNext < points.Length ? iNext : points.Length - 1;
		iNextNext = iNextNext < points.Length ? iNextNext : points.Length - 1;
		
		Vector3 pr = points[(int)iPrev];
		Vector3 p0 = points[(int)i];
		Vector3 p1 = points[(int)iNext];
		Vector3 p2 = points[(int)iNextNext];
		
		return CatmullRom(pr, p0, p1, p2, mod, 1f, 1f); 
	}
	
	/// <summary>
	/// With duration 1, t is the segment fraction. The weights give exactly start at t = 0 and end
	/// at t = 1, and the two outer keys only shape the tangents.
	/// </summary>
	private static Vector3 CatmullRom(Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float elapsedTime, float duration, float tension) {
		
		float t = elapsedTime / duration;
		float tt = t * t;
		float ttt = tt * t;
		
		// Final position per axis calculated using Catmull-Rom spline.
		
		return previous * (-1 * 0.5f * ttt + tt - 0.5f * t) +
				start * (1.5f * ttt + -2.5F * tt + 1.0f) +
				end * (-1.5f * ttt + 2.0f * tt + 0.5f * t) +
				next * (0.5f * ttt - 0.5f * tt); 
	}
	
	private static float CatmullRom(float previous, float start, float end, float next, float elapsedTime, float duration, float tension) {
		
		float t = elapsedTime / duration;
		float tt = t * t;
		float ttt = tt * t;
		
		// Final position per axis calculated using Catmull-Rom spline.
		
		return previous * (-1 * 0.5f * ttt + tt - 0.5f * t) +
				start * (1.5f * ttt + -2.5F * tt + 1.0f) +
				end * (-1.5f * ttt + 2.0f * tt + 0.5f * t) +
				next * (0.5f * ttt - 0.5f * tt);
	}
	
	/// <summary>
	/// Bernstein form: it returns p0 at t = 0 and p2 at t = 1, and p1 only pulls the curve towards
	/// itself.
	/// </summary>
	public static Vector3 PointThroughQuadraticBezier(Vector3 p0, Vector3 p1, Vector3 p2, float t) {
		return (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2;
	}
	
	public static Vector3 PointThroughCubicBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
		return (1 - t) * (1 - t) * (1 - t) * p0 + 3 * (1 - t) * (1 - t) * t * p1 + 3 * (1 - t) * t * t * p2 + t * t * t * p3;
	}
}
