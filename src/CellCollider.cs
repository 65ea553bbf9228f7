/*
 * Forwards 3D trigger enter and stay callbacks to subscribed actions, passing the other collider's
 * GameObject; with no subscriber the event is dropped.
 */
using UnityEngine;
using System;

namespace Ixrito.CellEngine {
	public class CellCollider : MonoBehaviour {
		public Action<GameObject> OnCellEnter;
		public Action<GameObject> OnCellStay;
		void OnTriggerEnter(Collider other) {
			if (OnCellEnter != null) {
				OnCellEnter(other.gameObject);
			}
		}
		void OnTriggerStay(Collider other) {
			if (OnCellStay != null) {
				OnCellStay(other.gameObject);
			}
		}
	}
}
