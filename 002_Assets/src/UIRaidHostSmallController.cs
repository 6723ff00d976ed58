/*
 * Host panel for choosing a difficulty and the room visibility for the selected quest type, with a
 * button that swaps the level-select area for a mission list. Every enable resets the view to the
 * level-select area, clears the mission flag and calls CreateView. Start wires the swap button,
 * which flips _isMission and fades between the two CanvasGroups. RoomSharedType turns the
 * visibility toggles into one shared-type value, and OnDestroy unloads the asset bundle recorded
 * in _assetBundleStruct.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guild
/// Assets/Scripts/Sources/View/UI/Display/GuildRaid/Host/UIRaidHostSmallController.cs
/// </summary>
public partial class UIRaidHostSmallController : UIAbstractRaidModeController
{
    /// <summary>
    /// These are assigned in the inspector; the four-element initializers only give the arrays a
    /// default size.
    /// </summary>
    public RaidLevelSelectPrefabController[] RaidLevelControllers = new RaidLevelSelectPrefabController[4];
    public RaidMissionPrefabController[] RaidControllers = new RaidMissionPrefabController[4];

    public GameObject LoadindImages;
    public RaidMiddlePrefabController TitleController;

    public Toggle AllShared;
    public Toggle FriendOrTeamShared;
    public Toggle NotShared;
    public Button MissionChangeButton;

    public CanvasGroup LevelSelectArea;
    public CanvasGroup MissionArea;

    public Text[] LevelLabels = new Text[4];
    public Text CashRewardTitle;
    public Text[] LevelRewards = new Text[4];
    public Image CashImage;

    private int _stageId;
    private int _typeId;
    private IDisposable _disposable;
    /// <summary>
    /// Its AssetBundlePath is the bundle OnDestroy unloads.
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// True while the mission area is the one shown; the swap button flips it and every enable
    /// resets it to false.
    /// </summary>
    private bool _isMission;

    public override string Title
    {
        get { return "レイドクエスト（ホスト）"; }
    }

    public override string SubTitle
    {
        get { return string.Format("{0}：{1}", SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket.QuestTicketMaster.Name, SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket.ItemCount); }
    }

    public override UIAbstractRaidModeController NextController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostFriendPanel; }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostMiddlePanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => { SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoBack(this); }; }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidModeManager.RaidDisplay.RaidHostSmall; }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] {Voice.難易度を選択してください, Voice.設定ボタンにより乱入してこれるプレイヤーに制限をかける事ができます}; }
    }

    private void OnEnable()
    {
        // Every CanvasGroup property is set directly rather than faded, so each enable starts with
        // the level-select area fully visible and the mission area hidden, whatever state the swap
        // button left.
        MissionArea.alpha = 0;
        MissionArea.interactable = false;
        MissionArea.blocksRaycasts = false;
        MissionArea.gameObject.SetActive(false);

        LevelSelectArea.alpha = 1;
        LevelSelectArea.interactable = true;
        LevelSelectArea.blocksRaycasts = true;
        LevelSelectArea.gameObject.SetActive(true);

        _isMission = false;

        CreateView();

        base.OnEnable();
    }

    private void Start()
    {
        // The handler is registered once in Start, so it survives disable and enable cycles;
        // OnEnable only resets the flag and areas it acts on.
        MissionChangeButton.OnClickResistOverlapAction(() =>
        {
            _isMission = !_isMission;

            if (_isMission)
            {
                // Any voice line still playing is stopped before the mission list is announced;
                // errors from the voice stream are dropped by the empty error handler.
                this.gameObject.StopVoice();
                this.gameObject.PlayVoiceAsync(Voice.エリアミッション一覧です).Subscribe(_ => { }, ex => { });

                // The incoming area is activated before the fade coroutines start, so it can be
                // drawn while it becomes visible.
                MissionArea.gameObject.SetActive(true);
                this.StartCoroutineContinue(new[] {GlobalNavigatorController.HideCanvasCoroutine(LevelSelectArea),
                                                   GlobalNavigatorController.ShowCanvasCoroutine(MissionArea)});
                LevelSelectArea.gameObject.SetActive(false);
            }
            else
            {
                LevelSelectArea.gameObject.SetActive(true);
                this.StartCoroutineContinue(new[] {GlobalNavigatorController.HideCanvasCoroutine(MissionArea),
                                                   GlobalNavigatorController.ShowCanvasCoroutine(LevelSelectArea)}); 
                MissionArea.gameObject.SetActive(false);
            }
        }, 0.5f);
    }

    /// <summary>
    /// 現在のルーム公開範囲
    /// </summary>
    public BattleConstBase.RaidRoomSharedType RoomSharedType
    {
        get
        {
            // The toggles are checked in order, so if FriendOrTeamShared and NotShared are both
            // on, friend-or-team wins. With neither on, the room is fully shared; AllShared itself
            // is never read.
            if (FriendOrTeamShared.isOn)
            {
                return BattleConstBase.RaidRoomSharedType.フレンド＿チームのみ;
            }

            if (NotShared.isOn)
            {
                return BattleConstBase.RaidRoomSharedType.公開しない;
            }

            return BattleConstBase.RaidRoomSharedType.全公開;
        }
    }

    private void OnDestroy()
    {
        // This is tied to the object's destruction rather than to disabling, so the bundle stays
        // loaded while the panel is only hidden.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
