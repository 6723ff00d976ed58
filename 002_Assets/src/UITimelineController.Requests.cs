/*
 * Requests timeline pages, team or personal, and wires the post button. Both request methods start
 * the loading display and build the URL as _apiUrl followed by _currentPage. ApiRequest resets the
 * entry list of the chosen kind first, while PagingRequestApi keeps it and uses the paging
 * handlers.
 */
using Burst.Shared.Dto.Timeline;
using UniRx;

public partial class UITimelineController
{
    private void Start()
    {
        Button.OnClickAsObservable().Subscribe(OnClickPost, OnErrorPost).AddTo(this);
    }

    /// <summary>
    /// 表示中のページのタイムラインを取得する（チームか個人かはシーンのパラメータで決まる）
    /// </summary>
    private void ApiRequest()
    {
        GlobalNavigatorController.Instance.StartLoading();
        // The team branch needs both scene parameters and IsTeam; with no parameters the personal
        // timeline is requested even when IsTeam is true.
        if (GlobalObject.Instance.TimelineSceneParams != null && IsTeam)
        {
            InitTeamEntryList();
            ObservableAPI.GetApiAsync<TeamTimelineDto>(_apiUrl + _currentPage)
                .Subscribe(OnApiSuccessTeam, OnFailTeam)
                .AddTo(this);
        }
        else
        {
            InitEntryList();
            ObservableAPI.GetApiAsync<UserTimelineDto>(_apiUrl + _currentPage)
                .Subscribe(OnApiSuccess, OnFail)
                .AddTo(this);
        }
    }

    /// <summary>
    /// まだ取得していないページを取得する
    /// </summary>
    private void PagingRequestApi()
    {
        GlobalNavigatorController.Instance.StartLoading();
        if (IsTeam)
        {
            ObservableAPI.GetApiAsync<TeamTimelineDto>(_apiUrl + _currentPage)
                .Subscribe(OnPagingSuccessTeam, OnPagingFailTeam)
                .AddTo(this);
        }
        else
        {
            ObservableAPI.GetApiAsync<UserTimelineDto>(_apiUrl + _currentPage)
                .Subscribe(OnPagingSuccess, OnPagingFail)
                .AddTo(this);
        }
    }
}
