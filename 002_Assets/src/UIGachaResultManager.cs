/*
 * Drives the gacha result screen. Awake takes the result data, and Start builds the hidden
 * character detail panel, starts loading sprites and, for multi-draws, shows the repeat-purchase
 * panel with its buy button disabled. Start then shows the performance object and creates one icon
 * per drawn item before revealing the scene. Once the performance calls ShowResult, a single
 * character draw opens its detail panel, while multi-draws reveal icons through IconOpen. When
 * that reveal ends, CompletedIconOpen enables the buttons and shows at most one popup. Stop and
 * Continue pause and resume the reveal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Logging;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Gacha;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class UIGachaResultManager : SingletonMonoBehaviour<UIGachaResultManager> {
  public GameObject CharacterDetailPrefab;
  public GameObject Content;
  public GameObject ScrollViewContent;
  public Button OkButton;
  public GameObject GachaGetIconPrefab;
  public GameObject CharacterDetailPrefabObj;
  public GameObject GachaPerformancePrefabObj;
  public GachaEffectPrefabController EffectController;
  public GameObject[] RepeatPanels;
  public Text[] PointTexts;
  public UIGachaBuyFriendPointController FriendGachaBuyButtonController;
  public UIGachaBuyDiamondController GachaBuyButtonController;
  public UITeamBoxGachaBuyGoldController TeamBoxGachaBuyButtonController;
  public Text TitleText;
  public Text SubTitleText;

  /// <summary>
  /// Keyed by (category, equip id) and filled asynchronously by GetSprites, so a lookup can miss
  /// while loads are pending.
  /// </summary>
  public readonly Dictionary<Tuple<EquipCategory, int>, Sprite> Sprites = new Dictionary<Tuple<EquipCategory, int>, Sprite>();
  /// <summary>
  /// Index into both RepeatPanels and PointTexts, so those arrays must follow this order.
  /// </summary>
  private readonly IDictionary<GachaType, int> RepeatIndexDict = new Dictionary<GachaType, int> {
    { GachaType.FriendPoint, 0 },
    { GachaType.Diamond, 1 },
    { GachaType.TeamBox, 2 }
  };
  private AssetBundleStruct _assetBundleStruct;
  private UnityAction _backAction;
  /// <summary>
  /// Set by IconOpen; Continue does nothing while it is still null.
  /// </summary>
  private IEnumerable<IEnumerator> _coroutinues;
  /// <summary>
  /// Found on the first IconOpen and reused afterwards.
  /// </summary>
  private GachaGetItemPrefabController[] _controllers;
  private Coroutine _coroutine;

  void Awake() {
    var resultData = GachaResultData.GetResultData();
    GachaResultData = resultData;
    // Copied here because the result data's object is destroyed during Start.
    _backAction = resultData.BackAction;
  }

  public GachaResultData GachaResultData {
    get;
    set;
  }

  private IEnumerator Start() {
    // SetCharacterDetailPrefab
    CharacterDetailPrefabObj = Instantiate(CharacterDetailPrefab);
    CharacterDetailPrefabObj.SetActive(false);
    // Passing false keeps the prefab's local layout under this object.
    CharacterDetailPrefabObj.transform.SetParent(transform, false);

    GlobalSceneHistory.Reset();

    // Content stays transparent until ShowResult makes it visible.
    Content.GetComponent<CanvasGroup>().alpha = 0;

    // Loads only start here, so icons created below may render before their sprite arrives.
    GetSprites(GachaResultData.GachaResult.GetItems);

    if (GachaResultData.GachaResult.GetItems.Count() > 1) {
      /* Repeat系の更新 */
      var text = string.Empty;
      switch (GachaResultData.GachaResult.GachaType) {
        case GachaType.Diamond:
          RepeatPanels[RepeatIndexDict[GachaResultData.GachaResult.GachaType]].gameObject.SetActive(true);
          text = "現在のダイヤ所持数：" + GlobalObject.Instance.UserInfo.Diamond;
          GachaBuyButtonController.GachaMaster = GachaResultData.GachaResult.GachaMaster;
          // The buy buttons stay disabled and half transparent until CompletedIconOpen.
          GachaBuyButtonController.Button.interactable = false;
          GachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 0.5f;
          break;
        case GachaType.FriendPoint:
          RepeatPanels[RepeatIndexDict[GachaResultData.GachaResult.GachaType]].gameObject.SetActive(true);
          text = "現在のフレンドポイント：" + GlobalObject.Instance.UserInfo.GachaPoint;
          FriendGachaBuyButtonController.SetMulti(GachaResultData.GachaResult.GachaMaster);
          FriendGachaBuyButtonController.Button.interactable = false;
          FriendGachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 0.5f;
          break;
        case GachaType.TeamBox:
          // A TeamBox result without its DTO shows no panel and leaves the point text empty.
          if (GachaResultData.GachaResult.TeamBoxGachaDto != null) {
            RepeatPanels[RepeatIndexDict[GachaResultData.GachaResult.GachaType]].gameObject.SetActive(true);
            text = "現在のゴルド：" + GlobalObject.Instance.UserInfo.Gold;
            TeamBoxGachaBuyButtonController.SetMulti(GachaResultData.GachaResult.TeamBoxGachaDto);
            TeamBoxGachaBuyButtonController.Button.interactable = false;
            TeamBoxGachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 0.5f;
          }
          break;
      }

      PointTexts[RepeatIndexDict[GachaResultData.GachaResult.GachaType]].text = text;
      // Example: 10 items gives "10連続".
      SubTitleText.text = GachaResultData.GachaResult.GetItems.Count() + "連続";
    } else {
      SubTitleText.text = GachaResultData.GachaResult.GetItems.Count() + "回";
    }
    TitleText.text = "ガチャ結果";

    // ガチャ画面に戻るコールバックを設定
    OkButton.OnClickResistOverlapAction(OnClickOk, 2);
    // OK stays disabled until the reveal finishes, or until a single non-character item is shown.
    OkButton.interactable = false;
    OkButton.GetComponent<CanvasGroup>().alpha = 0.5f;

    // かまえ生成
    GachaPerformancePrefabObj.SetActive(true);
    // Only the carrier object is destroyed; its GachaResult is still read afterwards.
    Destroy(GachaResultData.gameObject);

    // All icons exist before the scene is shown and loading ends.
    yield return StartCoroutine(InstantiateItemIcons());
    yield return null;

    yield return SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene();
    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
  }

  // GachaPerformancePrefabControllerのbutton押したらこの関数呼ばれる
  public void ShowResult() {
    // 演出を非表示状態にする
    GachaPerformancePrefabObj.SetActive(false);

    if (GachaResultData.GachaResult.GetItems.Count() == 1) {
      Content.SetActive(false);
      // A single character draw skips the icon list and goes straight to the detail panel.
      if (GachaResultData.GachaResult.GetItems.First().EquipCategory == EquipCategory.キャラクター) {
        // これspの場合は触っちゃいけない変数
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial && SingletonMonoBehaviour<TutorialStateManager>.Instance) {
          OnClickCharaIcon(GachaResultData.GachaResult.GetUserEquipCharacters.First(), () => {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
          });
          SingletonMonoBehaviour<TutorialStateManager>.Instance.StartTutorial(ClientTutorialState.ダイヤガチャ結果からホームへ);
        } else {
          OnClickCharaIcon(GachaResultData.GachaResult.GetUserEquipCharacters.First(), OnClickOk);  
        }
        
      } else {
        Content.SetActive(true);
        Content.GetComponent<CanvasGroup>().alpha = 1f;
        OkButton.interactable = true;
        OkButton.GetComponent<CanvasGroup>().alpha = 1f;
      }
    } else {
      // For multi-draws the reveal only starts when Content was already active; otherwise Content
      // is only activated here.
      if (Content.activeSelf) {
        Content.GetComponent<CanvasGroup>().alpha = 1f;
        this.StartCoroutineContinue(new[] { Delay(), IconOpen() });
      } else {
        Content.SetActive(true);
      }
    }
  }

  private IEnumerator InstantiateItemIcons() {
    foreach (var item in GachaResultData.GachaResult.GetItems) {
      var obj = Instantiate(GachaGetIconPrefab);
      var controller = obj.GetComponent<GachaGetItemPrefabController>();
      controller.transform.SetParent(ScrollViewContent.transform, false);
      // Waiting a frame after each icon spreads creation over frames before its data is set.
      yield return null;
      if (item.EquipCategory == EquipCategory.キャラクター) {
        // The owned-character record must match both the user character id and the character id;
        // FirstOrDefault passes null when none matches.
        StartCoroutine(controller.SetData(item, 
          GachaResultData.GachaResult.GetUserEquipCharacters.FirstOrDefault(x => x.Id == item.UserEquipCharacterId && x.CharacterId == item.EquipId)));
      } else {
        StartCoroutine(controller.SetData(item));
      }

      // A single draw opens its icon at once, since ShowResult never calls IconOpen for it.
      if (GachaResultData.GachaResult.GetItems.Count() == 1) {
        StartCoroutine(controller.Open());
      }
    }
  }
  
  public IEnumerator IconOpen() {
    if (_controllers == null) {
      _controllers = GetComponentsInChildren<GachaGetItemPrefabController>();
    }
    // The query is lazy, so IsOpened is checked when the chain runs; new items open and the rest
    // play the reverse animation.
    var reverseCoroutines = _controllers.Where(x => !x.IsOpened).Select(x => {
      if (x.IsNewGet) {
        return x.Open();
      }
      return x.OnReverseAnimation();
    });

    _coroutinues = new[] { Delay() }.Concat(reverseCoroutines);
    // The handle is kept so Stop can halt the chain; CompletedIconOpen runs when it completes.
    _coroutine = this.StartCoroutineContinue(_coroutinues, CompletedIconOpen);
    yield return null;
  }

  private void CompletedIconOpen() {
    ShowPopup();
    OkButton.interactable = true;
    OkButton.GetComponent<CanvasGroup>().alpha = 1f;
    // The diamond button is enabled unconditionally, while the friend and team box buttons also
    // need IsButtonEnable.
    GachaBuyButtonController.Button.interactable = true;
    GachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 1f;
    if (FriendGachaBuyButtonController.IsButtonEnable) {
      FriendGachaBuyButtonController.Button.interactable = true;
      FriendGachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 1f;
    }

    if (TeamBoxGachaBuyButtonController.IsButtonEnable) {
      TeamBoxGachaBuyButtonController.Button.interactable = true;
      TeamBoxGachaBuyButtonController.Button.GetComponent<CanvasGroup>().alpha = 1f;
    } 
    // Only icons for items with a user character id become clickable.
    _controllers.ForEach(x => {
      if (x.CharacterIconController != null) {
        if (x.Item.UserEquipCharacterId.HasValue) {
          x.CharacterIconController.Button.enabled = true;
        }
      }
    });
  }

  private void ShowPopup() {
    // Priority: server message, then auto-sell notice, then review prompt; at most one of these
    // appears.
    if (!string.IsNullOrEmpty(GachaResultData.GachaResult.PopupMessage)) {
      NoticeManager.Instance.CreateNotice("お知らせ", GachaResultData.GachaResult.PopupMessage, "OK", null);
    } else if (GachaResultData.GachaResult.AutoSellResult != null &&
        GachaResultData.GachaResult.AutoSellResult.SoldCharacterCount > 0) {
      // "##,###" adds group separators, e.g. 12345 gives "12,345".
      var popupMessage = $"キャラクターを<color=yellow>{GachaResultData.GachaResult.AutoSellResult.SoldCharacterCount}</color>体売却しました。{System.Environment.NewLine}売却ゴルド：<color=yellow>{GachaResultData.GachaResult.AutoSellResult.AddGold.ToString("##,###")}</color>";
      NoticeManager.Instance.CreateNotice("自動売却", popupMessage, "OK");
    } 
    else if (GachaResultData.GachaResult.CanDisplayRecommendReview) {
      GlobalNavigatorController.RecommendReview();
    }
  }

  public void Stop() {
    // Before IconOpen has started the chain there is nothing to stop.
    if (_coroutine == null) {
      return;
    }
    StopCoroutine(_coroutine);
    EffectController.ShowNewItemEffect();
  }

  public void Continue() {
    if (_coroutinues == null) {
      return;
    }
    // IconOpen rebuilds the chain from the icons that are still unopened, so already opened ones
    // are not replayed.
    StartCoroutine(IconOpen());
  }

  // UIGachaGetCharaPrefebController.OnClickReverseGachaGetButton()を使用.
  public void OnClickCharaIcon(UserEquipCharacterDto chara, UnityAction backAction = null) {
    // The header is shown while the detail panel is open.
    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true;
    if (backAction == null) {
      // The default back action hides the header and switches from the detail panel back to
      // Content.
      backAction = () => {
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false;
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.HeaderPanel.SetActive(false);
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel
            (new[] { CharacterDetailPrefabObj }, new[] { Content }));
      };
    }

    StartCoroutine(
      SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
        new[] { Content }, 
        new[] { CharacterDetailPrefabObj }, 
        "キャラクター詳細",
        string.Empty,
        null,
        null,
        () => {
          var component = CharacterDetailPrefabObj.GetComponent<CharacterDetailPrefabController>();
          // The detail panel is filled only once SwitchPanel invokes this callback.
          component.Set(chara, backAction);
        },
        () => {
          // Single draws never reach CompletedIconOpen, so their popup is shown from here.
          if (GachaResultData.GachaResult.GetItems.Count() == 1) {
            ShowPopup();
          }
        }
      )
    );
  }

  public void OnClickOk() {
    // Without a back action from the result data, OK returns to GachaScene.
    if (_backAction == null) {
      SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GachaScene");
        
    } else {
      _backAction();
    }
  }

  private static IEnumerator Delay() {
    // The 0.3 s pause placed before each reveal sequence.
    yield return new WaitForSeconds(0.3f);
  }

  /// <summary>
  /// Loads the picture of every distinct drawn item into Sprites: a character's full image, an
  /// item's icon.
  /// </summary>
  private void GetSprites(IEnumerable<GachaGetItemDto> items) {
    // Tuple compares by value, so repeated items load their sprite once.
    foreach (var key in items.Select(x => new Tuple<EquipCategory, int>(x.EquipCategory, x.EquipId)).Distinct()) {
      var assetBundleStruct = key.Item1 == EquipCategory.キャラクター
        ? CharacterAssetBundle.GetFullAssetBundlePath(key.Item2)
        : AssetBundlePath.GetItemAssetBundleStruct(key.Item1, key.Item2);
      // Load errors are swallowed, so a failed key stays absent and SetSprite hides its image;
      // AddTo(this) ties the loads to this object's lifetime.
      AssetCache.LoadAsync<Sprite>(assetBundleStruct)
        .Subscribe(x => Sprites[key] = x, ex => { })
        .AddTo(this);
    }
  }

  public void SetSprite(Image image, GachaGetItemDto item) {
    var key = new Tuple<EquipCategory, int>(item.EquipCategory, item.EquipId);
    Sprite sprite;
    if (Sprites.TryGetValue(key, out sprite)) {
      // Both character and item sprites go through the full-image setter.
      image.SetCharacterFullImage(sprite);
    } else {
      image.enabled = false;
    }
  }

  #region Observable
  private void OnDestroy() {
    AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    base.OnDestroy();
  }

  #endregion
}
