/*
 * Schedules Android local notifications through EtceteraAndroid when the app goes to the
 * background, and cancels all of them when it returns or this component starts. On pause,
 * RegisterNotification runs three independent schedulers: action points becoming full, each stored
 * event quest's start, and the GvG entry deadline. Each scheduler skips any delay of 100 seconds
 * or less. Event quest data is read from PlayerPrefs, pruned of events that have already started,
 * and written back. Nothing is scheduled while GlobalObject is absent or in the tutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.QuestScene.Common;
using Assets.Scripts.Extensions;
using Prime31;
using UnityEngine;

/// <summary>
/// SingletonではないのはNotification設定の処理をアプリ初期化前のStartupに記載したいため
/// ここのStartやAwakeが呼ばれるのはアプリ初期化後
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
    /// <summary>
    /// Fixed notification IDs passed to the scheduler; event quest notifications use their
    /// dictionary keys as IDs instead.
    /// </summary>
    private enum NotificationCode
    {
        ApFull = 1,
        GvGEntry = 2,
    }

    private void Start()
    {
        // Keeps this object alive across scene loads so pause and resume events still reach it
        // after scene changes.
        DontDestroyOnLoad(gameObject);
        //以前に登録したものが残っていることがあるので削除する
        CancelNotification();
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        // Check that GlobalObject exists
        if (!SingletonMonoBehaviour<GlobalObject>.Instance)
        {
            return;
        }

        // イントロだったら抜ける
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            return;
        }

        if (pauseStatus)
        {
            //バックグラウンドに入る時
            //通知を飛ばすように登録する
            RegisterNotification();
        }
        else
        {
            //またアプリに戻ってきた時(通知をタップしてアプリに戻ってきた場合も含む)
            //登録してある通知を全て削除する
            CancelNotification();
        }
    }

    /// <summary>
    /// Each scheduler checks its own conditions and returns early, so one of them skipping does not
    /// stop the others.
    /// </summary>
    private static void RegisterNotification()
    {
        ActionPointFullNotification();
        EventQuestNotification();
        GvGPushNotification();
    }

    private static void ActionPointFullNotification()
    {
        // 通知設定を取得
        // 初期値は通知する
        var isActionPointFullNotificationEnabled = true;
        // Only a saved value can turn the notification off; the stored int is converted to a bool
        // with ToBool.
        if (PlayerPrefs.HasKey("mgbDKTLwVynK=dUa"))
        {
            isActionPointFullNotificationEnabled =
                PlayerPrefs.GetInt("mgbDKTLwVynK=dUa").ToBool();
        }
        if (!isActionPointFullNotificationEnabled)
        {
            return;
        }

        var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
        // Nullチェック。ログインしてないかもしれないから
        // 最大APだったら登録しない
        if (userInfo == null || userInfo.ActionPoint >= userInfo.MaxActionPoint)
        {
            return;
        }

        // こっから下はActionPointが最大ではなかった時

        var calcTimeSpan = SingletonMonoBehaviour<GlobalObject>.Instance.CalcHealActionPointTimeSpan();

        // 通知設定の時刻付近で改めて登録する
        // AP状態のハードMINが暫く取れなかった場合に通知設定の時刻よりもずっと前に呼ばれる
        if (calcTimeSpan.TotalSeconds < 100d)
        {
            return;
        }

        // Reached only with at least 100 seconds to wait; for example, 3600 seconds schedules the
        // AP-full notice one hour ahead under ID 1.
        SetScheduleNotification(calcTimeSpan, "APが全回復しました！", (int)NotificationCode.ApFull);
    }

    /// <summary>
    /// イベントクエスト開始の通知
    /// </summary>
    private static void EventQuestNotification()
    {
        // イベントクエスト通知を登録
        var eventQuestDictionary = PlayerPrefsExtensions.GetClass<Dictionary<int, EventQuestData>>("115w+yJwgCz!?");
        if (eventQuestDictionary == null || !eventQuestDictionary.Any())
        {
            return;
        }

        // Started events are collected here and removed after the loop, because removing entries
        // from a Dictionary while enumerating it would throw.
        var deleteKeyList = new List<int>();
        foreach (var eventQuestPair in eventQuestDictionary)
        {
            var key = eventQuestPair.Key;
            var eventQuestData = eventQuestPair.Value;
            // 通知する時刻が現在時刻を過ぎていた場合は削除
            if (eventQuestData.EventStartDateTime < SingletonMonoBehaviour<NtpDateTime>.Instance.Now)
            {
                if (!deleteKeyList.Contains(key))
                {
                    deleteKeyList.Add(key);
                }
                continue;
            }

            var calcTimeSpan = eventQuestData.CalcStartEventTimeSpan();
            // Events that start within 100 seconds are neither scheduled nor removed, so they stay
            // stored until their start time has passed.
            if (calcTimeSpan <= TimeSpan.FromSeconds(100d))
            {
                continue;
            }

            // The dictionary key doubles as the notification ID, and the quest name is placed in
            // the message text.
            SetScheduleNotification(calcTimeSpan, string.Format("【{0}】が開始されました！", eventQuestData.QuestName), key);
        }

        // 期限切れのイベントクエストを削除する
        foreach (var deleteKey in deleteKeyList)
        {
            eventQuestDictionary.Remove(deleteKey);
        }

        // The pruned dictionary is written back so that events which have already started are not
        // considered again.
        PlayerPrefsExtensions.SetClass("115w+yJwgCz!?", eventQuestDictionary);
    }


    /// <summary>
    /// GvG申請締め切り通知
    /// </summary>
    private static void GvGPushNotification()
    {
        // Unlike the other schedulers, this one checks Exists itself before it touches
        // GlobalObject.
        if (!SingletonMonoBehaviour<GlobalObject>.Exists)
            return;

        if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsGvGNotificationEnabled
            || SingletonMonoBehaviour<GlobalObject>.Instance.GvGNotice == null)
        {
            return;
        }

        var now = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        var remaining = SingletonMonoBehaviour<GlobalObject>.Instance.GvGNotice.NoticeDate - now;

        // A deadline that has already passed is clamped to zero, which the next check then
        // rejects.
        var calcTimeSpan = remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;

        // For example, a deadline 10 minutes away gives 600 seconds and is scheduled, while one 90
        // seconds away is skipped.
        if (calcTimeSpan <= TimeSpan.FromSeconds(100d))
        {
            return;
        }

        SetScheduleNotification(calcTimeSpan, "まもなく聖戦のエントリーが締め切りとなります", (int)NotificationCode.GvGEntry);
    }

    private static void SetScheduleNotification(TimeSpan timeSpan, string title, int notificationCode, string action = "")
    {
        // The seconds are converted to float and rounded up, so 150.2 seconds schedules the
        // notification at 151.
        var totalSeconds = Convert.ToSingle(timeSpan.TotalSeconds);
        var intTotalSeconds = Mathf.CeilToInt(totalSeconds);
        // The same title string fills all three text arguments, and the notification code is
        // passed as the last argument.
        EtceteraAndroid.scheduleNotification(intTotalSeconds, title, title, title, action, "small_icon", "large_icon", notificationCode);
    }

    private static void CancelNotification()
    {
        // Removes every scheduled notification, including ones left from earlier sessions, so each
        // start or resume begins with none pending.
        EtceteraAndroid.cancelAllNotifications();
    }
}
