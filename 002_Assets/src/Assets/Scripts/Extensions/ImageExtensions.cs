/*
 * Sizes a UI Image to its sprite's pixel rectangle, optionally scaled, and moves the RectTransform
 * pivot onto the sprite's own pivot, so the artwork stays anchored at that point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Extensions
{
	public static class ImageExtensions
	{
		/// <summary>
		/// キャラクターのフルイメージ適用
		/// </summary>
		/// <param name="image">対象のイメージ</param>
		/// <param name="sprite">キャラクターのスプライト</param>
		/// <param name="magnification">X, Y倍率</param>
		public static void SetCharacterFullImage(this Image image, Sprite sprite, float? magnification = null)
		{
			// 対象がない場合終了
			if (image == null || sprite == null)
				return;
			
			image.sprite = sprite;
			
			float rectWidth = sprite.rect.width;
			float rectHeight = sprite.rect.height;
			
			var sizeDelta = (magnification != null)
								? new Vector2(rectWidth * magnification.Value, rectHeight * magnification.Value)
								: new Vector2(rectWidth, rectHeight);
			
			// The sprite pivot is in pixels and the RectTransform wants 0 to 1, so each axis is
			// divided by the rect size: pivot (128, 0) on a 256×512 rect gives (0.5, 0).
			var pivot = new Vector2(sprite.pivot.x / rectWidth, sprite.pivot.y / rectHeight);
			image.rectTransform.pivot = pivot;
			// Equal anchors make sizeDelta the absolute size of the rect.
			image.rectTransform.anchorMax = image.rectTransform.anchorMin;
			image.rectTransform.sizeDelta = sizeDelta;
			image.SetAllDirty();
			image.enabled = true;
		}
	}
}
