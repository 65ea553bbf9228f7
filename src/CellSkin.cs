/*
 * Swaps a renderer's shared material to the indexed skin; an out-of-range index or missing
 * reference leaves it unchanged.
 */
using UnityEngine;

namespace Ixrito.CellEngine {
	public class CellSkin : MonoBehaviour {

		[SerializeField]
		private Material[] _skins;
		[SerializeField]
		private Renderer _renderer;

		public void SetSkin(int skin) {
			if (_renderer != null && _skins != null) {
				if (skin >= 0 && skin < _skins.Length) {
					_renderer.sharedMaterial = _skins[skin];
				}
			}
		}
	}
}
