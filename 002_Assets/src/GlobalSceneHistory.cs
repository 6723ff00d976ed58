using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Assets.Scripts.Components.Common;

/// <summary>
/// シーン履歴を保持するクラス
/// </summary>
[DisallowMultipleComponent]
public class GlobalSceneHistory : SingletonMonoBehaviour<GlobalSceneHistory>
{
  /// <summary>
  /// シーン情報やアクション
  /// </summary>
  private class SceneOrAction
  {
    internal Tuple<string, object> Scene { get; set; }

    internal Action Action { get; set; }
  }

  /// <summary>
  /// Entries are popped last-in-first-out, so the back key undoes the most recently pushed scene or
  /// action first.
  /// </summary>
  private static readonly Stack<SceneOrAction> SceneOrActions = new Stack<SceneOrAction>();
  /// <summary>
  /// Guards against re-entry: a second Back request while one is still being handled is dropped,
  /// not queued.
  /// </summary>
  private static bool _isRunning;
  private static readonly List<string> ApplicationEndPopupScenes = new List<string>() { "TopScene", "HomeScene" };
  public static readonly List<string> BackKeyDisabledScenes = new List<string>() { "QuestResultScene", "RaidResultScene" };

  public bool BackKeyEnabled
  {
    get;
    set;
  }

  /// <summary>
  /// 戻るシーンを指定する秘密の引数
  /// (凡例 : GlobalSceneHistory.AddHistory("SceneName", parameter);)
  /// </summary>
  public static object SceneParameter;

  /// <summary>
  /// 履歴に追加
  /// </summary>
  public static void AddHistory(string sceneName, object parameter = null)
  {
    SceneOrActions.Push(new SceneOrAction { Scene = Tuple.Create(sceneName, parameter) });
  }

  /// <summary>
  /// 直近のシーンロード状況を削除
  /// </summary>
  public static void DeleteLatestHistory()
  {
    if (SceneOrActions.Count > 0)
    {
      SceneOrActions.Pop();
    }
  }

  /// <summary>
  /// ActionをHistoryに追加する
  /// </summary>
  /// <param name="action"></param>
  public static void AddAction(Action action)
  {
    SceneOrActions.Push(new SceneOrAction { Action = action });
  }

  /// <summary>
  /// 履歴をリセット
  /// </summary>
  public static void Reset()
  {
    SceneOrActions.Clear();
  }

  /// <summary>
  /// 保持しているシーンに戻る
  /// </summary>
  public static void Back()
  {
    // Needs a live Instance to host the coroutine, so calling Back before the singleton exists
    // fails.
    Instance.StartCoroutine(BackCoroutine());
  }

  /// <summary>
  /// 戻るシーン遷移用
  /// </summary>
  private static IEnumerator BackCoroutine()
  {
    // Drops a Back request that arrives while another one is still being handled.
    if (_isRunning)
    {
      yield break;
    }
    _isRunning = true;
    try
    {
      if (SceneOrActions.Count > 0)
      {
        var target = SceneOrActions.Pop();
        // An entry holds either a scene or an action; a scene with a null or empty name falls
        // through to its action, if any.
        if (target.Scene != null && !string.IsNullOrEmpty(target.Scene.Item1))
        {
          // Set before loading so the target scene can read the parameter it was pushed with.
          SceneParameter = target.Scene.Item2;
          SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(target.Scene.Item1, 0f);
        }
        else if (target.Action != null)
        {
          target.Action();
        }
      }
      else if (ApplicationEndPopupScenes.Contains(Application.loadedLevelName))
      {
        NoticeManager.Instance.CreateNotice("終了メニュー", "アプリを終了しますか？", "終了", Quit, "キャンセル", null);
      }
      else
      {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
      }
    }
    catch (Exception)
    {
    }
    _isRunning = false;
  }

  private static void Quit()
  {
    Application.Quit();
  }

  private void Start()
  {
    // GetKeyDown is true only on the frame the key is pressed, so holding the key runs Back once.
    this.UpdateAsObservable()
      .Where(x => BackKeyEnabled)
      .Where(_ => !SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
      .Select(_ => Input.GetKeyDown(KeyCode.Escape))
      .Where(x => x)
      .Subscribe(_ => Back());
  }
}
