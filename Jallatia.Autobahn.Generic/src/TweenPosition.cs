/*
 * Each frame, the transform property chosen by Type is read as a Vector3 and stepped toward Target
 * by the Behaviour rule, then written back. Awake can first set that property to StartOverride.
 * Rotations pass through Euler angles in degrees. Get and Set must agree on Type, and Set rejects
 * Scale, so that Type throws on the first write.
 */
using System;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class TweenPosition : MonoBehaviour
	{
		public float Speed = 1;
		public Vector3 Target;
		public bool OverrideStart;
		public Vector3 StartOverride;
		public TweenBehaviour Behaviour;
		public TweenType Type;

		void Awake()
		{
			if (OverrideStart)
				Set(StartOverride);
		}
		
		private void Update()
		{
			var current = Get();
			// Move treats dist as units per second. Lerp and Slerp use it as the fraction of the
			// remaining gap covered this frame, for example Speed 2 at 0.016 s gives 3.2%, so they
			// slow down near Target.
			float dist = Speed * Time.deltaTime;
			Vector3 dst = Behaviour switch
			{
				TweenBehaviour.Move => Vector3.MoveTowards(current, Target, dist),
				TweenBehaviour.Lerp => Vector3.Lerp(current, Target, dist),
				TweenBehaviour.Slerp => Vector3.Slerp(current, Target, dist),
				_ => throw new ArgumentOutOfRangeException()
			};
			
			Set(dst);
		}

		private Vector3 Get()
		{
			var tr = transform;
			return Type switch
			{
				TweenType.Position => tr.position,
				TweenType.LocalPosition => tr.localPosition,
				TweenType.Scale => tr.lossyScale,
				TweenType.LocalScale => tr.localScale,
				TweenType.Rotation => tr.rotation.eulerAngles,
				TweenType.LocalRotation => tr.localRotation.eulerAngles,
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		
		private void Set(Vector3 dst)
		{
			var tr = transform;
			switch (Type)
			{
				case TweenType.Position: 
					tr.position = dst; 
					break;
				case TweenType.LocalPosition: 
					tr.localPosition = dst; 
					break;
				case TweenType.Scale: 
					throw new InvalidOperationException("Global scale setting is not supported.");
				case TweenType.LocalScale: 
					tr.localScale = dst; 
					break;
				case TweenType.Rotation: 
					tr.rotation = Quaternion.Euler(dst); 
					break;
				case TweenType.LocalRotation: 
					tr.localRotation = Quaternion.Euler(dst); 
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public enum TweenBehaviour
		{
			Move,
			Lerp,
			Slerp,
		}

		public enum TweenType
		{
			Position,
			LocalPosition,
			Scale,
			LocalScale,
			Rotation,
			LocalRotation,
		}
	}
}
