/*
 * Fills one schedule card with a character icon, time range, character name and difficulty text,
 * and lets the player toggle a reminder for that event. Reminders live in
 * QuestSelectManager.EventPushData under EventKey, which comes from StageId and EventNo. Each
 * toggle updates that dictionary, saves the whole of it to PlayerPrefs under the key
 * EventScheduleController loads from, and recolours NotificationImage. SetData must run before
 * either button is used, since both click handlers read the DTOs it stores.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.QuestScene.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.UI;

public class EventSchedulePrefabController : MonoBehaviour
{
    public GameObject CharacterIconPrefab;
    public Transform ParenCharacterIcon;
    public Button SelfButton;
    public Button NotificationButton;
    public Text ScheduleTime;
    public Text QuestCharacterName;
    public Text DifficultyLabel;
    public Image NotificationImage;
    /// <summary>
    /// Grey tint for NotificationImage when no reminder is set for this event.
    /// </summary>
    private readonly Color32 _disabledColor = new Color32(150,150,150,255);

    private EventQuestScheduleDetailDto ScheduleDetailDto { get; set; }
    private QuestRebirthDetailDto RebirthDetailDto { get; set; }

    private int EventKey
    {
        get
        {
            // Hash of the (StageId, EventNo) pair, so the same pair always gives the same
            // dictionary key.
            return Tuple.Create(ScheduleDetailDto.StageId, ScheduleDetailDto.EventNo).GetHashCode();
        }
    }

    private bool NotificationFlg
    {
        get
        {
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.EventPushData.ContainsKey(EventKey);
        }
    }

    void Start()
    {
        // RebirthDetailDto is read at click time, so the click shows whatever SetData last stored.
        SelfButton.OnClickResistOverlapAction(() => RebirthDetailOverNoticeManager.Instance.Create(RebirthDetailDto));
        NotificationButton.OnClickResistOverlapAction(OnEventPushNotification, 1f);
    }

    public void SetData(EventQuestScheduleDetailDto dto)
    {
        ScheduleDetailDto = dto;
        RebirthDetailDto = dto.RebirthDetailDto;
        var charaIcon = (GameObject)Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        // The false argument drops world position, so the icon takes its place from
        // ParenCharacterIcon.
        charaIcon.transform.SetParent(ParenCharacterIcon, false);
        var iconController = charaIcon.GetComponent<CharacterIconController>();
        iconController.SetData(RebirthDetailDto.QuestCharacterId, RebirthDetailDto.QuestElementId);

        // An event starting and ending on the same calendar day shows month and day once, with
        // only the end time after the tilde. Otherwise both ends show month, day and time.
        ScheduleTime.text = ScheduleDetailDto.StartDate.Date == ScheduleDetailDto.EndDate.Date ?
            string.Format("{0} ～ {1}", ScheduleDetailDto.StartDate.ToString("MM/dd　HH：mm"), ScheduleDetailDto.EndDate.ToString("HH：mm")) :
            string.Format("{0} ～ {1}", ScheduleDetailDto.StartDate.ToString("MM/dd HH：mm"), ScheduleDetailDto.EndDate.ToString("MM/dd HH：mm"));

        QuestCharacterName.text = RebirthDetailDto.QuestCharacterName;
        DifficultyLabel.text = ScheduleDetailDto.QuestSubTitle;
        SetPushNotificationImage();
    }

    private void SetPushNotificationImage()
    {
        // Yellow when this event's key is in EventPushData, grey otherwise; it is called again
        // after each toggle.
        NotificationImage.color = NotificationFlg ? ClientConst.CommonYellowColor32 : _disabledColor;
    }

    private void OnEventPushNotification()
    {
        // Toggles the reminder: removes the entry if it exists, or stores the start time and quest
        // title under EventKey.
        if (NotificationFlg)
        {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.EventPushData.Remove(EventKey);
        }
        else
        {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.EventPushData[EventKey] = new EventQuestData { EventStartDateTime = ScheduleDetailDto.StartDate, QuestName = ScheduleDetailDto.QuestTitle };
        }

        // Writes the whole dictionary, including entries added from other cards, so the saved
        // state matches memory.
        PlayerPrefsExtensions.SetClass("115w+yJwgCz!?", SingletonMonoBehaviour<QuestSelectManager>.Instance.EventPushData);
        SetPushNotificationImage();
    }
}
