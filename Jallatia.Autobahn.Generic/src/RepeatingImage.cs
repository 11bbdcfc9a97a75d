/*
 * Keeps Image in tiled mode with pixelsPerUnitMultiplier set to the sprite's pixel height divided
 * by the rect height, recomputed every frame and, through ExecuteInEditMode, in the editor too.
 * For example, a 256-pixel-high sprite in a rect 128 units high gives 2.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jallatia.Autobahn.Generic
{
	[ExecuteInEditMode]
	public class RepeatingImage : UIBehaviour
	{
		public Image Image;

		private void Update()
		{
			if (!Image)
				return;
			var sprite = Image.sprite;
			var rTransform = Image.rectTransform;

			if (!sprite)
				return;

			var spritePixelHeight = sprite.rect.height;
			var rectHeight = rTransform.rect.height;

			var ppum = spritePixelHeight / rectHeight;

			Image.type = Image.Type.Tiled;
			Image.pixelsPerUnitMultiplier = ppum;
		}
	}
}
