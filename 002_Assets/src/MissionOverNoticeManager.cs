/*
 * Turns a reward type into a title and an optional detail line, then passes them with the item to
 * the short controller that shows the reward popup. Like the other notice managers, it keeps a
 * lazily found static Instance and hides its controller on scene load.
 */
using UnityEngine;

public class MissionOverNoticeManager : NoticeManager
{
  public MissionOverNoticeShortController MissionOverNoticeShortController;
  private static MissionOverNoticeManager _instance;

  public void Create(RewardType rewardType,
    Burst.Shared.Dto.Common.ItemDto itemDto)
  {
    // 場合分け
    string title, detail;
    // Only the friend multi bonus sets isDisplayConnect. That case and the default case, which
    // covers アリーナランク, pass a null detail, so only the item line is shown.
    var isDisplayConnect = false;
    switch (rewardType)
    {
      case RewardType.ミッション:
        title = "GET!!";
        detail = "エリアミッションクリア！";
        break;
      case RewardType.ノーコン報酬:
        title = "ノーコン報酬";
        detail = "コンティニュー無しでのクリア報酬です。";
        break;
      case RewardType.フレンドマルチボーナス:
        title = "連携MAX!!";
        isDisplayConnect = true;
        detail = null;
        break;
      default:
        title = "GET!!";
        detail = null;
        break;
    }

    MissionOverNoticeShortController.Create(title, detail, itemDto, isDisplayConnect);
  }

  /// <summary>
  /// シーン遷移時に呼ばれる
  /// </summary>
  protected override void OnLevelWasLoaded()
  {
    MissionOverNoticeShortController.gameObject.SetActive(false);
  }

  public static MissionOverNoticeManager Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      _instance = FindObjectOfType<MissionOverNoticeManager>();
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
  /// The first instance to wake claims the slot. A different later one destroys only this
  /// component.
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

  public enum RewardType
  {
    ミッション,
    アリーナランク,
    ノーコン報酬,
    フレンドマルチボーナス,
  }
}
