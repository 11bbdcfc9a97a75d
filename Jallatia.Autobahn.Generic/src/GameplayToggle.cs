/*
 * Flips configured Behaviours, Renderers and GameObjects and keeps an overall State that OnChanged
 * reports after each flip. Perform turns an Action into Toggle, Set or nothing; Awake runs
 * ActionInitial, and trigger enter and exit run the player actions when DetectPlayer finds a
 * matching component on the other collider. The player type is resolved from its name in Awake,
 * before any trigger callback uses it for PlayerComponent detection.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn.Generic
{
	/// <summary>
	/// This component is an universal way to toggle objects on, while CoreAPI's <see cref="IScene.ToggleGameObjectEvent" />
	/// is
	/// mainly meant
	/// for persistent world-state changes (e.g. opening a gate permanently)
	/// </summary>
	public class GameplayToggle : MonoBehaviour
	{
		/// <summary>
		/// <see cref="string" /> fully-qualified (including .NET runtime stuff) name
		/// for a <see cref="Type" /> for a Player player
		/// </summary>
		[SerializeField] private string _playerTypeName =
			"Jallatia.Autobahn.Player, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null";

		/// <summary>
		/// State is flipped alongside the listed objects but never written to them, so it only
		/// mirrors them if they start in a matching state.
		/// </summary>
		public bool State = true;
		public Behaviour[] Behaviours;
		public Renderer[] Renderers;
		public GameObject[] GameObjects;
		public Action ActionInitial;
		public Action ActionOnPlayerEnter;
		public Action ActionOnPlayerExit;
		public PlayerDetectionType PlayerDetection;
		[NonSerialized] public Type PlayerType;
		public ChangeEvent OnChanged;

		public void Toggle()
		{
			State = !State;
			// Each element is inverted from its own current value rather than set to State, so
			// objects that start opposite to each other stay opposite after every toggle.
			if (Behaviours != null)
				foreach (var behaviour in Behaviours)
					if (behaviour)
						behaviour.enabled = !behaviour.enabled;

			if (Renderers != null)
				foreach (var renderer in Renderers)
					if (renderer)
						renderer.enabled = !renderer.enabled;

			if (GameObjects != null)
				foreach (var gObj in GameObjects)
					if (gObj)
						gObj.SetActive(!gObj.activeSelf);

			OnChanged?.Invoke(State);
		}

		public void Set(bool state)
		{
			// Toggles only when the requested state differs, so repeated Enable or Disable calls
			// do nothing and OnChanged fires only on a real change.
			if (State != state)
				Toggle();
		}

		public void Perform(Action action)
		{
			switch (action)
			{
				case Action.Toggle:
					Toggle();
					break;
				case Action.Enable:
					Set(true);
					break;
				case Action.Disable:
					Set(false);
					break;
				case Action.Nothing:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void Awake()
		{
			// Type.GetType needs the assembly-qualified name to find a type outside this assembly;
			// a failed lookup only logs a warning and Awake carries on.
			PlayerType = Type.GetType(_playerTypeName);
			if (PlayerType == null)
				Debug.LogWarningFormat(
					"[GAMEPLAY TOGGLE] {1} Player type for {0} is null (player detection is {2})", _playerTypeName, this,
					PlayerDetection
				);

			// ActionInitial defaults to Nothing, the first enum member, so nothing changes on
			// Awake unless it is set.
			Perform(ActionInitial);
		}

		private void OnTriggerEnter(Collider other)
		{
			var detected = DetectPlayer(other);
			if (!detected)
				return;

			Debug.LogFormat("[GAMEPLAY TOGGLE] {0} entered gameplay toggle {1}", detected, this);

			Perform(ActionOnPlayerEnter);
		}

		private void OnTriggerExit(Collider other)
		{
			var detected = DetectPlayer(other);

			if (!detected)
				return;

			Debug.LogFormat("[GAMEPLAY TOGGLE] {0} exited gameplay toggle {1}", detected, this);

			Perform(ActionOnPlayerExit);
		}

		private Component DetectPlayer(Component other)
		{
			// None returns null, so trigger callbacks then never perform their actions; an
			// undefined enum value throws.
			return PlayerDetection switch
			{
				PlayerDetectionType.PlayerComponent => other.GetComponent(PlayerType),
				PlayerDetectionType.Camera => other.GetComponent<Camera>(),
				PlayerDetectionType.None => null,
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		public enum Action
		{
			Nothing,
			Toggle,
			Enable,
			Disable
		}

		public enum PlayerDetectionType
		{
			PlayerComponent,
			Camera,
			None
		}

		[Serializable]
		public class ChangeEvent : UnityEvent<bool>
		{
		}
	}
}
