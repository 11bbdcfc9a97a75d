/*
 * Keeps a list of distinct string reservations and drives a GameplayToggle from it: after each
 * change it performs ActionOnReserved while any reservation exists and ActionOnUnreserved once
 * none remain. A duplicate Reserve or an unknown Unreserve returns false and performs nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class GameplayToggleReservationManager : MonoBehaviour
	{
		public GameplayToggle.Action ActionOnUnreserved = GameplayToggle.Action.Disable;
		public GameplayToggle.Action ActionOnReserved = GameplayToggle.Action.Enable;
		public GameplayToggle GameplayToggle;
		public List<string> CurrentReservations = new List<string>();
		public bool PerformActionInitially;

		public bool HasReservations => CurrentReservations.Count > 0;

		public GameplayToggle.Action ActionOnCurrent => HasReservations ? ActionOnReserved : ActionOnUnreserved;

		private void Awake()
		{
			if (PerformActionInitially)
				GameplayToggle.Perform(ActionOnCurrent);
		}

		public bool Reserve(string reservation)
		{
			// Duplicates are rejected, so one Unreserve always undoes one Reserve; Reserve("a"),
			// Reserve("b"), Unreserve("a") still leaves ActionOnReserved current.
			if (CurrentReservations.Contains(reservation))
				return false;
			CurrentReservations.Add(reservation);
			// The action is performed on every successful change; Enable and Disable go through
			// Set and ignore repeats, but a Toggle action would flip again on each call.
			GameplayToggle.Perform(ActionOnCurrent);
			return true;
		}

		public bool Unreserve(string reservation)
		{
			if (!CurrentReservations.Remove(reservation))
				return false;
			GameplayToggle.Perform(ActionOnCurrent);
			return true;
		}

		public bool SetReservation(string reservation, bool reserve)
		{
			return reserve ? Reserve(reservation) : Unreserve(reservation);
		}
	}
}
