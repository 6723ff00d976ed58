/*
 * Opens the rebirth detail notice for a quest. Like the other notice managers, it keeps a lazily
 * found static Instance and hides its controller after each scene load.
 */
using Burst.Shared.Dto.Quest;
using System.Linq;
using UnityEngine;

public class RebirthDetailOverNoticeManager : NoticeManager
{
  /// <summary>
  /// More than 8 rebirth entries turns the scrollbar on, so 9 entries show it and exactly 8 do not.
  /// </summary>
  private const int MaxDisplayCount = 8;
  public RebirthDetailOverNoticeLongController OverNoticeLongController;
  private static RebirthDetailOverNoticeManager _instance;

  public void Create(QuestRebirthDetailDto rebirthDetailDto)
  {
    // A null detail shows nothing. A null QuestRebirthDtos would throw at Count.
    if (rebirthDetailDto == null) { return; }

    OverNoticeLongController.Create(rebirthDetailDto, rebirthDetailDto.QuestRebirthDtos.Count() > MaxDisplayCount);
  }

  /// <summary>
  /// シーン遷移時に呼ばれる
  /// </summary>
  protected override void OnLevelWasLoaded()
  {
    OverNoticeLongController.gameObject.SetActive(false);
  }

  public static RebirthDetailOverNoticeManager Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      _instance = FindObjectOfType<RebirthDetailOverNoticeManager>();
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
