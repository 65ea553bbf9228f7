/*
 * Replaces a cell's visual shape with a prefab loaded from Resources by PrefabString and relays
 * that shape's trigger events. SetShape removes the previous shape and its event subscriptions
 * before building the new one. It then applies the requested skin if the prefab contains a
 * CellSkin.
 */
using UnityEngine;
using System;

namespace Ixrito.CellEngine {
	public class CellShape : MonoBehaviour {
		private GameObject _shapeObject;

		private CellCollider _shapeCollider;

		public string PrefabString;

		public GameObject ShapeObject {get{return _shapeObject;}}


		public Action<GameObject> CellEnter;
		public Action<GameObject> CellStay;
		public void SetShape(bool randomShape, int skin) {
			if (_shapeCollider != null) {
				_shapeCollider.OnCellEnter -= OnCellEnter;
				_shapeCollider.OnCellStay -= OnCellStay;
				_shapeCollider = null;
			}
			// The old shape is unparented before Destroy, which is deferred, so it stops counting
			// as this cell's child at once.
			if (_shapeObject != null) {
				_shapeObject.transform.parent = null;
				Destroy(_shapeObject);
				_shapeObject = null;
			}

			GameObject shapeObject;

			Vector3 initialScale = transform.localScale;
			// The parent's scale is reset while parenting so the prefab keeps its own scale as its
			// local scale; restoring it afterwards scales the shape with the cell.
			transform.localScale = Vector3.one;

			shapeObject = Instantiate(Resources.Load(PrefabString), transform.position, Quaternion.identity) as GameObject; 
			shapeObject.transform.parent = transform;

			transform.localScale = initialScale;
			
			_shapeObject = shapeObject;

			_shapeCollider = shapeObject.GetComponentInChildren<CellCollider>();
			
			_shapeCollider.OnCellEnter += OnCellEnter;
			_shapeCollider.OnCellStay += OnCellStay;

			CellSkin skinObject = shapeObject.GetComponentInChildren<CellSkin>();
			if (skinObject != null) {
				skinObject.SetSkin(skin);
			}
		}

		private void OnCellStay(GameObject other) {
			if (CellStay != null) {
				CellStay(other);
			}
		}
		private void OnCellEnter(GameObject other) {
			if (CellEnter != null) {
				CellEnter(other);
			}
		}
		public void DisableShape(bool disable) {
			_shapeObject.SetActive(!disable);
		}
	}
}
