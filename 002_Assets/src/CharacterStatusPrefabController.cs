/*
 * Shows a deck slot's character: name, level, luck, the three base stats with their bonus values,
 * and a row of rarity stars. Show and hide animations play through an Animator. Start caches the
 * three bonus blink components and builds one hidden star per Rarity name. Set, a coroutine, fills
 * the texts, collects the blinkers to run, waits until those stars exist, lights the stars and
 * then starts blinking. Each Set first stops the blinkers the previous Set started, so the list
 * holds only the current character's blinkers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Character;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatusPrefabController : MonoBehaviour
{
    public Text CharacterNameText;
    public Text LevelText;
    public Text LuckText;
    public Text HpText;
    public Text PlusHpText;
    private BlinkWithAlphaController _plusHpBlink;
    public Text AttackText;
    public Text PlusAttackText;
    private BlinkWithAlphaController _plusAttackBlink;
    public Text DefenseText;
    public Text PlusDefenseText;
    private BlinkWithAlphaController _plusDefenseBlink;

    public Animator Animator;

    public Transform RankPanel;
    public GameObject RankStarPrefab;

    private readonly List<GameObject> _rankStars = new List<GameObject>();

    /// <summary>
    /// Blinkers started by the latest Set; only bonuses that are nonzero and below their maximum
    /// are added.
    /// </summary>
    private readonly List<BlinkWithAlphaController> _blinkWithAlphaControllers = new List<BlinkWithAlphaController>();

    /// <summary>
    /// Stays 0 until Start has run; Set uses it to tell whether the stars are built.
    /// </summary>
    private int _rankCount;

    private enum AnimatorParameter
    {
        IsShow,
        IsHide
    }

    private void Start()
    {
        _plusHpBlink = PlusHpText.GetComponent<BlinkWithAlphaController>();
        _plusAttackBlink = PlusAttackText.GetComponent<BlinkWithAlphaController>();
        _plusDefenseBlink = PlusDefenseText.GetComponent<BlinkWithAlphaController>();

        // One star per name in Rarity, so five names would give five stars.
        _rankCount = Enum.GetNames(typeof(Rarity)).Length;

        for (var i = 0; i < _rankCount; i++)
        {
            var go = Instantiate(RankStarPrefab);
            go.transform.SetParent(RankPanel, false);
            go.SetActive(false);
            _rankStars.Add(go);
        }

        SetNone();
    }

    public IEnumerator Set(UserDeckDetailDto deckDetail)
    {
        // Runs before the null checks, so even an empty slot stops the previous character's
        // blinking.
        InitializeBeforeSet();

        if (deckDetail == null)
        {
            SetNone();
            yield break;
        }

        var data = deckDetail.UserEquipCharacter;

        if (data == null)
        {
            SetNone();
            yield break;
        }

        CharacterNameText.text = data.CharacterMasterDto.Name;

        // Below max this shows, for example, "30/50" with the "/50" greyed; at max it shows a
        // yellow MAX.
        LevelText.text = data.Level != data.MaxLevel ? string.Format("{0}<color=#969696FF>/{1}</color>", data.Level, data.MaxLevel) : "<color=yellow>MAX</color>";

        LuckText.text = CharacterUtil.GetLuckString(data.CharacterMasterDto.Rarity, data.PlusLuck, false);

        HpText.text = data.HitPoint.ToString();

        if (data.PlusHitPoint != 0)
        {
            PlusHpText.text = "+" + data.PlusHitPoint;
            PlusHpText.gameObject.SetActive(true);

            // A bonus at its maximum stays lit, while one below its maximum blinks.
            if (data.PlusHitPoint != data.CharacterMasterDto.MaxPlusHp)
            {
                _blinkWithAlphaControllers.Add(_plusHpBlink);
            }
        }
        else
        {
            PlusHpText.text = string.Empty;
            PlusHpText.gameObject.SetActive(false);
        }
        
        AttackText.text = data.AttackPower.ToString();

        if (data.PlusAttack != 0)
        {
            PlusAttackText.text = "+" + data.PlusAttack;
            PlusAttackText.gameObject.SetActive(true);

            if (data.PlusAttack != data.CharacterMasterDto.MaxPlusAttack)
            {
                _blinkWithAlphaControllers.Add(_plusAttackBlink);
            }
        }
        else
        {
            PlusAttackText.text = string.Empty;
            PlusAttackText.gameObject.SetActive(false);
        }

        DefenseText.text = data.Defense.ToString();

        if (data.PlusDefense != 0)
        {
            PlusDefenseText.text = "+"  + data.PlusDefense;
            PlusDefenseText.gameObject.SetActive(true);

            if (data.PlusDefense != data.CharacterMasterDto.MaxPlusDefense)
            {
                _blinkWithAlphaControllers.Add(_plusDefenseBlink);
            }
        }
        else
        {
            PlusDefenseText.text = string.Empty;
            PlusDefenseText.gameObject.SetActive(false);
        }

        // Set can be started before Start has built the stars. Waiting until _rankCount is set and
        // the list holds that many stars avoids indexing a partial list.
        while (_rankCount == 0 || _rankCount != _rankStars.Count)
        {
            yield return null;
        }

        _rankStars.ForEach(x => x.SetActive(false));

        // Rarity r lights indices r-1 down to 0, so rarity 3 lights the first three stars.
        for (var rank = data.CharacterMasterDto.Rarity; rank > 0; rank--)
        {
            _rankStars[rank - 1].SetActive(true);
        }

        _blinkWithAlphaControllers.ForEach(x => x.StartAnimation());
    }

    private void SetNone()
    {
        CharacterNameText.text = ClientConst.NoDataString;
        LevelText.text = ClientConst.NoDataString;
        LuckText.text = ClientConst.NoDataString;
        HpText.text = ClientConst.NoDataString;
        // Bonus texts are emptied, but their objects keep their current active state.
        PlusHpText.text = string.Empty;
        AttackText.text = ClientConst.NoDataString;
        PlusAttackText.text = string.Empty;
        DefenseText.text = ClientConst.NoDataString;
        PlusDefenseText.text = string.Empty;

        _rankStars.ForEach(x => x.SetActive(false));
    }

    public void OnShow()
    {
        // Resetting the opposite trigger keeps a pending hide from firing after the show; OnHide
        // does the reverse.
        Animator.SetTrigger(AnimatorParameter.IsShow.ToString());
        Animator.ResetTrigger(AnimatorParameter.IsHide.ToString());
    }

    public void OnHide()
    {
        // Only the name is cleared as the hide animation starts; the other texts keep their
        // values.
        CharacterNameText.text = string.Empty;

        Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
        Animator.ResetTrigger(AnimatorParameter.IsShow.ToString());
    }

    private void InitializeBeforeSet()
    {
        _blinkWithAlphaControllers.ForEach(x => x.StopAnimation());
        _blinkWithAlphaControllers.Clear();
    }
}
