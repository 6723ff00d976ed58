/*
 * Keeps one scene instance reachable through Instance. Awake registers it, or the getter finds it
 * with FindObjectOfType when none is cached. Create runs the long notice controller's Create as a
 * coroutine started on this manager, and each level load hides that controller's object.
 */
using Assets.Scripts.Core;
using Burst.Shared.Dto.Home;
using UnityEngine;

/// <summary>
/// イベントお知らせ画面の管理クラス
/// </summary>
public class EventNoticeManager : NoticeManager
{
    private static EventNoticeManager _instance;

    public EventNoticeLongController EventNoticeLongController;

    /// <summary>
    /// EventNoticeLongのCreateを呼ぶ
    /// </summary>
    public void Create(EventNoticeType type)
    {
        StartCoroutine(EventNoticeLongController.Create(type));
    }

    protected override void OnLevelWasLoaded()
    {
        EventNoticeLongController.gameObject.SetActive(false);
    }

    public static EventNoticeManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<EventNoticeManager>();
            return _instance;
        }
    }

    public static bool Exists
    {
        get
        {
            // False when no instance is cached and the scene search finds none.
            return Instance != null;
        }
    }

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (Instance != this)
        {
            // Destroy(this) removes only the duplicate component, not its GameObject.
            Destroy(this);
        }
    }

    public void OnDestroy()
    {
        // Resetting the slot makes the next Instance access search the scene again.
        _instance = null;
    }
}
