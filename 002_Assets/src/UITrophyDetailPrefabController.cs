/*
 * Fills one trophy row with its title, its reward item text, and either the earned date or an
 * unearned label. It also picks the grade sprite by grade and earned state.
 */
using UnityEngine;
using UnityEngine.UI;

using Burst.Shared.Dto.Profile;
using Assets.Scripts.Core.Utility;

/// <summary>
/// トロフィーの詳細をセットするスクリプト.
/// </summary>
public class UITrophyDetailPrefabController : MonoBehaviour
{
	public UITrophyImageController TrophyImage;
	public Text TitleLabel;
	public Text GiftLabel;
	public Text GetDateLabel;

	/// <summary>
	/// Set the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Set(UserTrophyDto data)
	{
		var trophy = data.TrophyMaster;

		this.TitleLabel.text = trophy.Title;

		if (!string.IsNullOrEmpty(trophy.ItemName))
		{
			this.GiftLabel.text  = string.Format("報酬：{0}", trophy.ItemName);
			this.GiftLabel.color = Color.white;
		}
		else
		{
			// With no item name the label shows a dash and keeps its existing color.
			this.GiftLabel.text = "報酬：-";
		}

		if (data.IsGet)
		{
			// A null GetDate prints the default DateTime. The format writes year, month, day and
			// time with Japanese unit words.
			this.GetDateLabel.text = data.GetDate.GetValueOrDefault().ToString("yyyy 年 MM 月 dd 日 HH:mm に獲得");
			this.GetDateLabel.color = Color.yellow;
		}
		else
		{
			this.GetDateLabel.text = "未獲得";
		}

		this.TrophyImage.ChangeTrophyImage(data.TrophyMaster.TrophyGrade, data.IsGet);
	}
}
