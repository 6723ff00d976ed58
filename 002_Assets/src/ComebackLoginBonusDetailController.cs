/*
 * Builds and fills the scrollable list of a comeback login bonus. Instantiate must run first: it
 * creates one item prefab per continuous reward under the scroll content and loads an asset bundle
 * for each distinct reward item. SetContinuousList then sets the scrollbar from the row of the
 * lowest-count received reward, and hands each item controller its sorted reward and matching
 * bundle. OnOKButton either plays the received-items popup or hides the panel and runs the most
 * recently pushed home notice action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Login;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ComebackLoginBonusDetailController : LoginBonusDetailController
{
    #region Exposed to Inspector

    public Button OKButton;

    public UIScrollViewController UIScrollViewController;

    public GameObject ScrollViewContent;

    public Scrollbar Scrollbar;

    public GameObject LoginBonusItemPrefab;

    #endregion

    #region Private Field

    private readonly List<LoginBonusRewardItemAssetBundle> _assetBundleList = new List<LoginBonusRewardItemAssetBundle>();

    #endregion

    #region base class

    protected override IEnumerator SetContinuousList(LoginBonusDto loginBonusDto)
    {
        LoginBonusRewardDto[] contiDtos = loginBonusDto.ContinuousRewardDtos.OrderBy(x => x.Count).ToArray();

        // The row math below calls First on the received rewards, which throws unless at least one
        // continuous reward is marked received.
        GridLayoutGroup gridLayoutGroup = ScrollViewContent.GetComponent<GridLayoutGroup>();

        // int行分の内容  
        int totalRow = this.Controllers.Count % gridLayoutGroup.constraintCount == 0
            ? this.Controllers.Count / gridLayoutGroup.constraintCount
            : (this.Controllers.Count / gridLayoutGroup.constraintCount) + 1;

        // 行  
        int targetRow = contiDtos.First(x => x.IsReceived).Count % gridLayoutGroup.constraintCount == 0
            ? contiDtos.First(x => x.IsReceived).Count / gridLayoutGroup.constraintCount
            : (contiDtos.First(x => x.IsReceived).Count / gridLayoutGroup.constraintCount) + 1;

        //int 行あたりのスクロール量  
        float scrollValue = 1f / (totalRow - 3);

        // Valueの値（x行(int)を基準に表示（x行目（int）が上から2行目になるように））  
        float value = 1f - ((targetRow - 3 + 1) * scrollValue);
        // Both row counts use ceiling division by the grid's column count. For example, 10 items
        // in 2 columns give 5 rows and scrollValue 1/2. A first received count of 7 then gives row
        // 4, so value is 1 - 2 * 0.5 = 0. With exactly 3 rows, scrollValue is infinite, and a
        // target row of 2 gives NaN, which the next check turns into 1.
        if (value < 0)
        {
            value = 0;
        }

        if (value > 1 || float.IsNaN(value))
        {
            value = 1;
        }

        this.Scrollbar.value = value;

        for (int i = 0; i < contiDtos.Length; i++)
        {
            LoginBonusRewardItemAssetBundle assetBundle = _assetBundleList
                .FirstOrDefault(x => x.EquipCategory == contiDtos[i].Item.EquipCategory && x.EquipId == contiDtos[i].Item.ItemId);
            // The i-th sorted reward goes to the i-th created controller. assetBundle is null when
            // no loaded bundle matches the reward's category and id.
            this.Controllers[i].SetContinuous(contiDtos[i].Count, contiDtos[i].Item, contiDtos[i].IsAlready, assetBundle);
            yield return null;
        }
    }
    #endregion

    public IEnumerator Instantiate(LoginBonusDto loginBonusDto)
    {
        this.Controllers = new List<LoginBonusItemPrefabController>();

        // テーブルの数だけ表示  
        foreach (LoginBonusRewardDto row in loginBonusDto.ContinuousRewardDtos)
        {
            GameObject instance = (GameObject)Instantiate(LoginBonusItemPrefab, transform.position, Quaternion.identity);
            LoginBonusItemPrefabController controller = instance.GetComponentInChildren<LoginBonusItemPrefabController>();
            this.Controllers.Add(controller);
            instance.name = row.Count.ToString();
            instance.transform.SetParent(this.ScrollViewContent.transform, false);
            yield return null;
        }

        LoginBonusRewardDto[] contiDtos = loginBonusDto.ContinuousRewardDtos.OrderBy(x => x.Count).ToArray();

        // アイテムのアセットバンドルを取得.  
        Tuple<EquipCategory, int>[] items = contiDtos.Select(x => Tuple.Create(x.Item.EquipCategory, x.Item.ItemId)).Distinct().ToArray();
        // Tuple equality compares values, so Distinct loads one bundle per category and id pair
        // even when several rewards share it. Each load finishes before the next one starts.
        foreach (Tuple<EquipCategory, int> item in items)
        {
            yield return SingletonMonoBehaviour<LoginBonusManager>.Instance.GetLoginBonusRewardItemAssetBundleObservable(item)
                .StartAsCoroutine(x => this._assetBundleList.Add(x));
        }
    }

    #region Private Method

    private void OnOKButton(Unit _)
    {
        if (SingletonMonoBehaviour<LoginBonusManager>.Instance.LoginBonusDto == null)
        {
            return;
        }

        // 受け取った報酬がある場合
        if (GetItemList.Any(x => x.IsReceived))
        {
            // 演出開始.
            StartCoroutine(this.ShowGetItemPopup());
        }
        else
        {
            if (0 < SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Count)
            {
                Animator.SetTrigger(AnimatorParameter.IsHide.ToString());

                // HomeNoticeActions is popped, so the most recently pushed action runs first,
                // after the hide trigger has been set.
                UnityEngine.Events.UnityAction EndTask = SingletonMonoBehaviour<GlobalObject>.Instance.HomeNoticeActions.Pop();
                EndTask();
            }
            else
            {
                Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
            }
        }
    }
    #endregion
}
