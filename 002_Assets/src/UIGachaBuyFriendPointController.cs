/*
 * Drives a friend point gacha button. Set sets it up for a single draw, and SetMulti sets it up
 * for as many as ten draws, limited by how many draws the user's friend points can pay for.
 * SetView writes the label and cost and greys out the button when it is unusable. A click checks
 * the character box limit and the point balance, asks for confirmation, and posts an execute
 * request for _count draws with a new execute id. A success goes to GachaResultData.OnSuccess. Set
 * or SetMulti must run before a click, because UseNum reads _gachaMaster.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Gacha;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class UIGachaBuyFriendPointController : MonoBehaviour
{
    public Button Button;
    public Text ButtonText;
    public Text UseNumText;
    public bool IsRepeat;
    public bool IsButtonEnable;
    private GachaMasterDto _gachaMaster;
    /// <summary>
    /// Cost per draw times the draw count, for example 100 × 10 = 1000 points.
    /// </summary>
    private int UseNum => _gachaMaster.UseNum * _count;
    private int _count;
    private string _executeId;

    private void Start()
    {
        Button.OnClickResistOverlapAction(OnClick, 0.5f);
    }

    public void Set(GachaMasterDto gachaMaster)
    {
        _gachaMaster = gachaMaster;
        var execCount = GetExecCount();
        _count = 1;
        // The single draw is enabled only if the points pay for at least one draw.
        IsButtonEnable = execCount >= 1;
        SetView();
    }

    public void SetMulti(GachaMasterDto gachaMaster)
    {
        _gachaMaster = gachaMaster;
        var execCount = GetExecCount();
        // With one or no draws affordable, the multi button still reads 10 but is disabled, for
        // example 150 points at 100 each gives execCount 1.
        if (execCount <= 1)
        {
            _count = 10;
            IsButtonEnable = false;
        }
        else
        {
            // Capped at ten, for example 450/100 gives 4 draws, while 2500/100 gives 25, which is
            // cut to 10.
            _count = execCount >= 10 ? 10 : execCount;
            IsButtonEnable = true;
        }
        SetView();
    }

    private int GetExecCount()
    {
        // Integer division drops the remainder, so 250 points at 100 each gives 2.
        return GlobalObject.Instance.UserInfo.GachaPoint / _gachaMaster.UseNum;
    }

    private void SetView()
    {
        if (!IsButtonEnable)
        {
            // Expects a CanvasGroup on the button's object and dims it to half opacity.
            Button.GetComponent<CanvasGroup>().alpha = 0.5f;
            Button.interactable = false;
        }
        if (IsRepeat)
        {
            ButtonText.text = $"もう一度{_count}回ガチャる";
        }
        else
        {
            ButtonText.text = $"{_count}回{Environment.NewLine}ガチャる";
        }
        // The cost label is optional, and the button works without one.
        if (UseNumText != null)
        {
            UseNumText.text = $"{UseNum}フレンドポイント";
        }
    }

    /// <summary>
    /// Draws the friend point gacha _count times, then shows the result scene.
    /// </summary>
    private void ExecuteGacha()
    {
        var parameter = new GachaExecuteParameter { GachaType = _gachaMaster.GachaType, OpenId = _gachaMaster.OpenId, ExecuteCount = _count, ExecuteId = _executeId };
        ObservableAPI.PostApiAsync<GachaExecuteParameter, GachaResultDto>("api/GachaApi/Execute", parameter)
            .Subscribe(GachaResultData.OnSuccess, ex => ApiUtil.OnFail(ex, ExecuteGacha));
    }

    public void OnClick()
    {
        // The box limit is checked before the point balance, and only a count above the maximum
        // blocks the draw.
        if (GlobalObject.Instance.UserEquipCharacters.Count() > GlobalObject.Instance.UserInfo.MaxCharacterCount)
        {
            CharacterOverNoticeManager.Instance.Create();
        }
        else if (GlobalObject.Instance.UserInfo.GachaPoint < UseNum)
        {
            NoticeManager.Instance.CreateNoticeShort("フレンドポイント不足", $"フレンドポイントが不足しています。{Environment.NewLine}フレンドポイントを貯めましょう{Environment.NewLine}（現在のフレンドポイント：<color=yellow>{GlobalObject.Instance.UserInfo.GachaPoint}</color>pt）"
                , "OK", NoticeManager.Instance.OnClickCancel, string.Empty);
            gameObject.PlayVoiceAsync(Voice.申し訳ございませんがガチャに必要なフレンドポイントが不足しています).Subscribe();
        }
        else
        {
            // A new id is made per confirmed click, and ExecuteGacha reads it from the field.
            _executeId = Guid.NewGuid().ToString();
            NoticeManager.Instance.CreateNoticeShort($"フレンドガチャ{_count}回", $"フレンドポイント{UseNum}ptを消費して{Environment.NewLine}ガチャを引きますか？{Environment.NewLine}（現在のフレンドポイント：<color=yellow>{GlobalObject.Instance.UserInfo.GachaPoint}</color>pt）"
                , "ガチャる", () => ExecuteGacha());
        }
    }
}
