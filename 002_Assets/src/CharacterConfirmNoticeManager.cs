/*
 * Forwards character-confirmation notice requests to its long controller and keeps one instance
 * reachable through a lazily found static Instance. The controller is hidden after each scene
 * load.
 */
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.Events;

public class CharacterConfirmNoticeManager : NoticeManager
{
  public CharacterConfirmNoticeLongController CharacterConfirmNoticeLongController;

  private static CharacterConfirmNoticeManager _instance;
  public void Create(string titleText,
    string detailText,
    string okButtonText,
    UnityAction okButtonAction,
    UserEquipCharacterDto[] data,
    string cancelButtonText = null,
    UnityAction cancelButtonAction = null)
  {
    CharacterConfirmNoticeLongController.Create(titleText, detailText, okButtonText, okButtonAction, data, cancelButtonText, cancelButtonAction);
  }

  /// <summary>
  /// シーン遷移時に呼ばれる
  /// </summary>
  protected override void OnLevelWasLoaded()
  {
    CharacterConfirmNoticeLongController.gameObject.SetActive(false);
  }

  /// <summary>
  /// Returns the cached instance. When none is cached, it searches the loaded scenes with
  /// FindObjectOfType and caches the result, which may be null.
  /// </summary>
  public static CharacterConfirmNoticeManager Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }
      _instance = FindObjectOfType<CharacterConfirmNoticeManager>();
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
  /// The first instance to wake claims the slot. A different later one destroys this component, not
  /// its GameObject.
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
