/*
 * Spreads this transform's children evenly over an arc of AvailableDeg on a circle of Radius in
 * the local XY plane each time Relayout is called, rotated by OffsetDeg.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class CircleLayouter : MonoBehaviour
	{
		public float Radius = 5f;
		public float AvailableDeg = 360f;
		public float OffsetDeg;

		public void Relayout()
		{
			var thisTransform = transform;
			if (!thisTransform) return;
			var childCount = thisTransform.childCount;
			// For example, 4 children over 360 degrees give π/2 radians per step; with no children
			// the loop below never runs.
			var degPerStep = AvailableDeg * Mathf.Deg2Rad / childCount;
			// Odd counts are shifted by half a step: 3 children over 360 degrees land at 60, 180
			// and 300 degrees.
			var offset = (childCount % 2 == 0 ? 0f : degPerStep * 0.5f) + OffsetDeg * Mathf.Deg2Rad;

			for (var i = 0; i < childCount; i++)
			{
				var pos = PosOf(i * degPerStep + offset);
				var child = thisTransform.GetChild(i);
				child.localPosition = pos;
			}
		}

		private Vector3 PosOf(float theta)
		{
			return new Vector3(Mathf.Cos(theta) * Radius, Mathf.Sin(theta) * Radius, 0f);
		}
	}
}
