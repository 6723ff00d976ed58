/*
 * Loads the second-round data and shows its screen. OnLoadSecondRoundData waits up to 10 s for the
 * request. Only when SecondRoundDto is set afterwards does it open the main controller, copy its
 * titles and back action, mark the manager ready and show the scene. Polling sends the held
 * revision and matching id with the same request and hands failures to OnSecondRoundFail.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.GvG;
using UniRx;

public partial class GvGSecondRoundApiController
{
    /// <summary>
    /// 本戦の情報を取得し、本戦画面を表示する
    /// </summary>
    public IEnumerator OnLoadSecondRoundData()
    {
        var parameter = new GvGSecondRoundParameter { GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId };
        // The coroutine resumes only after OnSuccess or OnFail has run, so the null check below
        // sees their effect.
        yield return ObservableAPI.PostApiAsync<GvGSecondRoundParameter, UserGvGSecondRoundDto>("api/GvGSecondRoundApi/Get", parameter)
            .Timeout(TimeSpan.FromSeconds(10))
            .StartAsCoroutine(OnSuccess, OnFail);

        // Without data (an error result or a failed request) the screen stays hidden; the notice
        // or the retry leads on from there.
        if (SecondRoundDto == null)
        {
            yield break;
        }

        var manager = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance;
        var controller = manager.MainController;
        controller.gameObject.SetActive(true);
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = controller.Title;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageSubTitle = controller.SubTitle;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SubscribedBackButtonAction = controller.BackButtonAction;
        manager.IsReady = true;
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    /// <summary>
    /// 本戦の情報の取得をやり直す
    /// </summary>
    private void OnLoad()
    {
        StartCoroutine(OnLoadSecondRoundData());
    }

    /// <summary>
    /// 持っている情報のリビジョンを添えて本戦の情報を取得し、変わっていれば表示し直す。失敗は次の取得に任せる
    /// </summary>
    public void Polling()
    {
        // Polling needs SecondRoundDto to be loaded already. SecondMatchingId is sent as 0 when
        // the team has none.
        var parameter = new GvGSecondRoundParameter
        {
            GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
            DataRivision = SecondRoundDto.DataRivision,
            SecondMatchingId = SecondRoundDto.SelfTeamGvGDto.SecondMatchingId ?? 0
        };
        ObservableAPI.PostApiAsync<GvGSecondRoundParameter, UserGvGSecondRoundDto>("api/GvGSecondRoundApi/Get", parameter)
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(OnLoad, OnSecondRoundFail);
    }
}
