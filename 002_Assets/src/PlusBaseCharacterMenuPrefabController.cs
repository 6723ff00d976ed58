/*
 * Shows a character's icon and its HP, attack and defense, each with a bonus value beside it.
 * Start creates the icon from a prefab. Set and Reset run as coroutines that wait one frame at a
 * time until that icon exists, so they can be called before Start has run.
 */
using System.Collections;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PlusBaseCharacterMenuPrefabController : MonoBehaviour {
	//--------------------------------------------------
	//変数
	//--------------------------------------------------
	public Transform         CharacterIconParent;
	public GameObject        CharacterIconPrefab;
	public Text              HpText;
	public Text              PlusHpText;
	public Text              AttackText;
	public Text              PlusAttackText;
	public Text              DefenseText;
	public Text              PlusDefenseText;

	private CharacterIconController _characterIconController;

	//--------------------------------------------------
	//初期化
	//--------------------------------------------------
	private void Start()
	{
		//アイコン生成
		var obj = Instantiate(CharacterIconPrefab);
		// Passing false keeps the prefab's local layout under the parent instead of preserving its
		// world position.
		obj.transform.SetParent(CharacterIconParent, false);
		_characterIconController = obj.GetComponent<CharacterIconController>();
	}

	public void Set(UserEquipCharacterDto data)
	{
		StartCoroutine(SetCoroutine(data));
	}

	private IEnumerator SetCoroutine(UserEquipCharacterDto data)
	{
		while (_characterIconController == null)
		{
			yield return null;
		}
		//Icon更新
		_characterIconController.Set(data);

		//ステータス表示変更
		HpText.text = data.HitPoint.ToString();
		// Bonus text is hidden at 0 and turns yellow once it reaches the master's maximum; with
		// MaxPlusHp 10, a bonus of 10 shows a yellow +10 and a bonus of 9 shows a plain +9.
		if(data.PlusHitPoint == 0)
		{
			PlusHpText.text = string.Empty;
		}
		else
		{
			//MAX時文字色
			PlusHpText.text = data.PlusHitPoint >= data.CharacterMasterDto.MaxPlusHp
				                  ? $"<color=yellow>+{data.PlusHitPoint}</color>"
				                  : $"+{data.PlusHitPoint}";
		}
		AttackText.text = data.AttackPower.ToString();
		// Attack and defense follow the same rule as HP, each against its own maximum.
		if(data.PlusAttack == 0)
		{
			PlusAttackText.text = string.Empty;
		}
		else
		{
			//MAX時文字色
			PlusAttackText.text = data.PlusAttack >= data.CharacterMasterDto.MaxPlusAttack
				                      ? $"<color=yellow>+{data.PlusAttack}</color>"
				                      : $"+{data.PlusAttack}";
		}
		DefenseText.text = data.Defense.ToString();
		if(data.PlusDefense == 0)
		{
			PlusDefenseText.text = string.Empty;
		}
		else
		{
			//MAX時文字色
			PlusDefenseText.text = data.PlusDefense >= data.CharacterMasterDto.MaxPlusDefense
				                       ? $"<color=yellow>+{data.PlusDefense}</color>"
				                       : $"+{data.PlusDefense}";
		}
	}

	/// <summary>
	/// Blanks the icon and all six labels, again waiting for the icon to exist first.
	/// </summary>
	public void Reset()
	{
		StartCoroutine(ResetCoroutine());
	}
	
	private IEnumerator ResetCoroutine()
	{
		while(_characterIconController == null)
		{
			yield return null;
		}

		_characterIconController.Set(null);
		//ステータス表示変更
		HpText.text =
		PlusHpText.text =
		AttackText.text =
		PlusAttackText.text =
		DefenseText.text =
		PlusDefenseText.text = string.Empty;
	}
}
