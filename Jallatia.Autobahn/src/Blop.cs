/*
 * When anything enters this trigger, every Transform under Thing, Thing included, gets a Rigidbody
 * unless it already has one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Blop : MonoBehaviour {

	public GameObject Thing;

	void OnTriggerEnter(Collider other) {
		foreach(Transform subObj in Thing.GetComponentsInChildren<Transform>()) {
			if(!subObj.GetComponent<Rigidbody>())
				subObj.gameObject.AddComponent<Rigidbody>();
		}
	}
}
