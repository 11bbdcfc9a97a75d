/*
 * In Awake, activates at most one random child and gives every child the same random rotation and
 * scale. NothingChance is the probability that no child is shown. With UniformScale a single
 * factor is drawn from the x components of ScaleMin and ScaleMax; the uniform properties read x
 * and write all three components.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class RandomPrefab : MonoBehaviour
	{
		public float NothingChance = 0.1f;

		public Vector3 RotationMin = new Vector3(0f, 0f, 0f);
		public Vector3 RotationMax = new Vector3(0f, 360f, 0f);

		public Vector3 ScaleMin = new Vector3(0.5f, 0.5f, 0.5f);
		public Vector3 ScaleMax = new Vector3(1.5f, 1.5f, 1.5f);

		public bool UniformScale;

		public float UniformScaleMin
		{
			get => ScaleMin.x;
			set
			{
				ScaleMin.x = value;
				ScaleMin.y = value;
				ScaleMin.z = value;
			}
		}

		public float UniformScaleMax
		{
			get => ScaleMax.x;
			set
			{
				ScaleMax.x = value;
				ScaleMax.y = value;
				ScaleMax.z = value;
			}
		}

		private void Awake()
		{
			var childCount = transform.childCount;

			var selectedChildIndex = -1;
			// With NothingChance 0.1 about 90 percent of rolls pick a child; otherwise the index
			// stays at -1, which matches no child, so all are deactivated.
			if (Random.Range(0f, 1f) >= NothingChance)
				selectedChildIndex = Random.Range(0, childCount);

			var rotation = Quaternion.Euler(
				Random.Range(RotationMin.x, RotationMax.x),
				Random.Range(RotationMin.y, RotationMax.y),
				Random.Range(RotationMin.z, RotationMax.z)
			);

			Vector3 scale;
			if (UniformScale)
			{
				var rand = Random.Range(UniformScaleMin, UniformScaleMax);
				scale = new Vector3(rand, rand, rand);
			}
			else
			{
				scale = new Vector3(
					Random.Range(ScaleMin.x, ScaleMax.x),
					Random.Range(ScaleMin.y, ScaleMax.y),
					Random.Range(ScaleMin.z, ScaleMax.z)
				);
			}

			for (var index = 0; index < childCount; index++)
			{
				var child = transform.GetChild(index);
				// Unselected children are deactivated but still receive the rotation and scale
				// below.
				child.gameObject.SetActive(index == selectedChildIndex);

				var t = child.transform;
				// Rotation is set in world space while scale is local.
				t.rotation = rotation;
				t.localScale = scale;
			}
		}
	}
}
