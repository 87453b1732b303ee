using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameUiTests
	{
		[Fact]
		public void AHermiteCurveRunsFromTheFirstWaypointToTheSecond()
		{
			Transform from = new GameObject("A").transform;
			Transform to = new GameObject("B").transform;
			to.position = new Vector3(10f, 0f, 0f);
			HermiteCurve curve = new HermiteCurve(from, to) { IsNormalized = true };
			Transform mover = new GameObject("Mover").transform;

			curve.LerpTransform(0f, mover, Vector3.zero, false);
			Assert.True(Vector3.Distance(mover.position, from.position) < 0.001f);
			curve.LerpTransform(1f, mover, Vector3.zero, false);
			Assert.True(Vector3.Distance(mover.position, to.position) < 0.001f);
			Assert.True(curve.ApproximateArcLength >= 10f - 0.001f);
		}
	}
}
