/*
 * Fetches the story movie list and, on success, builds the horizontal scroll view from it, follows
 * page changes and reveals the scene. Playing a movie reports it as read to the server but plays
 * whatever the report's outcome.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.StoryMovie;
using UniRx;

public partial class StoryMovieController
{
    /// <summary>
    /// ストーリー動画の一覧を取得し、バージョン毎に並べる
    /// </summary>
    private void GetStoryMovies()
    {
        ObservableAPI.GetApiAsync<StoryMovieVersionDto[]>("api/StoryMovieApi/Get")
            .Subscribe(result =>
            {
                _storyMovieList = result;
                StartCoroutine(MovieListScrollViewController.CreateScrollView(_storyMovieList, MovieListPrefab, SetDataToScrollView, ScrollViewType.Horizontal));
                // This page subscription is made once per successful fetch and is disposed with
                // this component.
                MovieListScrollViewController.CurrentContent.Subscribe(OnContentChanged).AddTo(this);
                StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
            }, OnGetStoryMoviesFailed)
            .AddTo(this);
    }

    /// <summary>
    /// 見たことをサーバーへ伝えて再生する（伝えられなくても再生する）
    /// </summary>
    private void RequestReadApi(StoryMovieReadParameter parameter, MoviePrefabController targetController, string url)
    {
        ObservableAPI.PostApiAsync("api/StoryMovieApi/Read", parameter)
            .Subscribe(_ => targetController.DetailDto.IsRead = true, IgnoreError);

        // Playback starts right after the POST is sent, without waiting for it; IsRead is set only
        // if the server answers with success.
        PlayFullScreenMovieCoroutine(url);
    }
}
