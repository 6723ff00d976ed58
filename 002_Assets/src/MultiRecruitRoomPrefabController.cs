/*
 * Drives one member slot of the waiting room. OnJoin fills the slot with a member's name, arena
 * rank, stats and character icon and shows the join panel. OnRecruiting clears the icon and shows
 * the recruiting panel with the foreground on. The character icon is created lazily on first use
 * and reused after that. The bonus rate, display character and foreground flag are stored in
 * fields, and OnEnable refreshes the luck text.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;

public partial class MultiRecruitRoomPrefabController : MonoBehaviour
{
    public GameObject CharacterIconPrefab;

    public Transform ParentCharacterIcon;

    public GameObject JoinPanel;

    public GameObject RecruitingPanel;

    public GameObject ForeGround;

    public Text NickNameText;

    public Text ArenaRankText;

    public Text LuckText;

    public Text StatusText;

    CharacterIconController _characterIcon { get; set; }
    
    CharacterIconController CharacterIcon
    {
        // Unity's overloaded null check also treats a destroyed icon as null, so a new one would
        // be instantiated and cached.
        get
        {
            if (_characterIcon != null)
            {
                return _characterIcon;
            }

            var chara = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
            chara.transform.SetParent(ParentCharacterIcon, false);
            chara.transform.SetAsFirstSibling();
            _characterIcon = chara.GetComponent<CharacterIconController>();
            return _characterIcon;
        }
    }

    IDisposable _disposable = null;

    QuestBonusRateMasterDto _questBonusRateMaster = null;

    UserEquipCharacterDto _displayCharacterDto;

    bool _isForeGround;
    
    void SetData(RoomUserDto roomUser, QuestBonusRateMasterDto questBonusRateMaster, UserEquipCharacterDto displayCharacterDto, bool isForeGround, UnityAction longTapAction)
    {
        // These fields are stored before the null check, so they are updated even when the slot
        // has no user.
        _questBonusRateMaster = questBonusRateMaster;
        _displayCharacterDto = displayCharacterDto;
        _isForeGround = isForeGround;
        // Without a user, the icon is cleared and only the foreground is set; the labels keep
        // their previous text.
        if (roomUser == null)
        {
            CharacterIcon.SetNone();
            ForeGround.SetActive(isForeGround);
            return;
        }

        // Long tap is enabled only when a handler is supplied; a null action leaves the icon
        // without one.
        CharacterIcon.Set(displayCharacterDto, longTapAction != null, longTapAction == null ? null : new System.Action(longTapAction));
        CharacterIcon.DescriptionText.gameObject.SetActive(true);
        // The icon's description line shows the level-based text.
        CharacterIcon.DescriptionText.text = CharacterIcon.GetDescription(SortDisplay.Lv);

        NickNameText.text = roomUser.UserName;
        ArenaRankText.text = string.Format("Arena <color=white>{0}</color>", roomUser.ArenaRankName);

        // Each displayed stat is the base value plus its bonus; for example HitPoint 1000 and
        // PlusHitPoint 200 show as HP 1200.
        var hp = displayCharacterDto.HitPoint + displayCharacterDto.PlusHitPoint;
        var attack = displayCharacterDto.AttackPower + displayCharacterDto.PlusAttack;
        var defense = displayCharacterDto.Defense + displayCharacterDto.PlusDefense;
        StatusText.text = string.Format("HP <color=white>{0}</color>   攻 <color=white>{1}</color>   防 <color=white>{2}</color>", hp, attack, defense);
        SetLuckText();
        ForeGround.SetActive(isForeGround);
    }

    void OnEnable()
    {
        // The luck text is refreshed each time the slot is enabled, as well as after SetData.
        SetLuckText();
    }

    public void OnJoin(RoomUserDto roomUser, QuestBonusRateMasterDto questBonusRateMaster, UserEquipCharacterDto displayCharacterDto, bool isForeGround, UnityAction longTapAction)
    {
        SetData(roomUser, questBonusRateMaster, displayCharacterDto, isForeGround, longTapAction);
        JoinPanel.SetActive(true);
        RecruitingPanel.SetActive(false);
    }

    public void OnRecruiting()
    {
        CharacterIcon.SetNone();
        JoinPanel.SetActive(false);
        RecruitingPanel.SetActive(true);
        // A recruiting slot always shows the foreground, unlike joined slots, where it follows
        // isForeGround.
        ForeGround.gameObject.SetActive(true);
    }
}
