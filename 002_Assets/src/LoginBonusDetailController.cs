/*
 * Runs the login bonus detail screen. Create first gathers the received rewards into GetItemList:
 * the monthly pass, then continuous rewards, then elapsed-day rewards. It then writes the titles
 * and the days left to the next cumulative bonus. It loads asset bundles, fills the continuous
 * cells and the total cell, and after a second marks the Get icons. A tap on the screen either
 * closes it or runs ShowGetItemPopup. That coroutine shows each received reward in a confirm
 * popup, one at a time, then hides the screen and runs one queued home notice. OnEnable turns the
 * back key off; OnDisable turns it on and resets every cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Login;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Components.Common;
using UniRx.Triggers;

public partial class LoginBonusDetailController : MonoBehaviour
{
    public enum AnimatorParameter
    {
        IsShow,  // 表示
        IsHide,  // 消す
    }

    // アイテム獲得通知ポップアップで取得したアイテムをリストで保持したい。
    protected List<LoginBonusRewardDto> GetItemList { get; set; }


    public Text TitleText;
    public Text TotalTitleText;
    public List<LoginBonusItemPrefabController> Controllers;
    public Text TotalText;
    public LoginBonusItemPrefabController TotalController;
    public CanvasGroup CanvasGroup;
    public Animator Animator;

    protected void OnDisable()
    {
        // Unity's bool conversion skips the write when the singleton instance is missing or
        // destroyed.
        if (SingletonMonoBehaviour<GlobalSceneHistory>.Instance)
            SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;
        // Resetting the cells here lets the next Create start from empty cells that show only
        // loading images.
        Controllers.ForEach(x => x.Init());
        TotalController.Init();
    }

    protected void OnEnable()
    {
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
        CanvasGroup.alpha = 1.0f;
        Animator.SetTrigger(AnimatorParameter.IsShow.ToString());
    }

    protected void Start()
    {
        // Every tap on this object goes to OnClickScreen.
        gameObject.OnPointerClickAsObservable().Subscribe(OnClickScreen);
    }

    /// <summary>
    /// 獲得したアイテムを一つずつポップアップで見せる。全て閉じたら画面を消し、待っているホームの通知を一つ流す
    /// </summary>
    protected IEnumerator ShowGetItemPopup()
    {
        var manager = LoginBonusManager.Instance;
        // ToArray takes a snapshot of the received rewards before the loop yields across frames.
        foreach (var reward in GetItemList.Where(x => x.IsReceived).ToArray())
        {
            // Rewards with a description use the long popup, which has room for it.
            var confirm = string.IsNullOrEmpty(reward.Description) ? manager.ShortConfirmController : manager.LongConfirmController;
            LoginBonusRewardItemAssetBundle assetBundle = null;
            // The bundle is fetched before the popup is activated, so SetImage has it straight
            // away.
            yield return manager
                .GetLoginBonusRewardItemAssetBundleObservable(Tuple.Create(reward.Item.EquipCategory, reward.Item.ItemId))
                .StartAsCoroutine(x => assetBundle = x);
            // Activating runs the popup's OnEnable, which starts its show animation before the
            // contents are filled.
            confirm.gameObject.SetActive(true);
            confirm.Init();
            confirm.CreateText(reward);
            yield return StartCoroutine(confirm.SetImage(reward, assetBundle));
            // The popup's hide animation deactivates it once OK or back closes it.
            while (confirm.gameObject.activeSelf)
            {
                yield return null;
            }
        }

        // Runs once the last popup has closed. Only one queued home notice is popped, and any
        // others stay queued.
        Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
        if (0 < SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Count)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Pop()();
        }
    }

    /// <summary>
    /// 各要素作成
    /// </summary>
    public IEnumerator Create()
    {
        List<LoginBonusRewardDto> getItemList = new List<LoginBonusRewardDto>();
        // The monthly pass goes first in the list. Its ItemNum is also added to the user's
        // PaidDiamond at this point.
        if (LoginBonusManager.Instance.LoginBonusDto.MonthlyPassRewardDto != null && LoginBonusManager.Instance.LoginBonusDto.MonthlyPassRewardDto.IsReceived)
        {
            getItemList.Add(LoginBonusManager.Instance.LoginBonusDto.MonthlyPassRewardDto);
            getItemList.ForEach(x => SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond += x.Item.ItemNum);
        }

        foreach (var rewardDto in LoginBonusManager.Instance.LoginBonusDto.ContinuousRewardDtos.Where(x => x.IsReceived))
        {
            getItemList.Add(rewardDto);
        }
        foreach (var rewardDto in LoginBonusManager.Instance.LoginBonusDto.ElapsedDaysRewardDtos.Where(x => x.IsReceived))
        {
            getItemList.Add(rewardDto);
        }
        GetItemList = getItemList;
        var loginBonusDto = LoginBonusManager.Instance.LoginBonusDto;
        TitleText.text = string.Format("連続ログイン　{0}日目", loginBonusDto.CurrentLoginCount);
        TotalTitleText.text = string.Format("継続ボーナス {0} 日目", loginBonusDto.TotalLogin);
        // 累計報酬を受け取るまでの日数を計算(4日目を受け取るには今日で受け取って15日目でないといけない)
        var firstElapsedDto = loginBonusDto.ElapsedDaysRewardDtos.FirstOrDefault();
        // For example, a first elapsed reward with Count 15 and TotalLogin 11 gives 4, shown as
        // "あと 4 日". A negative result shows 0, and with no elapsed rewards the value is 0.
        var nextCount = firstElapsedDto != null ? firstElapsedDto.Count - loginBonusDto.TotalLogin : 0;
        TotalText.text = string.Format("次の継続ボーナスまで{0}あと {1} 日", System.Environment.NewLine, nextCount >= 0 ? nextCount : 0);
        // タイミングが悪いのか、合計額が表示されなかったりしたので1フレーム待機
        yield return null;
        // Every continuous cell is filled before the total cell is started.
        yield return StartCoroutine(SetContinuousList(loginBonusDto));
        // 最大累計報酬を先頭に入れておく(これはログインボーナスのプロパティ使うので引数には入れない)
        var bonusRewardDto = loginBonusDto.ElapsedDaysRewardDtos.FirstOrDefault();
        LoginBonusRewardItemAssetBundle itemAssetBundle = null;
        if (bonusRewardDto != null)
        {
            yield return LoginBonusManager.Instance
                .GetLoginBonusRewardItemAssetBundleObservable(
                    Tuple.Create(bonusRewardDto.Item.EquipCategory, bonusRewardDto.Item.ItemId))
                .StartAsCoroutine(x => itemAssetBundle = x);
            // Started without waiting, so SetTotal may still be running when ShowGetIcon begins.
            StartCoroutine(TotalController.SetTotal(bonusRewardDto, itemAssetBundle));
        }
        // table contentsスクロールから何かしらの力を加えないと止まるからココ
        // coroutine 書いていたら，画面固着。防止
        if (gameObject.activeInHierarchy)
            StartCoroutine(ShowGetIcon());
    }

    /// <summary>
    /// 連続報酬リスト作成
    /// </summary>
    protected virtual IEnumerator SetContinuousList(LoginBonusDto loginBonusDto)
    {
        // Sorting by Count puts day 1 in Controllers[0], day 2 in Controllers[1] and so on. There
        // must be at least as many controllers as continuous rewards.
        var contiDtos = loginBonusDto.ContinuousRewardDtos.OrderBy(x => x.Count).ToArray();
        // Distinct on the category and id tuple downloads each bundle once, even when several days
        // share the same item.
        var items = contiDtos.Select(x => Tuple.Create(x.Item.EquipCategory, x.Item.ItemId)).Distinct().ToArray();
        var assetBundleList = new List<LoginBonusRewardItemAssetBundle>();
        // 素材の配列作る前に全部ダウンロードしとくにゃう
        foreach (var tuple in items)
        {
            yield return LoginBonusManager.Instance
                .GetLoginBonusRewardItemAssetBundleObservable(tuple)
                .StartAsCoroutine(x => assetBundleList.Add(x));
        }

        for (var i = 0; i < contiDtos.Length; i++)
        {
            var reward = contiDtos[i];
            // Matches EquipId against the item's ItemId. With no match, null is passed on to
            // SetContinuous.
            var assetBundle = assetBundleList.FirstOrDefault(x => x.EquipCategory == reward.Item.EquipCategory &&
                                                                  x.EquipId == reward.Item.ItemId);
            Controllers[i].SetContinuous(reward.Count, reward.Item, reward.IsAlready, assetBundle);
        }
    }

    public IEnumerator ShowGetIcon()
    {
        yield return new WaitForSeconds(1);
        // The monthly pass has no cell on this screen, so it is skipped.
        foreach (var itemData in GetItemList.Where(x => x.BonusType != LoginBonusType.マンスリーパス))
        {
            if (itemData.BonusType == LoginBonusType.継続)
            {
                TotalController.Get(true);
            }
            else
            {
                // Count is used as a one-based day, so Count 3 lights Controllers[2].
                Controllers[itemData.Count - 1].Get(true);
            }
        }
    }

    // AnimationEventからきます
    protected void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    public void OnShowEnd()
    {
        //（非表示中 -> 表示中 に成ったら）
    }
    public void OnHideEnd()
    {
        //（表示中 -> 非表示中 に成ったら） 
        CanvasGroup.alpha = 0.0f;
        OnHideComplete();
    }

    private void OnButtonActive()
    {
    }

    private void OnButtonPassive()
    {
    }

    private void OnClickScreen(PointerEventData eventData)
    {
        // Taps are ignored until login bonus data exists.
        if (LoginBonusManager.Instance.LoginBonusDto == null)
            return;
        // With nothing received, a tap only starts the hide animation and runs one queued home
        // notice if there is one. Otherwise the popups run and the screen closes after the last
        // one.
        if(!GetItemList.Any(x => x.IsReceived))
        {
            if (0 < SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Count)
            {
                Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
                var popup = SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Pop();
                popup();
            }
            else
                Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
        }
        else
        {
            StartCoroutine(ShowGetItemPopup());
        }
    }
}
