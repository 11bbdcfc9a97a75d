/*
 * Ramps a ParticleSystem's emission rateOverTime from StartRateOverTime toward EndRateOverTime at
 * RateMultiplier per second, capped at the end value.
 */
using System;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class IncreaseSpawnParticleOverTime : MonoBehaviour
	{
		public int StartRateOverTime;
		public int EndRateOverTime = 1;
		public float RateMultiplier;
		public ParticleSystem ParticleSystem;
		private float? _currentRateOverTime;

		void Update()
		{
			// No rate yet counts as unstarted and starts at StartRateOverTime.
			if (_currentRateOverTime == null)
				_currentRateOverTime = StartRateOverTime;
			else
				_currentRateOverTime = MathF.Min(_currentRateOverTime.Value + RateMultiplier * Time.deltaTime,
					EndRateOverTime);

			var emissionModule = ParticleSystem.emission;
			var curve = emissionModule.rateOverTime;
			curve.constant = _currentRateOverTime.Value;
			// rateOverTime is a MinMaxCurve struct, so the edited copy must be assigned back to
			// the emission module to take effect.
			emissionModule.rateOverTime = curve;
		}
	}
}
