/*
 * Wraps a float that is clamped to 0..1 when converted from a float and turns back into a float
 * implicitly. Equality, hashing and ordering all use that stored value.
 */
using System;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	[Serializable]
	public struct percent : IComparable<percent>
	{
		[SerializeField]
		[Range(0f,1f)]
		private float _value;
		
		public static implicit operator float(percent p)
		{
			return p._value;
		}

		public static implicit operator percent(float f)
		{
			return new percent {_value = f < 0 ? 0 : f > 1 ? 1 : f};
		}
		
		public bool IsEmpty => _value == 0;
		public bool IsDone => _value == 1;

		/// <summary>
		/// Linear mapping, so 0.25 scaled to 10..30 gives 0.25 × 20 + 10 = 15.
		/// </summary>
		public float Scale(float min, float max)
		{
			float range = max - min;
			return _value * range + min;
		}

		/// <summary>
		/// The F format uses the culture's default decimal count, so 0.5 usually prints as 50.00%.
		/// </summary>
		public override string ToString()
		{
			return $"{_value*100:F}%";
		}

		public bool Equals(percent other)
		{
			return _value.Equals(other._value);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is percent && Equals((percent) obj);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public int CompareTo(percent other)
		{
			return _value.CompareTo(other._value);
		}
	}
}
