/*
 * Runs the story movie screen: Start calls GetStoryMovies, and each version row receives its movie
 * details together with this controller. Tapping a playable movie leads to PlayFullScreenMovie,
 * which first shows a data-usage warning. Only confirming it starts PlayMovieCoroutine, which
 * turns on loading and builds the video URL. For an unread movie it then sends the read request;
 * otherwise it waits 0.3 seconds, plays full screen and ends the loading.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Shop;
using Burst.Shared.Dto.StoryMovie;
using Prime31;
using UniRx;
using UnityEngine;

public partial class StoryMovieController : MonoBehaviour
{
    #region パブリック変数

    [SerializeField]
    public UIScrollViewController MovieListScrollViewController;
    [SerializeField]
    public GameObject MovieListPanel;
    [SerializeField]
    public GameObject MovieListPrefab;

    #endregion

    #region プライベート変数

    private StoryMovieVersionDto[] _storyMovieList;

    #endregion

    private void Start()
    {
        GetStoryMovies();
    }

    private void SetDataToScrollView(GameObject targetObj, StoryMovieVersionDto data, int index)
    {
        var controller = targetObj.GetComponentInChildren<MovieListPrefabController>();
        controller.Set(data.MovieDetails, this);
    }

    // 再生する
    public void PlayFullScreenMovie(MoviePrefabController targetController)
    {
        NoticeManager.Instance.CreateNotice("再生前のご注意",
            string.Join(Environment.NewLine,
            new[] {
                "アニメーション再生では",
                "大きなデータ通信量が発生します。",
                "遅延や通信制限を避けるために",
                "Wi-Fiに接続して再生する事を",
                "強く推奨します。",
                "端末のネットワーク状況をご確認下さい。"
            }), "再生", () => PlayMovie(targetController), "キャンセル", null);
    }

    private void PlayMovie(MoviePrefabController targetController)
    {
        StartCoroutine(PlayMovieCoroutine(targetController));
    }

    private IEnumerator PlayMovieCoroutine(MoviePrefabController targetController)
    {
        GlobalNavigatorController.Instance.StartLoading(false);
        // The path is '{VersionId}/{FileName}.mp4' before BuildVideoUrl, so VersionId 3 and
        // FileName op give 3/op.mp4.
        var moviewUrl = ClientSettings.BuildVideoUrl(string.Format("{0}/{1}.mp4", targetController.DetailDto.VersionId,
            targetController.DetailDto.FileName));

        // IsReadにします。
        if(!targetController.DetailDto.IsRead)
        {
            var parameter = new StoryMovieReadParameter
            {
                VersionId = targetController.DetailDto.VersionId,
                DetailId = targetController.DetailDto.DetailId
            };

            // In the unread branch the item and URL are handed to RequestReadApi rather than
            // played here.
            RequestReadApi(parameter, targetController, moviewUrl);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            PlayFullScreenMovieCoroutine(moviewUrl);
        }
    }

    private static void PlayFullScreenMovieCoroutine(string url)
    {
        // The loading started at the top of PlayMovieCoroutine is ended only after playMovie has
        // been called.
        EtceteraAndroid.playMovie(url, 0, true);
        GlobalNavigatorController.Instance.EndLoading();
    }

    #region イベントサブスク

    void OnGetStoryMoviesFailed(Exception ex)
    {
        // GetStoryMovies is passed as the retry action for a failed list request.
        ApiUtil.OnFail(ex, GetStoryMovies, false);
    }

    void OnContentChanged(int currentContent)
    {
        // Skips the subtitle update when the entry at currentContent is null.
        if (_storyMovieList[currentContent] == null)
        {
            return;
        }
        GlobalNavigatorController.Instance.SubTitleText.text = _storyMovieList[currentContent].Name;
    }

    static void IgnoreError(Exception ex)
    {
        // なんもしない
    }

    #endregion
}
