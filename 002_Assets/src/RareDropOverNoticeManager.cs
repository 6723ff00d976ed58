/*
 * Forwards drop-detail requests to its long controller and hides that controller after each scene
 * load. It exposes one instance through a lazily found static Instance, and Exists is true
 * whenever that lookup finds one.
 */
using System;
using UnityEngine;

public class RareDropOverNoticeManager : NoticeManager
{
  public RareDropOverNoticeLongController RareDropOverNoticeLongController;
  private static RareDropOverNoticeManager _instance;

  public void Create(string nickName,
    Action<UIScrollViewController> createAction,
    bool isEnableScrollbar)
  {
    RareDropOverNoticeLongController.Create(nickName, createAction, isEnableScrollbar);
  }

  /// <summary>
  /// シーン遷移時に呼ばれる
  /// </summary>
  protected override void OnLevelWasLoaded()
  {
    RareDropOverNoticeLongController.gameObject.SetActive(false);
  }

  public static RareDropOverNoticeManager Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      _instance = FindObjectOfType<RareDropOverNoticeManager>();
      return _instance;
    }
  }

  public static bool Exists
  {
    get
    {
      return Instance != null;
    }
  }

  /// <summary>
  /// A duplicate instance destroys only this component and leaves its GameObject in place.
  /// </summary>
  public void Awake()
  {
    if (_instance == null)
    {
      _instance = this;
    }
    else if (Instance == this)
    {
      //何もしない
    }
    else
    {
      Destroy(this);
    }
  }

  public void OnDestroy()
  {
    _instance = null;
  }
}
