/*
 * Drives a diamond gacha buy button. A click first checks the character box limit and then the
 * diamond balance, and asks the user to confirm. After that it posts an execute request for
 * ExecuteCount draws, and a success goes to GachaResultData.OnSuccess, which loads the result
 * scene. GachaMaster must be set before the first click (UIGachaManager assigns it after its
 * fetch). Start also loads an animated diamond from an asset bundle under DiamondParent, and
 * OnDestroy unloads that bundle.
 */
using System;
using System.Linq;
using Assets.Scripts.AssetBundles;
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

public partial class UIGachaBuyDiamondController : MonoBehaviour
{
    public GachaMasterDto GachaMaster { get; set; }
    public Transform DiamondParent;
    public Button Button;

    public int ExecuteCount;
    public bool IsRepeat;

    private AssetBundleStruct _assetBundleStruct;
    private string _executeId;

    private void Start()
    {
        Button.OnClickResistOverlapAction(OnClick, 0.5f);
        // Load errors are swallowed, so the button still works without the diamond art.
        AssetBundlePath.GetDiamondWithAnimationObservable(out _assetBundleStruct)
            .Subscribe(x => Instantiate(x).transform.SetParent(DiamondParent, false), ex => { });
    }

    /// <summary>
    /// A retry sends the same execute id, so the server can tell it from a new draw.
    /// </summary>
    private void ExecuteGacha()
    {
        var param = new GachaExecuteParameter
        {
            GachaType = GachaMaster.GachaType,
            OpenId = GachaMaster.OpenId,
            ExecuteCount = ExecuteCount,
            ExecuteId = _executeId
        };
        // On failure ApiUtil.OnFail gets ExecuteGacha as its retry, and the retry sends the same
        // _executeId.
        ObservableAPI.PostApiAsync<GachaExecuteParameter, GachaResultDto>("api/GachaApi/Execute", param)
            .Subscribe(GachaResultData.OnSuccess, ex => ApiUtil.OnFail(ex, ExecuteGacha));
    }

    public void OnClick()
    {
        // Total cost, for example UseNum 300 with ExecuteCount 10 costs 3000 diamonds.
        var useNum = GachaMaster.UseNum * ExecuteCount;

        // The box check comes first. Only a count above the maximum blocks the draw, so a box that
        // is exactly full can still draw.
        if (GlobalObject.Instance.UserEquipCharacters.Count() > GlobalObject.Instance.UserInfo.MaxCharacterCount)
        {
            CharacterOverNoticeManager.Instance.Create();
        }
        else if (GlobalObject.Instance.UserInfo.Diamond >= useNum)
        {
            // Each confirmed click gets a new id, while retries of that request keep it.
            _executeId = Guid.NewGuid().ToString();
            NoticeManager.Instance.CreateNoticeShort($"ダイヤガチャ{ExecuteCount}回", $"ダイヤ{useNum}個を消費して{Environment.NewLine}ガチャを引きますか？{Environment.NewLine}（ダイヤ所持数：<color=yellow>{GlobalObject.Instance.UserInfo.Diamond}</color>個）", "ガチャる", () => ExecuteGacha());
        }
        else
        {
            // On a shortfall the user is offered the shop, reached through the age verification
            // panel.
            NoticeManager.Instance.CreateNoticeShort("ダイヤ不足", $"ダイヤが不足しています。{Environment.NewLine}ダイヤ購入ショップへ移動しますか？{Environment.NewLine}（ダイヤ所持数：<color=yellow>{GlobalObject.Instance.UserInfo.Diamond}</color>個）"
                , "OK", () => GlobalNavigatorOverlayManager.Instance.SetActiveAgeVerificationPanel(true, "ShopScene"));
            gameObject.PlayVoiceAsync(Voice.申し訳ございませんがガチャに必要なダイヤが不足しています).Subscribe();
        }
    }

    private void OnDestroy()
    {
        // Releases the diamond bundle that Start loaded.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
