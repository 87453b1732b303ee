/*
 * Holds the id-to-curve mappings that leaderboard setup looks up for each rival.
 */
using UnityEngine;

public class FauxLeaderboardMemberCurve : MonoBehaviour
{
	[System.Serializable]
	public struct CurveMapping
	{
		public string _id;
		public AnimationCurve _curveData;
	}
	public CurveMapping[] _curves;
}
