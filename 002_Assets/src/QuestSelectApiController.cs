/*
 * Holds the quest select data fetched from the server and the calls that fetch it. Each OnLoad
 * method issues an ObservableAPI GET and stores the result in a property that other controllers
 * read; for example, QuestSelectDto supplies the helper list. OnLoadQuest and OnLoadEventSchedule
 * show a loading overlay and run a callback after storing the result. Failures of these two calls
 * and of the sanctuary call go through OnFail, which passes a HomeScene action to ApiUtil.OnFail.
 * Banner failures are ignored.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UniRx;
using UnityEngine.Events;

public class QuestSelectApiController : MonoBehaviour
{
    public QuestSelectDto QuestSelectDto { get; private set; }
    public QuestFirstBannerDto FirstBannerDto { get; set; }
    public EventQuestScheduleDto EventScheduleDto { get; set; }
    public SanctuaryTopDto SanctuaryTop { get; private set; }

    /// <summary>クエスト種別ごとのクエスト選択APIのパス</summary>
    static readonly Dictionary<QuestType, string> QuestSelectPaths = new Dictionary<QuestType, string>
    {
        { QuestType.メイン, "api/QuestApi/GetMainQuest" },
        { QuestType.イベント, "api/QuestApi/GetEventQuest" },
        { QuestType.聖域, "api/QuestApi/GetSanctuaryQuest" },
    };

    /// <summary>
    /// Loads the quests of the given type, then runs action once QuestSelectDto holds them.
    /// </summary>
    public void OnLoadQuest(QuestType questType, UnityAction action)
    {
        // The loading overlay starts before the request, and the success handler ends it.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        ObservableAPI.GetApiAsync<QuestSelectDto>(QuestSelectPaths[questType])
            .Subscribe(dto =>
            {
                // The DTO is stored before the callback runs, so the action can read
                // QuestSelectDto. A null action is skipped.
                QuestSelectDto = dto;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                if (action != null) action();
            }, OnFail)
            .AddTo(this);
    }

    public void OnLoadEventBanner()
    {
        ObservableAPI.GetApiAsync<QuestFirstBannerDto>("api/QuestApi/GetFirstBanner")
            .Subscribe(OnLoadFirstBanner, OnLoadFirstBannerError)
            .AddTo(this);
    }

    public void OnLoadSactuary()
    {
        ObservableAPI.GetApiAsync<SanctuaryTopDto>("api/QuestApi/GetSanctuaryTop")
            .Subscribe(OnSuccessSactuary, OnFail)
            .AddTo(this);
    }

    public void OnLoadEventSchedule(UnityAction action)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
        ObservableAPI.GetApiAsync<EventQuestScheduleDto>("api/QuestApi/GetEventSchedule")
            .Subscribe(dto =>
            {
                // The schedule is stored before loading ends and before the optional callback
                // runs.
                EventScheduleDto = dto;
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                if (action != null) action();
            }, OnFail)
            .AddTo(this);
    }

    void OnSuccessSactuary(SanctuaryTopDto dto)
    {
        // Only the ended, out-of-hours and none codes are handled. Any other code leaves
        // SanctuaryTop unchanged.
        switch (dto.ErrorCode)
        {
            case BattleApiErrorCode.終了済み:
            case BattleApiErrorCode.時間外:
                // For ended or out-of-hours sanctuaries, SanctuaryTop is not set. The notice's
                // confirm action loads HomeScene.
                NoticeManager.Instance.CreateNoticeShort("聖域クエスト",
                    dto.ErrorMessage, "確認", () =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
                        "HomeScene"
                    );
                }, string.Empty, null);
                break;

            case BattleApiErrorCode.なし:
                // SanctuaryTop is stored only when the response carries no error code.
                SanctuaryTop = dto;
                break;
        }
    }

    void OnLoadFirstBanner(QuestFirstBannerDto dto)
    {
        this.FirstBannerDto = dto;
    }
    /// <summary>
    /// Banner errors are swallowed, so FirstBannerDto keeps its previous value, which is null if a
    /// banner never loaded.
    /// </summary>
    static void OnLoadFirstBannerError(Exception ex)
    {
    }

    static void OnFail(Exception ex)
    {
        // The action passed to ApiUtil.OnFail loads HomeScene.
        var onClick = new UnityAction(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"));
        ApiUtil.OnFail(ex, null, false, true, onClick, null);
    }
}
