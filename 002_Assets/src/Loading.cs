/*
 * Shows a full-screen loading panel that grows from zero to full scale and shrinks back, blocking
 * UI input meanwhile by disabling the scene's EventSystem. Show, Hide and HideImmediately each
 * stop all running coroutines first, so a new request cancels any animation in progress. The
 * EventSystem is looked up again after each scene load, and input comes back 0.1 seconds after a
 * hide starts.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 通信による全画面ブラックアウト
/// </summary>
[DisallowMultipleComponent]
public class Loading : SingletonMonoBehaviour<Loading>
{
  public float ZoomSpeed;
  public float RotateSpeed;
  public GameObject LoadingDialogPanel;

  /// <summary>
  /// Full size for the panel. Only x and y are animated, and z stays 0.
  /// </summary>
  private static readonly Vector3 MaxScale = new Vector3(1f, 1f);

  private EventSystem _eventSystem;

  /// <summary>
  /// Use this for initialization
  /// </summary>
  private void Start()
  {
    LoadingDialogPanel.transform.localScale = Vector3.zero;
    _eventSystem = FindObjectOfType<EventSystem>();
    // The object persists across scenes, so the EventSystem reference is refreshed in
    // OnLevelWasLoaded.
    DontDestroyOnLoad(gameObject);
  }

  /// <summary>
  /// シーン遷移したときに呼ばれる
  /// </summary>
  private void OnLevelWasLoaded()
  {
    _eventSystem = FindObjectOfType<EventSystem>();
  }

  /// <summary>
  /// ローディング画面を表示
  /// </summary>
  public void Show()
  {
    StopAllCoroutines();
    LoadingDialogPanel.SetActive(true);
    if (_eventSystem && _eventSystem.enabled)
    {
      _eventSystem.enabled = false;
    }
    StartCoroutine(ShowCoroutine());
  }

  /// <summary>
  /// ローディング画面を即非表示
  /// </summary>
  public void HideImmediately()
  {
    StopAllCoroutines();
    StartCoroutine(EventSystemEnable(0.1f));
    LoadingDialogPanel.transform.localScale = Vector3.zero;
    LoadingDialogPanel.SetActive(false);
  }

  /// <summary>
  /// ローディング画面を徐々に非表示
  /// </summary>
  public void Hide()
  {
    StopAllCoroutines();
    StartCoroutine(EventSystemEnable(0.1f));
    StartCoroutine(HideCoroutine());
  }

  private IEnumerator ShowCoroutine()
  {
    while (LoadingDialogPanel.transform.localScale.x < MaxScale.x)
    {
      // ZoomSpeed is in scale units per second. At 4 and 60 fps, each frame adds about 0.067,
      // reaching 1 in about 15 frames, with the last step clamped to MaxScale.
      var delta = Time.deltaTime * ZoomSpeed;
      if (LoadingDialogPanel.transform.localScale.x + delta >= MaxScale.x)
      {
        LoadingDialogPanel.transform.localScale = MaxScale;
      }
      else
      {
        LoadingDialogPanel.transform.localScale += new Vector3(delta, delta);
      }
      yield return null;
    }
    LoadingDialogPanel.transform.localScale = MaxScale;
  }

  private IEnumerator HideCoroutine()
  {
    while (LoadingDialogPanel.transform.localScale.x > 0)
    {
      // Mirrors ShowCoroutine in reverse, clamping to zero and then deactivating the panel.
      var delta = Time.deltaTime * ZoomSpeed;
      if (LoadingDialogPanel.transform.localScale.x - delta <= 0)
      {
        LoadingDialogPanel.transform.localScale = Vector3.zero;
      }
      else
      {
        LoadingDialogPanel.transform.localScale -= new Vector3(delta, delta);
      }
      yield return null;
    }
    LoadingDialogPanel.transform.localScale = Vector3.zero;
    LoadingDialogPanel.SetActive(false);
  }

  /// <summary>
  /// Re-enables input after the delay only if the EventSystem exists and is disabled. A Show during
  /// the wait stops this coroutine, so input stays off.
  /// </summary>
  private IEnumerator EventSystemEnable(float seconds)
  {
    yield return new WaitForSeconds(seconds);

    if (_eventSystem && !_eventSystem.enabled)
    {
      _eventSystem.enabled = true;
    }
  }
}
