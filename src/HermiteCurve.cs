using UnityEngine;

/// <summary>
/// A cubic Hermite curve from one waypoint to the next: it starts and ends at the waypoints'
/// positions, leaving and arriving along each waypoint's heading (its forward direction). With
/// IsNormalized, t is read as a share of the curve's length, so an object moves along it at an
/// even speed.
/// </summary>
public class HermiteCurve
{
	private const int Samples = 32;

	public Vector3 P0 { get; private set; }
	public Vector3 P1 { get; private set; }
	public Quaternion R0 { get; private set; }
	public Quaternion R1 { get; private set; }

	public bool IsNormalized { get; set; }

	private readonly Vector3 _t0;
	private readonly Vector3 _t1;

	// Arc length from the start to each of the sample points, _lengths[Samples] being the whole.
	private readonly float[] _lengths = new float[Samples + 1];

	public HermiteCurve(Transform start, Transform end)
	{
		P0 = start.position;
		P1 = end.position;
		R0 = start.rotation;
		R1 = end.rotation;
		float chord = Vector3.Distance(P0, P1);
		_t0 = R0 * Vector3.forward * chord;
		_t1 = R1 * Vector3.forward * chord;
		Vector3 previous = P0;
		for (int i = 1; i <= Samples; i++)
		{
			Vector3 point = GetPoint((float)i / Samples);
			_lengths[i] = _lengths[i - 1] + Vector3.Distance(previous, point);
			previous = point;
		}
	}

	/// <summary>The curve's length, summed over short straight pieces.</summary>
	public float ApproximateArcLength
	{
		get { return _lengths[Samples]; }
	}

	public Vector3 GetPoint(float u)
	{
		float u2 = u * u;
		float u3 = u2 * u;
		return P0 * (2f * u3 - 3f * u2 + 1f) + _t0 * (u3 - 2f * u2 + u) + P1 * (-2f * u3 + 3f * u2) + _t1 * (u3 - u2);
	}

	public Vector3 GetTangent(float u)
	{
		float u2 = u * u;
		return P0 * (6f * u2 - 6f * u) + _t0 * (3f * u2 - 4f * u + 1f) + P1 * (-6f * u2 + 6f * u) + _t1 * (3f * u2 - 2f * u);
	}

	/// <summary>
	/// Puts target at t along the curve. With rotate, it also turns to face along the curve; the
	/// mask keeps only the heading's components it names (zero drops one), so a turn can be kept
	/// to some axes.
	/// </summary>
	public void LerpTransform(float t, Transform target, Vector3 rotationMask, bool rotate)
	{
		float u = IsNormalized ? ParameterAtLength(Mathf.Clamp01(t) * ApproximateArcLength) : Mathf.Clamp01(t);
		target.position = GetPoint(u);
		if (rotate)
		{
			Vector3 heading = Vector3.Scale(GetTangent(u), rotationMask);
			if (heading.sqrMagnitude > 0f)
			{
				target.rotation = Quaternion.LookRotation(heading);
			}
		}
	}

	private float ParameterAtLength(float length)
	{
		for (int i = 1; i <= Samples; i++)
		{
			if (_lengths[i] >= length)
			{
				float piece = _lengths[i] - _lengths[i - 1];
				float share = piece > 0f ? (length - _lengths[i - 1]) / piece : 0f;
				return (i - 1 + share) / Samples;
			}
		}
		return 1f;
	}
}
