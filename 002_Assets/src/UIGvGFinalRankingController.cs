/*
 * Shows the top ten team ranking for one sanctuary from the previous GvG. Awake builds ten row
 * instances once. BeforeFadeInAction requests the ranking through the manager's ApiController, and
 * its success callback starts OnSuccess. OnSuccess fills the rows from
 * ApiController.TeamRankingDtos one per frame, ends the global loading indicator, then shows the
 * scroll view's canvas group. OnDisable sets that canvas group's alpha to zero, so on the next
 * visit the list stays invisible until the rows are filled again.
 */
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// GvGの『現在の覇権』情報を表示するクラスです
/// </summary>
public class UIGvGFinalRankingController : UIAbstractGvGTopController
{
    /// <summary>ランキングを表示する件数を保持します</summary>
    private const int RankingViewCount = 10;

    /// <summary>画面制御クラス</summary>
    public UIScrollViewController UIScrollViewController;

    /// <summary>配置領域を保持する</summary>
    public GameObject Content;

    /// <summary>ランキング表示用のプレハブ</summary>
    public GameObject GvGTeamRankingPrefab;

    /// <summary>現在の覇権の聖域</summary>
    public GvGSanctuaryType CurrentSanctuaryType;

    /// <summary>スクロール環境作成の為の設定コントローラリスト</summary>
    private readonly List<GvGTeamRankingPrefabController> _prefabControllers = new List<GvGTeamRankingPrefabController>();

    /// <summary>
    /// ランキング表示用のプレハブを生成する
    /// </summary>
    private void Awake()
    {
        // Rows are created once here and reused by every SetScrollItems call, in the same order as
        // under Content; SetParent with false keeps the prefab's local transform values instead of
        // its world position.
        for (int i = 0; i < RankingViewCount; i++)
        {
            var clone = Instantiate(GvGTeamRankingPrefab);
            clone.SetActive(true);
            clone.transform.SetParent(Content.transform, false);
            var prefabController = clone.GetComponent<GvGTeamRankingPrefabController>();
            _prefabControllers.Add(prefabController);
        }
    }

    public override string Title
    {
        // Uses the enum name of CurrentSanctuaryType and the row count, so changing
        // RankingViewCount also changes the title.
        get { return string.Format("{0} 占有中のTOP{1}", CurrentSanctuaryType, RankingViewCount); }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UIAbstractGvGTopController NextController
    {
        get
        {
            // This panel has no next panel; reading this property throws NotSupportedException.
            throw new System.NotSupportedException();
        }
    }

    public override UIAbstractGvGTopController PreviousController
    {
        get { return SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuSanctuarySituationController; }
    }

    public override UnityAction BackButtonAction
    {
        get { return () => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoBackPanel(this); }
    }

    public override UnityAction BeforeFadeInAction
    {
        get
        {
            return () =>
            {
                // The ranking is requested for the previous GvG, not the current one; the
                // sanctuary enum is sent as its integer value.
                var masterId = SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.PreviousGvGMasterDto.Id;
                var sanctuaryType = (int) CurrentSanctuaryType;
                RequestApi(masterId, sanctuaryType);
            };
        }
    }

    private void OnDisable()
    {
        this.UIScrollViewController.GetComponent<CanvasGroup>().alpha = 0.0f;
    }

    /// <summary>
    /// スクロール環境作成の為の設定
    /// </summary>
    public IEnumerator SetScrollItems(TeamRankingDto[] datas)
    {
        // Fills one row per frame; e.g. 7 entries set rows 0 to 6 and hide rows 7 to 9, taking ten
        // frames, and entries past the tenth are ignored.
        for (int i = 0; i < RankingViewCount; i++)
        {
            if (i < datas.Length)
            {
                _prefabControllers[i].gameObject.SetActive(true);
                _prefabControllers[i].Set(datas[i], false);
            }
            else
            {
                _prefabControllers[i].gameObject.SetActive(false);
            }
            yield return null;
        }
    }

    /// <summary>
    /// 戦場ごとの聖戦ランキングを請求する
    /// </summary>
    public void RequestApi(int gvgId, int sanctuaryType)
    {
        SingletonMonoBehaviour<UIGvGTopManager>.Instance.ApiController.OnLoadTotalRanking(gvgId, sanctuaryType, () =>
        {
            // The coroutine runs on this component, so this object must be active when the
            // callback fires for Unity to start it.
            StartCoroutine(OnSuccess());
        });
    }

    /// <summary>
    /// 戦場ごとの聖戦ランキングリスト取得成功
    /// </summary>
    public IEnumerator OnSuccess()
    {
        yield return StartCoroutine(SetScrollItems(SingletonMonoBehaviour<UIGvGTopManager>.Instance.ApiController.TeamRankingDtos));

        // Loading ends only after all rows are filled, and the canvas is shown last, after
        // OnDisable had set its alpha to zero.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        yield return StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(UIScrollViewController
            .GetComponent<CanvasGroup>()));
    }
}
