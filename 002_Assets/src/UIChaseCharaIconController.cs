/*
 * UIChaseActionReadyGoController hides itself at start, and when its animation ends it hides again
 * and starts the chase countdown. UIChaseCharaIconController stands for one deck slot. In Awake it
 * takes its judge x from the slot and finds the player in that slot. InitCharaIcon decides whether
 * that player can take part. JudgeAnimation records a result at most once per chase, plays the
 * feedback, and counts the chase controller's pending icons down, ending the chase at zero.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class UIChaseActionReadyGoController : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the banner and hands over to the chase controller, which starts the timer and enables
    /// the tap button.
    /// </summary>
    private void OnAnimationEnd()
    {
        gameObject.SetActive(false);
        SingletonMonoBehaviour<UIChaseActionController>.Instance.AnimationChaseActionStart();
    }
}

public class UIChaseCharaIconController : MonoBehaviour
{
	public Animator SelfAnimator;

	public Image CharaImage;
	public Image ReadyImage;
	public Image JudgeImage;

	public Sprite BadSprite;
	public Sprite GoodSprite;
	public Sprite GreatSprite;

	public UIChaseOrderController OrderController;

	public DeckPosition DeckPosition;

	public float JudgePosition { get; set; }

	/// <summary>
	/// The slot x positions are 190 apart and match the 95-unit Bad range, so neighbouring judge
	/// windows meet but never overlap.
	/// </summary>
	readonly Dictionary<DeckPosition, float> JudgePositionDictionary = new Dictionary<DeckPosition, float> { 
	 { DeckPosition.Position1,-380 } ,
	 { DeckPosition.Position2,-190 } ,
	 { DeckPosition.Position3,0 } ,
	 { DeckPosition.Position4,190 } ,
	 { DeckPosition.Position5,380 } 
	};
 
	private AbstractCharacterController _chaseChara;
	/// <summary>
	/// True only while this icon is in play and not yet judged; this limits JudgeAnimation to one
	/// effect per chase.
	/// </summary>
	private bool _procFlg;

	void Awake()
	{
        // Any DeckPosition missing from the table makes this indexer throw.
        JudgePosition = JudgePositionDictionary[DeckPosition];

		_chaseChara = SingletonMonoBehaviour<BattleManager>.Instance.Players.FirstOrDefault(x => x.Character.DeckPosition == DeckPosition);

        Sprite charaSp;
        // An empty slot still looks up an icon, using id 0.
        int id = _chaseChara != null ? _chaseChara.Character.CharacterId : 0;
        if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(id, out charaSp))
        {
		}
		CharaImage.sprite = charaSp;
		CharaImage.enabled = true;
	}

	public bool InitCharaIcon()
	{
		if (_chaseChara == null)
		{
			return false;
		}

		// A player who is guarding, has the 麻痺 abnormal state, or is dead is grayed out and left
		// out of the chase.
		if (_chaseChara.IsGuard || _chaseChara.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺).HasValue || (_chaseChara.Character.IsAlive.Value == false))
		{
			CharaImage.color = Color.gray;
			_procFlg = false;
		}
		else
		{
			CharaImage.color = Color.white;
			_procFlg = true;
		}

		// In multiplayer quests the order controller has the final say, and its result can still
		// drop an icon that could otherwise act.
		if (_procFlg && SingletonMonoBehaviour<BattleDataHolder>.Instance.IsMultiQuest)
		{
            _procFlg = OrderController.SetMultiOderArea(DeckPosition);
		}

		// The ready marker shows only on icons that await a tap.
		ReadyImage.enabled = _procFlg;

		return _procFlg;
	}

	public void JudgeAnimation(BattleConst.ChaseActionResultType result)
	{
		// Grayed or already judged icons ignore further taps, so a repeat tap neither records a
		// result nor lowers the pending count.
		if (!_procFlg)
		{
			return;
		}

		ReadyImage.enabled = false;
		_procFlg = false;
		SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.SetChaseActionResult(DeckPosition, result);

		switch (result)
		{
			case BattleConst.ChaseActionResultType.Bad:
				JudgeImage.sprite = BadSprite;
				SelfAnimator.SetTrigger("BadTiming");
				SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionBadSe();
                // Both Bad and Good rule out a Perfect finish; only Great leaves it possible.
                SingletonMonoBehaviour<UIChaseActionController>.Instance.PerfectJudge = false;
				break;
			case BattleConst.ChaseActionResultType.Good:
				JudgeImage.sprite = GoodSprite;
				SelfAnimator.SetTrigger("GoodTiming");
				SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionGoodSe();
                SingletonMonoBehaviour<UIChaseActionController>.Instance.PerfectJudge = false;
				break;
			case BattleConst.ChaseActionResultType.Great:
				JudgeImage.sprite = GreatSprite;
				SelfAnimator.SetTrigger("GreatTiming");
				SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionGreatSe();
				break;
		}

		// When the last pending icon is judged, the chase ends without waiting for the timer.
		SingletonMonoBehaviour<UIChaseActionController>.Instance.ChaseCharaCount--;

		if (SingletonMonoBehaviour<UIChaseActionController>.Instance.ChaseCharaCount <= 0)
		{
			SingletonMonoBehaviour<UIChaseActionController>.Instance.ChaseActionEnd();
		}
	}

	/// <summary>
	/// The ready marker is cleared whenever the view is hidden.
	/// </summary>
	private void OnDisable()
	{
		ReadyImage.enabled = false;
	}
}
