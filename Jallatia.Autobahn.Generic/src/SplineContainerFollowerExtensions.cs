/*
 * Per-spline settings read by SplineFollower: speed overrides applied when positive, and an
 * optional look target once done.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class SplineContainerFollowerExtensions : MonoBehaviour
	{
		[CanBeNull] public Transform FinishedLookTarget;
		public float Speed;
		public float RotationSpeed;
	}
}
