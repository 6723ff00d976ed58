/*
 * Holds the GvG top data plus the team and second-round rankings, each filled from an API
 * response. OnLoadTop stores the top DTO and records a GvG id in GlobalObject: the current one, or
 * the next one when none is running. It then shows the top screen. The three ranking loaders post
 * a request, store the returned array and then call completeAction. On failure, each ranking
 * loader gives ApiUtil.OnFail a closure that repeats the same call.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.GvG;
using UniRx;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// GvGトップ コントローラ
/// </summary>
public partial class GvGTopApiController : MonoBehaviour {

    /// <summary>
    /// These back the three public properties, which only get and set them.
    /// </summary>
    private GvGTopDto _gvGTopDto;
    private TeamRankingDto[] _teamRankingDtos;
    private SecondRoundRankingDto[] _secondRoundRankingDtos;

    /// <summary>
    /// GvG開催状況
    /// </summary>
    public GvGTopDto GvGTopDto {
        get { return _gvGTopDto; }
        set { _gvGTopDto = value; }
    }

    /// <summary>
    /// チームランキング
    /// </summary>
    public TeamRankingDto[] TeamRankingDtos {
        get { return _teamRankingDtos; }
        set { _teamRankingDtos = value; }
    }

    /// <summary>
    /// 聖獣戦ランキング
    /// </summary>
    public SecondRoundRankingDto[] SecondRoundRankingDtos {
        get { return _secondRoundRankingDtos; }
        set { _secondRoundRankingDtos = value; }
    }

    /// <summary>
    /// GVGトップ 受け取り処理
    /// </summary>
    /// <param name="dto">GVGトップ情報Dto</param>
    private void OnLoadTop(GvGTopDto dto) {
        this.GvGTopDto = dto;

        //GvG開催中でないなら、開催予定のGvGIDを格納する
        if (dto.GvGMasterDto != null) {
            SingletonMonoBehaviour<GlobalObject>.Instance.GvGId = dto.GvGMasterDto.Id;
        }
        else if (dto.NextGvGMasterDto != null) {
            SingletonMonoBehaviour<GlobalObject>.Instance.GvGId = dto.NextGvGMasterDto.Id;
        }

        //トップ画面へ
        SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnShowTop();
    }

    /// <summary>
    /// エラー時呼ばれるコールバック
    /// </summary>
    /// <param name="ex">例外</param>
    private void OnFail(System.Exception ex) {
        // OnLoad is handed to ApiUtil.OnFail as its callback.
        ApiUtil.OnFail(ex, OnLoad, false);
    }

    /// <summary>
    /// ランキング取得
    /// </summary>
    /// <param name="gvgId">GVG ID</param>
    public void OnLoadRanking(int gvgId, int rankingType, int sanctuaryType, UnityAction completeAction) {

        ObservableAPI.PostApiAsync<GvGRankingParameter, TeamRankingDto[]>("api/GvGTopApi/GetTeamRanking", new GvGRankingParameter { GvGId = gvgId, action = rankingType })
                .Subscribe(
                dto => {
                    this.TeamRankingDtos = dto;
                    // completeAction runs only after the property is set, so it can read the new
                    // TeamRankingDtos.
                    completeAction();
                },
                ex => {
                    ApiUtil.OnFail(ex, () => OnLoadRanking(gvgId, rankingType, sanctuaryType, completeAction), false);
                });
    }

    /// <summary>
    /// 聖獣戦ランキング取得
    /// </summary>
    /// <param name="gvgId">GVG ID</param>
    /// <param name="sanctuaryType">聖獣タイプ</param>
    public void OnLoadSecondRoundRanking(int gvgId, int sanctuaryType, UnityAction completeAction) {

        ObservableAPI.PostApiAsync<GvGSecondRoundRankingParameter, SecondRoundRankingDto[]>("api/GvGTopApi/GetSecondRoundRanking", new GvGSecondRoundRankingParameter { GvGId = gvgId, SanctuaryType = sanctuaryType })
                .Subscribe(
                dto => {
                    this.SecondRoundRankingDtos = dto;
                    // As with team rankings, the array is stored before completeAction runs.
                    completeAction();
                },
                ex => {
                    ApiUtil.OnFail(ex, () => OnLoadSecondRoundRanking(gvgId, sanctuaryType, completeAction), false);
                });
    }

    /// <summary>
    /// 総合ランキング取得
    /// </summary>
    /// <param name="gvgId">GVG ID</param>
    /// <param name="sanctuaryType">聖獣タイプ</param>
    public void OnLoadTotalRanking(int gvgId, int sanctuaryType, UnityAction completeAction) {

        // Uses the same endpoint and property as OnLoadRanking but fixes the ranking type to
        // RankingType.Second. Either call therefore overwrites the same TeamRankingDtos.
        ObservableAPI.PostApiAsync<GvGRankingParameter, TeamRankingDto[]>("api/GvGTopApi/GetTeamRanking", new GvGRankingParameter { GvGId = gvgId, action = (int)RankingType.Second })
                .Subscribe(
                dto => {
                    this.TeamRankingDtos = dto;
                    completeAction();
                },
                ex => {
                    ApiUtil.OnFail(ex, () => OnLoadTotalRanking(gvgId, sanctuaryType, completeAction), false);
                });
    }
}
