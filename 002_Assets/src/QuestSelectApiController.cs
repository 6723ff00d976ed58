using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Net.Api;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.Events;

public class QuestSelectApiController : MonoBehaviour
{
    public QuestSelectDto QuestSelectDto { get; private set; }
    public QuestFirstBannerDto FirstBannerDto { get; set; }
    public EventQuestScheduleDto EventScheduleDto { get; set; }
    public SanctuaryTopDto SanctuaryTop { get; private set; }

    /// <summary>
    /// Only the listed codes are handled; any other ErrorCode leaves SanctuaryTop unchanged and
    /// shows nothing.
    /// </summary>
    void OnSuccessSactuary(SanctuaryTopDto dto)
    {
        switch (dto.ErrorCode)
        {
            case BattleApiErrorCode.BattleClose:
            case BattleApiErrorCode.AreaClose:
                // A closed battle or area shows a notice whose single button sends the player back
                // to the home scene.
                NoticeManager.Instance.CreateNoticeShort("聖域クエスト",
                    dto.ErrorMessage, "確認", () =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
                        "HomeScene"
                    );
                }, string.Empty, null);
                break;

            case BattleApiErrorCode.Success:
                SanctuaryTop = dto;
                break;
        }
    }

    void OnLoadFirstBanner(QuestFirstBannerDto dto)
    {
        this.FirstBannerDto = dto;
    }
    /// <summary>
    /// Banner load failures are ignored, so FirstBannerDto may stay null and readers must allow for
    /// that.
    /// </summary>
    static void OnLoadFirstBannerError(Exception ex)
    {
    }

    static void OnFail(Exception ex)
    {
        // Any general API failure offers a return to the home scene as its only way out.
        var onClick = new UnityAction(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene"));
        ApiUtil.OnFail(ex, null, false, true, onClick, null);
    }
}
