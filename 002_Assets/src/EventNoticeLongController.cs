/*
 * Fills a long notice panel with event notices of one kind (gacha, limited shop or quest), read
 * from GlobalObject.EventNotice. Create first destroys the previous children and hides the
 * content. It jumps the enable animation to its end and waits for that clip, then runs
 * InstantiateContents as a coroutine-backed observable held in _disposable. InstantiateContents
 * sets the title and instantiates one prefab per entry, yielding a frame after each. It records
 * them in _childrens for the next Create to destroy and shows the content when done. Pressing OK
 * clears _disposable, which disposes the subscription and stops further building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EventNoticeLongController : NoticeLongController
{
    public Transform Parent;
    public GameObject EventNoticeGachaPrefab;
    public GameObject EventNoticeLimitedShopPrefab;
    public GameObject EventNoticeQuestPrefab;
    public RectTransform ScrollViewRectTransform;
    public GameObject Content;
    public GameObject LoadingImageParent;

    /// <summary>
    /// Every prefab instance made by InstantiateContents; PrepareLoadingContent destroys them all
    /// before the next load.
    /// </summary>
    readonly List<GameObject> _childrens = new List<GameObject>();
    /// <summary>
    /// Holds the subscription started by Create; disposing it cancels the token that
    /// InstantiateContents checks in its loops.
    /// </summary>
    readonly CompositeDisposable _disposable = new CompositeDisposable();

    void Start()
    {
        OKButton.OnClickResistOverlapAction(() =>
        {
            // Clear disposes each held subscription, so pressing OK during a load stops it
            // mid-list.
            if (0 < _disposable.Count)
            {
                _disposable.Clear();
            }
        });
    }

    /// <summary>
    /// お知らせ一覧画面にあるボタンから各お知らせを出す場合（＝一部が省略された状態で表示される）
    /// </summary>
    /// <param name="type">お知らせの種別</param>
    public IEnumerator Create(EventNoticeType type)
    {
        // Clearing first means a repeated Create starts from an empty panel instead of adding to
        // the old notices.
        PrepareLoadingContent();

        // A normalized time of 1 starts the enable clip at its end pose instead of replaying it.
        Animator.Play("NoticeLongEnable", 0, 1f);
        yield return new WaitForEndOfFrame();

        if (Animator.GetAnimatorTransitionInfo(0).normalizedTime <= 1f)
        {
            // Yields frame by frame while any clip on layer 0 is not the enable clip, so content
            // is built only once the enable state is playing.
            while (Animator.GetCurrentAnimatorClipInfo(0).Any(x => x.clip.name != "NoticeLongEnable"))
            {
                yield return null;
            }
        }

        // Both handlers are empty, so nothing is done per value or on error; the subscription is
        // kept in _disposable so the OK button can cancel it.
        _disposable.Add(
            Observable.FromCoroutine<Unit>((observer, cancel) => InstantiateContents(observer, cancel, type))
                .Subscribe(_ => { }, _ => { }));
    }

    /// <summary>
    /// お知らせの表示部品を生成する
    /// </summary>
    IEnumerator InstantiateContents(IObserver<Unit> observer, CancellationToken cancel, EventNoticeType type)
    {
        var data = SingletonMonoBehaviour<GlobalObject>.Instance.EventNotice;

        switch (type)
        {
            case EventNoticeType.Gacha:
                TitleText.text = "ガチャ情報";
                // Gacha shows at most one object and, unlike the other cases, does not check the
                // cancel token.
                if (data.EventNoticeGacha != null)
                {
                    var item = (GameObject)Instantiate(EventNoticeGachaPrefab);
                    // The frame yielded after each Instantiate spreads creation across frames;
                    // parenting and Set happen on the next frame.
                    yield return null;
                    item.transform.SetParent(Parent, false);
                    var controller = item.GetComponent<EventNoticeGachaPrefabController>();
                    controller.Set(data.EventNoticeGacha);
                    _childrens.Add(item);
                }
                break;
            case EventNoticeType.LimitedShop:
                TitleText.text = "限定ショップ情報";
                if (data.EventNoticeLimitedShops != null && data.EventNoticeLimitedShops.Any())
                {
                    foreach (var limitedShop in data.EventNoticeLimitedShops)
                    {
                        // Checked before each instance, so a cancelled load stops with the items
                        // made so far and skips CompleteLoadingContent and OnCompleted, leaving
                        // Content hidden.
                        if (cancel.IsCancellationRequested)
                        {
                            yield break;
                        }

                        var item = (GameObject)Instantiate(EventNoticeLimitedShopPrefab);
                        yield return null;
                        item.transform.SetParent(Parent, false);
                        var controller = item.GetComponent<EventNoticeLimitedShopPrefabController>();
                        controller.Set(limitedShop);
                        _childrens.Add(item);
                    }
                }
                break;
            case EventNoticeType.Quest:
                TitleText.text = "キャンペーン情報";
                if (data.EventNoticeQuests != null && data.EventNoticeQuests.Any())
                {
                    // The loading image is shown while quest items are being built.
                    LoadingImageParent.SetActive(true);
                    var now = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
                    // Keeps quests dated today or later by comparing against the date part of now;
                    // at 23:00 a quest dated midnight of the same day still passes, since both
                    // sides are equal.
                    foreach (var quest in data.EventNoticeQuests.Where(x => now.Date <= x.Date))
                    {
                        // Quests with no details are skipped before the cancel check and create
                        // nothing.
                        if (!quest.Details.Any())
                        {
                            continue;
                        }

                        if (cancel.IsCancellationRequested)
                        {
                            yield break;
                        }

                        var item = (GameObject)Instantiate(EventNoticeQuestPrefab);
                        yield return null;
                        item.transform.SetParent(Parent, false);
                        var controller = item.GetComponent<EventNoticeQuestPrefabController>();
                        controller.Set(quest);
                        _childrens.Add(item);
                    }
                    LoadingImageParent.SetActive(false);
                }
                break;
        }

        // Reached only when no cancellation cut the loop short; shows the content and completes
        // the observable.
        CompleteLoadingContent();
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    void PrepareLoadingContent()
    {
        // Content stays hidden until CompleteLoadingContent so a partly built list is not seen.
        Content.SetActive(false);
        TitleText.text = string.Empty;

        if (_childrens.Any())
        {
            _childrens.ForEach(Destroy);
            _childrens.Clear();
        }
    }

    void CompleteLoadingContent()
    {
        Content.SetActive(true);
    }
}
