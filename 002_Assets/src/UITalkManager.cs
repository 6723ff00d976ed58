/*
 * Shows a chat thread with one other user as speech balloons and polls for new messages. OnSuccess
 * sets the page title from TargetTalk, adds the first batch and shows the scene. Update calls
 * Polling about every 15 seconds. New and older batches are added by separate methods. Both track
 * the message ID range shown so far in _oldestId and _latestId, where 0 means nothing has loaded
 * yet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.TalkList;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UITalkManager : SingletonMonoBehaviour<UITalkManager>
{
    private const float LoadingStartValue = 0.7f;
    public InputField InputField;
    public Button SendButton;
    public GameObject ChatBalloonParent;
    public Scrollbar Scrollbar;
    public GameObject OtherSpeechPrefab;
    public GameObject SelfSpeechPrefab;
    /// <summary>
    /// Static, so it is set before this scene loads; OtherSpeechPrefab balloons and the title read
    /// it.
    /// </summary>
    public static TalkDto TargetTalk;

    /// <summary>
    /// Smallest and largest message IDs added so far; 0 means none yet, so a real message ID of 0
    /// would not be tracked.
    /// </summary>
    private long _oldestId;
    private long _latestId;
    private float _pollingInterval = 15f;
    private float _intervalTime;
    private bool _completeLoading;
    private bool _isLoading;

    private IEnumerator OnSuccess(TalkListSpeechDto[] messages)
    {
        var globalNavigatorController = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
        var globalNavigatorSettings = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance;
        globalNavigatorSettings.PageTitle = $"{TargetTalk.Nickname}とのトーク";
        InstantiateNewChatBalloon(messages);
        yield return StartCoroutine(globalNavigatorController.ShowScene());
    }

    private void Update()
    {
        // Accumulates frame time; the timer resets only after Polling, so polls come roughly every
        // _pollingInterval seconds.
        _intervalTime += Time.deltaTime;
        if (_intervalTime < _pollingInterval)
        {
            return;
        }
        Polling();
        _intervalTime = 0;
    }

    public void OnClickSend()
    {
        if (string.IsNullOrEmpty(InputField.text))
        {
            return;
        }

        OnClickSendRequestApi();
    }

    private void InstantiateNewChatBalloon(TalkListSpeechDto message)
    {
        InstantiateNewChatBalloon(new[] { message });
    }

    /// <summary>
    /// 最新メッセージを付与します
    /// </summary>
    private void InstantiateNewChatBalloon(TalkListSpeechDto[] messages)
    {
        if (!messages.Any())
        {
            return;
        }
        // Ascending order lets each newer message become last in turn. Example: with _latestId 5
        // and IDs 4, 6, 7, ID 4 is created but not moved, then 6 and 7 each move to the end,
        // leaving _latestId at 7.
        foreach (var speech in messages.OrderBy(x => x.Id))
        {
            GameObject messageBalloon;
            InstantiateBalloon(speech, out messageBalloon);

            if ((_oldestId == 0) || (_oldestId > speech.Id))
            {
                _oldestId = speech.Id;
            }

            if ((_latestId != 0) && (_latestId >= speech.Id)) continue;

            _latestId = speech.Id;
            messageBalloon.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 過去メッセージを付与します
    /// </summary>  
    private void InstantiateOldChatBalloon(TalkListSpeechDto[] messages)
    {
        if (!messages.Any())
        {
            return;
        }
        // Descending order lets each older message become first in turn. Example: with _oldestId
        // 10 and IDs 9, 8, ID 9 goes first, then 8, giving the order 8, 9, 10.
        foreach (var speech in messages.OrderByDescending(x => x.Id))
        {
            GameObject messageBalloon;
            InstantiateBalloon(speech, out messageBalloon);
            if ((_oldestId != 0) && (_oldestId <= speech.Id)) continue;
            _oldestId = speech.Id;
            messageBalloon.transform.SetAsFirstSibling();
        }
    }

    private void InstantiateBalloon(TalkListSpeechDto message, out GameObject messageBalloon)
    {
        // A message whose SpeechUid equals the logged-in user's Uid uses the self prefab; every
        // other message uses the other-speaker prefab, which also takes TargetTalk.
        if(message.SpeechUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
        {
            messageBalloon = Instantiate(SelfSpeechPrefab);
            messageBalloon.transform.SetParent(ChatBalloonParent.transform, false);
            messageBalloon.GetComponent<SelfSpeechPrefabController>().SetMessage(message);
        }
        else
        {
            messageBalloon = Instantiate(OtherSpeechPrefab);
            messageBalloon.transform.SetParent(ChatBalloonParent.transform, false);
            messageBalloon.GetComponent<OtherSpeechPrefabController>().SetMessage(TargetTalk, message);
        }
    }
}
