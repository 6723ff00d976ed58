/*
 * Base class for the panels shown under the GvG top screen: each panel supplies its title,
 * subtitle, next and previous panel, back action and an optional action run before fade-in.
 * SetDescriptionRemainTimeCoroutine is a shared static helper that reports the time left before
 * the second round starts.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class UIAbstractGvGTopController : MonoBehaviour
{
    /// <summary>
    /// シーン表示時に通信を開始したい場合はアクションを設定する
    /// </summary>
    public virtual UnityAction BeforeFadeInAction { get; set; }

    public void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    #region Utility method

    /// <summary>
    /// タイトル表示用文言
    /// </summary>
    public abstract string Title { get; }

    /// <summary>
    /// 表示用文言（サブ）
    /// </summary>
    public abstract string SubTitle { get; }

    /// <summary>
    /// 次の遷移先コントローラ
    /// </summary>
    public abstract UIAbstractGvGTopController NextController { get; }

    /// <summary>
    /// 前の遷移先コントローラ
    /// </summary>
    public abstract UIAbstractGvGTopController PreviousController { get; }

    /// <summary>
    /// 戻るボタンアクション
    /// </summary>
    public abstract UnityAction BackButtonAction { get; }

    #endregion

    /// <summary>
    /// 本戦開催前の残り時間：本戦パーティの設定締切を過ぎてから、本戦開始までの残り秒数を毎秒 onTick に渡し、
    /// 開始したら onComplete を呼ぶ。状況の文言がないとき、本戦開催前でないときは何もしない
    /// </summary>
    public static IEnumerator SetDescriptionRemainTimeCoroutine(string statusText, Action<double> onTick, Action onComplete)
    {
        var topDto = SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto;
        // The status is checked once, at the start; a later status change does not stop the
        // coroutine.
        if (string.IsNullOrEmpty(statusText) || topDto.GvGStatus != GvGStatus.本戦開催前)
        {
            yield break;
        }

        var master = topDto.GvGMasterDto;
        // First phase: polls once per second until the NTP-based current time reaches the
        // second-round entry deadline, without calling onTick.
        while (SingletonMonoBehaviour<NtpDateTime>.Instance.Now < master.SecondEntryEndDate)
        {
            yield return new WaitForSeconds(1f);
        }

        // Second phase: if the start time has already passed at this point, onComplete runs at
        // once with no tick; otherwise, with e.g. 90.4 s left, ticks arrive at about 90.4, 89.4
        // and so on, then onComplete runs once the remaining time is zero or less.
        var time = (master.SecondStartDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
        while (time > 0d)
        {
            onTick(time);
            yield return new WaitForSeconds(1f);
            time = (master.SecondStartDate - SingletonMonoBehaviour<NtpDateTime>.Instance.Now).TotalSeconds;
        }

        onComplete();
    }
}
