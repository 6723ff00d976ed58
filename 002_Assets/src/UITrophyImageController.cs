/*
 * Swaps the image's sprite to one of six assigned sprites, picked by trophy grade and by whether
 * the trophy is earned.
 */
using UnityEngine;
using UnityEngine.UI;

using static Burst.Shared.Common.AppCode;

/// <summary>
/// トロフィーの画像を管理するスクリプト.
/// </summary>
public class UITrophyImageController : MonoBehaviour
{
	public Sprite TrophyBronzeOff;
	public Sprite TrophyBronzeOn;
	public Sprite TrophySilverOff;
	public Sprite TrophySilverOn;
	public Sprite TrophyGoldOff;
	public Sprite TrophyGoldOn;

	private Image _trophyImage;

	private void Awake()
	{
		// The Image is cached once here, and ChangeTrophyImage returns early when this object has
		// none.
		this._trophyImage = base.GetComponent<Image>();
	}

	public void ChangeTrophyImage(TrophyGrade type, bool getFlg)
	{
		if (this._trophyImage == false)
		{
			return;
		}

		// Grades outside these three cases leave the current sprite unchanged.
		switch (type)
		{
			case TrophyGrade.銅:
				this._trophyImage.sprite = getFlg ? this.TrophyBronzeOn : this.TrophyBronzeOff;
				break;

			case TrophyGrade.銀:
				this._trophyImage.sprite = getFlg ? this.TrophySilverOn : this.TrophySilverOff;
				break;

			case TrophyGrade.金:
				this._trophyImage.sprite = getFlg ? this.TrophyGoldOn : this.TrophyGoldOff;
				break;
		}
	}
}
