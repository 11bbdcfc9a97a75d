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
		private float _currentRateOverTime;

		void Update()
		{
			// A rate of exactly zero counts as unstarted and resets to StartRateOverTime.
			if (_currentRateOverTime == 0)
				_currentRateOverTime = StartRateOverTime;
			else
				_currentRateOverTime = MathF.Min(_currentRateOverTime + RateMultiplier * Time.deltaTime,
					EndRateOverTime);

			var emissionModule = ParticleSystem.emission;
			var curve = emissionModule.rateOverTime;
			curve.constant = _currentRateOverTime;
			// The emission module and curve are structs, so the curve is assigned back.
			emissionModule.rateOverTime = curve;
		}
	}
}
