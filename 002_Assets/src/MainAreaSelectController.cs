/*
 * Drives the area-selection screen. When enabled, it finds the stage matching StageId in
 * QuestSelectManager's QuestSelectDto, loads that stage's header sprite and fills ScrollView with
 * one MainAreaSelectPrefabController card per quest of the stage. The Stars button flips every
 * card between its quest and mission panels, and the chosen side is kept in _selectTypeState. The
 * header load and the flip animations share _disposable, which is cleared on disable and disposed
 * on destroy.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Photon;
using System;
using System.Collections;
using System.Linq;
using Burst.Shared.Common;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using QuestType = Burst.Shared.Common.AppCode.QuestType;

public partial class MainAreaSelectController : AbstractQuestSelectController
{
    public GameObject AreaSelectPrefab;

    public GameObject LoadingImages;

    public Button Stars;

    public UIScrollViewController ScrollView;

    /// <summary>
    /// Holds the header-load and flip subscriptions; cleared on each disable so a hidden screen
    /// stops them, disposed only in OnDestroy.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// Side that OnReverse asks the cards to show; reset to クエスト情報 on disable, so the screen
    /// reopens on the quest side.
    /// </summary>
    private QuestSelectManager.AreaSelectType _selectTypeState;

    public Image HeaderImage;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// イベント＞メインクエストからのステージID
    /// </summary>
    public int StageId { get; set; }
    
    public override string Title
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty); }
    }

    public override string SubTitle
    {
        get { return "エリア選択"; }
    }


    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            // Back navigation depends on the quest mode: QuestType.メイン returns to MainQuestSelect,
            // any other type to EventQuestSelect.
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == QuestType.メイン ? (AbstractQuestSelectController)SingletonMonoBehaviour<QuestSelectManager>.Instance.MainQuestSelect : SingletonMonoBehaviour<QuestSelectManager>.Instance.EventQuestSelect ;
        }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => { SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this); }; }
    }

    protected override Voice? PlayVoice {
        get { return Voice.攻略したいエリアを選択して下さい; }
    }

    private bool IsActivedMissionPanel { get; set; }

    void Awake()
    {
        LoadingImages.SetActive(false);
        Stars.OnClickResistOverlapAction(OnReverse);
    }

    void OnEnable()
    {
        StartCoroutine(CreateButton());
        base.OnEnable();
    }

    void OnDisable()
    {
        // Both flip flags are reset together, so the first OnReverse after re-enabling turns the
        // cards to the mission side again.
        _selectTypeState = QuestSelectManager.AreaSelectType.クエスト情報;
        IsActivedMissionPanel = false;
        // Clear rather than Dispose, because a cleared UniRx CompositeDisposable stays usable for
        // the next OnEnable.
        _disposable.Clear();
        base.OnDisable();
    }

    void OnDestroy()
    {
        // Unloads the bundle the header came from, using the path captured by the out argument in
        // CreateButton.
        _disposable.Dispose();
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
    }

    private IEnumerator CreateButton()
    {
        // メインナビゲーションのヘッダー画像を取得する
        var questSelectDto = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto;
        // StageId selects the header, loaded from the stage's banner id. If no stage matches, the
        // header image is hidden.
        var stageMasterDto = questSelectDto.StageMasterDtos.Where(x => x.StageId == StageId).FirstOrDefault();
        if (stageMasterDto != null)
        {
            AssetBundlePath.GetMainQuestHeaderObservable(stageMasterDto.BannerId, out _assetBundleStruct)
                .Subscribe(x =>
                {
                    // The load can finish after this object is destroyed; Unity's destroyed-object
                    // check stops the callback from touching it.
                    if (!HeaderImage) return;
                    LoadingImages.SetActive(false);
                    HeaderImage.sprite = x;
                    HeaderImage.enabled = true;
                },
                ex => { HeaderImage.enabled = false; })
                .AddTo(_disposable);
        }
        else
        {
            HeaderImage.enabled = false;
        }

        gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();


        // The second OrderBy replaces the first as the primary key. Because LINQ ordering is
        // stable, cards end up sorted by AreaId, and StageId only breaks ties. The areas are those
        // of the selected stage; none when no stage matches.
        StartCoroutine(ScrollView.CreateScrollView((stageMasterDto != null ? stageMasterDto.QuestMasterDtos : new QuestMasterDto[0])
            .OrderBy(x => x.StageId).OrderBy(x => x.AreaId).ToArray(),
            AreaSelectPrefab, SetElementData, ScrollViewType.Vertical));
    }

    /// <summary>
    /// Per-card callback given to CreateScrollView; hands the card's quest to its
    /// MainAreaSelectPrefabController, and the index is unused.
    /// </summary>
    private static void SetElementData(GameObject target, QuestMasterDto questMaster, int index)
    {
        var mainAreaSelectPrefabController = target.GetComponent<MainAreaSelectPrefabController>();
        mainAreaSelectPrefabController.SetData(questMaster);
    }

    /// <summary>
    /// Flips every area card between its quest and mission side.
    /// </summary>
    private void OnReverse()
    {
        IsActivedMissionPanel = !IsActivedMissionPanel;
        _selectTypeState = IsActivedMissionPanel ? QuestSelectManager.AreaSelectType.ミッション情報 : QuestSelectManager.AreaSelectType.クエスト情報;
        // All cards flip at once: WhenAll merges their coroutines, Subscribe starts them, and
        // adding to _disposable stops them if the screen is disabled mid-flip.
        ScrollView.GetComponentsInChildren<MainAreaSelectPrefabController>()
            .Select(OnAnimationAsObservable)
            .WhenAll()
            .Subscribe()
            .AddTo(_disposable);
    }

    /// <summary>
    /// The coroutine is only created on subscription, so it reads _selectTypeState after OnReverse
    /// has set it.
    /// </summary>
    private IObservable<Unit> OnAnimationAsObservable(MainAreaSelectPrefabController x)
    {
        return Observable.FromCoroutine(() => x.OnReverseAnimation(_selectTypeState));
    }
}
