/*
 * Moves the object along Spline as Progress grows by Speed per second, turning toward its travel
 * direction at RotationSpeed degrees per second. ChangeSpline swaps the path, resets Progress and
 * takes positive speed overrides from the spline's SplineContainerFollowerExtensions; once
 * Progress reports done, that component's FinishedLookTarget is faced instead.
 * ToggleWhileFollowing is set on while Progress is below 1 and off whenever there is no spline.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Splines;

namespace Jallatia.Autobahn.Generic
{
	public class SplineFollower : MonoBehaviour
	{
		[CanBeNull] public SplineContainer Spline;
		public float Speed = 0.1f;
		public float RotationSpeed = 1f;
		public percent Progress;

		public GameplayToggle ToggleWhileFollowing;

		private Quaternion _targetRotation;

		public void ChangeSpline([CanBeNull] SplineContainer spline, float transitionDuration = 0.3f)
		{
			Spline = spline;
			if (!spline)
				return;

			var followerExtensions = spline.GetComponent<SplineContainerFollowerExtensions>();
			// Zero or negative values leave the current speeds in place, so settings from an
			// earlier spline carry over.
			if (followerExtensions && followerExtensions.Speed > 0f)
				Speed = followerExtensions.Speed;
			if (followerExtensions && followerExtensions.RotationSpeed > 0f)
				RotationSpeed = followerExtensions.RotationSpeed;

			Progress = 0f;
		}

		private void Update()
		{
			if (!Spline)
			{
				if (ToggleWhileFollowing)
					ToggleWhileFollowing.Set(false);
				return;
			}

			Progress += Speed * Time.deltaTime;
			if (ToggleWhileFollowing)
				ToggleWhileFollowing.Set(Progress < 1f);

			var tr = transform;

			Vector3 currentPos = Spline.EvaluatePosition(Progress);

			var lookTarget = currentPos;
			if (Progress.IsDone)
			{
				var splineExtensions = Spline.GetComponent<SplineContainerFollowerExtensions>();
				if (splineExtensions && splineExtensions.FinishedLookTarget)
					lookTarget = splineExtensions.FinishedLookTarget.position;
			}

			// The direction runs from the previous position to the newly evaluated one, before the
			// position is written, so the object faces where it is going.
			var newDirection = lookTarget - tr.position;
			// When the object did not move, the last target rotation is kept instead of calling
			// LookRotation with a zero vector.
			if (!newDirection.Equals(Vector3.zero))
			{
				_targetRotation = Quaternion.LookRotation(newDirection);
			}

			var currentRot = Quaternion.RotateTowards(tr.rotation, _targetRotation,
				RotationSpeed * Time.deltaTime
			);

			tr.position = currentPos;
			tr.rotation = currentRot;
		}

		public void FastForward()
		{
			if (!Spline)
				return;
			// With both speeds at float.MaxValue, the next Update turns fully onto the target and
			// pushes Progress far past 1. They are not restored, and ChangeSpline only replaces
			// them with positive overrides.
			RotationSpeed = float.MaxValue;
			Speed = float.MaxValue;
		}
	}
}
