/*
 * Shows one trophy category row. Set fills the title, completion rate and earned count from a
 * category record and keeps its category. A button click writes that category into the parent
 * trophy controller and asks it to open the detail view.
 */
using UnityEngine.UI;
using UnityEngine;
using Burst.Shared.Dto.Profile;
using static Burst.Shared.Common.AppCode;
using System;
using UniRx;
using System.Linq;

/// <summary>
/// トロフィーのカテゴリをセットするスクリプト.
/// </summary>
public class UITrophyCategoryPrefabController : MonoBehaviour
{
	public Button Button;
	public Text TitleText;
	public Slider RateSlider;
	public Text RateText;
	public Text CountText;
	public Image CompImage;

	/// <summary>
	/// Kept from Set so that the click handler knows which category to open. A click before Set
	/// sends the enum's default value.
	/// </summary>
	private TrophyCategory _category;

	private void Start()
	{
		this.Button.OnClickAsObservable().Subscribe(OnClickButton);
	}

	/// <summary>
	/// Set the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Set(TrophyCategoryDto data)
	{
		this._category = data.TrophyCategory;
		this.TitleText.text = _category.ToString();
		this.RateSlider.value = (float)data.CompRate;
		// Incomplete categories show their rate in yellow rich text, so a rate of 40 gives
		// "<color=yellow>40%</color>".
		this.RateText.text = string.Format(data.IsComp ? "{0}%" : "<color=yellow>{0}%</color>", data.CompRate);
		// Earned over total, so 3 earned out of 8 trophies gives "3/8".
		this.CountText.text = string.Format("{0}/{1}", data.UserTrophys.Count(x => x.IsGet), data.UserTrophys.Count());
		this.CompImage.enabled = data.IsComp;
	}

	/// <summary>
	/// カテゴリが押された時の処理
	/// </summary>
	private void OnClickButton(Unit unit)
	{
		var trophyController = GetComponentInParent<UITrophyController>();
		trophyController.Category = this._category;
		trophyController.ChangeDetail();
	}
}
