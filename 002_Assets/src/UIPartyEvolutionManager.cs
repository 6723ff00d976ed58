/*
 * Runs the party evolution screen. On start it fetches evolution master data from the server,
 * keeps only the user's characters whose master id has an evolution entry, and lists them in a
 * scroll view of up to 50 icons per page. Selecting an icon opens the confirm panel, which works
 * out the gold cost into _param, and the execute button posts _param to the server. On success the
 * local user state (gold, character list, leader, deck slots) is patched and the effect panel
 * plays. Every panel change goes through SwitchPanel, and the selected base character is read from
 * CharacterIconManager at the confirm, success and effect steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIPartyEvolutionManager : SingletonMonoBehaviour<UIPartyEvolutionManager>
{
    /// <summary>
    /// Each value picks one branch of SwitchPanel and names the panel shown after the switch.
    /// </summary>
    public enum Panel
    {
        CharacterList,
        CharacterDetail,
        Confirm,
        Effect,
        Result
    }

    private const string AnimationIsStart = "IsStart";

    /// <summary>
    /// Page size for the scroll view and divisor for the page count, e.g. 120 characters give 3
    /// pages, 100 give 2.
    /// </summary>
    private const int MaxDisplayNum = 50;

    public Transform CharacterDetailParent;
    public GameObject CharacterDetailPrefab;

    public GameObject CharacterListPanel;

    public EvolutionConfirmPrefabController EvolutionConfirmPrefabController;

    public EvolutionEffectPrefabController EvolutionEffectPrefabController;

    public Button InformationBackButton;

    public Button InformationExecuteButton;

    public CanvasGroup InformationExecuteCanvasGroup;

    /// <summary>
    /// The master arrays and dictionary are filled only by OnSuccess; until the first
    /// GetEvolutionList call succeeds they are null, and SwitchPanel(Confirm) and
    /// SetDataToScrollView read them.
    /// </summary>
    public EvolutionMasterDto[] EvolutionMasters { get; private set; }

    public EvolutionCostPriceMasterDto[] EvolutionCostPriceMasters { get; private set; }

    public EvolutionCharacterPriceMasterDto[] EvolutionCharacterPriceMasters { get; private set; }

    public Dictionary<int, CharacterMasterDto> AfterCharacterMasters { get; private set; }

    public UserEquipEvolutionItemDto[] UserEquipEvolutionItems { get; private set; }

    public CharacterScrollViewPrefabController CharacterScrollViewPrefabController;

    public UIScrollViewController UIScrollViewController;
    public GameObject CharacterIconPrefab;

    /// <summary>
    /// Character master ids that have an evolution entry; used both to filter the list and to flag
    /// each icon.
    /// </summary>
    public int[] CanEvolutionCharacterIds { get; private set; }

    /// <summary>
    /// Created in Awake so it exists before Start subscribes to it; it gates the execute button and
    /// ExecuteEvolution.
    /// </summary>
    public ReactiveProperty<bool> CanEvolution { get; private set; }
    /// <summary>
    /// Stays null when there is no raid deck, which is why the tap handler checks for null before
    /// Contains.
    /// </summary>
    private long[] _raidAttendEquipIds;
    /// <summary>
    /// Set when the Result panel opens, so the next switch back to CharacterList rebuilds the
    /// scroll view.
    /// </summary>
    private bool _isFinishedEvolution;
    private UserEquipCharacterDto[] _canEvolutionCharacters;
    private CharacterDetailPrefabController _characterDetailPrefabController;
    private int _currentPage;
    private int _maxPage;
    /// <summary>
    /// Request body: the Confirm panel sets EquipId and UseGold, ExecuteApi sends it,
    /// OnSuccessEvolution subtracts UseGold locally, and the Result panel replaces it with a fresh
    /// instance.
    /// </summary>
    private PartyEvolutionParameter _param = new PartyEvolutionParameter();

    private void Awake()
    {
        CanEvolution = new BoolReactiveProperty();
        base.Awake();
    }

    private void Start()
    {
        // キャラクター詳細
        var prefab = Instantiate(CharacterDetailPrefab);
        prefab.SetActive(false);
        prefab.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = prefab.GetComponent<CharacterDetailPrefabController>();

        // レイドバトルで使用中のキャラ
        if (GlobalObject.Instance.UseRaidBattleDeck != null) _raidAttendEquipIds = GlobalObject.Instance.UseRaidBattleDeck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();

        // ボタン操作によるパネル切り替え処理を登録
        InformationBackButton
            .OnClickAsObservable()
            .First()
            .RepeatSafe()
            .Subscribe(_ =>
            {
                GlobalObject.Instance.VoiceDisposeAndNew();
                SwitchPanel(Panel.CharacterList);
            }, _ => { })
            .AddTo(this.gameObject);

        InformationExecuteButton
                .OnClickAsObservable()
            .First()
            .RepeatSafe()
            .Subscribe(_ =>
            {
                GlobalObject.Instance.VoiceDisposeAndNew();
                ExecuteEvolution();
            }, _ => { })
            .AddTo(this.gameObject);


        // ObserveEveryValueChanged checks Value each frame and DistinctUntilChanged passes only
        // real changes; a disabled button is drawn at half alpha.
        CanEvolution
            .ObserveEveryValueChanged(x => x.Value)
            .DistinctUntilChanged()
            .Subscribe(canEvolution =>
            {
                this.InformationExecuteButton.enabled = canEvolution;
                this.InformationExecuteButton.interactable = canEvolution;
                this.InformationExecuteCanvasGroup.alpha = canEvolution ? 1 : 0.5f;
            }, _ => { })
            .AddTo(this.gameObject);

        RequestApi();
    }

    private void RequestApi()
    {

        // The ids of characters flagged Unread are sent along with the list request.
        var param = new PartyCharacterReadParameter
        {
            UserEquipCharacterIds = GlobalObject.Instance.UserEquipCharacters.Where(x => x.Unread).Select(x => x.Id).ToArray()
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // The request times out after 10 seconds; on failure ApiUtil.OnFail is handed RequestApi
        // itself as the retry action.
        ObservableAPI
            .PostApiAsync<PartyCharacterReadParameter, PartyEvolutionDto>(
            "api/PartyApi/GetEvolutionList",
            param)
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(
            (s) =>
            {
                StartCoroutine(OnSuccess(s));
            },
            (ex) =>
            {
                Assets.Scripts.Core.Utility.ApiUtil.OnFail(
                    ex,
                    RequestApi);
            }
            ).AddTo(this);
    }

    private IEnumerator OnSuccess(PartyEvolutionDto data)
    {
        EvolutionMasters = data.EvolutionMasters;
        EvolutionCostPriceMasters = data.EvolutionCostPriceMasters;
        EvolutionCharacterPriceMasters = data.EvolutionCharacterPriceMasters;
        AfterCharacterMasters = data.AfterCharacterMasters;
        UserEquipEvolutionItems = data.UserEquipEvolutionItems;

        // Drawn from the response before filtering, because every later filter and icon flag
        // depends on it.
        CanEvolutionCharacterIds = EvolutionMasters.Select(x => x.CharacterId).ToArray();
        _canEvolutionCharacters = GlobalObject.Instance.TrimedByConditionCharacters
            .Where(x => CanEvolutionCharacterIds.Contains(x.CharacterMasterDto.Id))
            .ToArray();

        _currentPage = 1;
        // Ceiling division: 51 characters give 2 pages, 50 give 1, and 0 give 0, which Display
        // still treats as the single-page case.
        _maxPage = (_canEvolutionCharacters.Count() % MaxDisplayNum) != 0 ? (_canEvolutionCharacters.Count() / MaxDisplayNum) + 1 : (_canEvolutionCharacters.Count() / MaxDisplayNum);

        // The list is built before the header text is set and before ShowScene is awaited.
        yield return StartCoroutine(Display());

        CharacterScrollViewPrefabController.SetHeaderText("▼　進化させたいキャラクターを選んでください。　▼");
        // GlobalNavigatorControllerのロード終了を待つ
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
        // The voice subscription is added to GlobalObject's VoiceDisposable, so the
        // VoiceDisposeAndNew calls in the button and history handlers can stop it.
        GlobalObject.Instance.VoiceDisposable.Add
            (
            this.gameObject
            .PlayVoiceAsync(
                    new Voice[] {
                    Voice.進化させたいキャラクターをタップで選択して下さい,
                    Voice.長押しでキャラクター詳細を閲覧する事ができます
                    },
                    0f, 1.5f)
            .Subscribe(_ =>
            {

            }, ex =>
            {

            })
            .AddTo(this.gameObject)
            );

    }

    // スクロールビューに表示されるキャラアイテムの描画処理
    private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        // Called by UIScrollViewController for each item; showInPartyIcon is true when this equip
        // id sits in any slot of any user deck.
        var icon = targetObj.GetComponent<CharacterIconController>();
        bool showInPartyIcon = GlobalObject.Instance.UserDecks.Select(x => x.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id)).Any(x => x);

        // The first callback selects the character for evolution; the second opens the detail
        // panel.
        icon.Set(data, true,
            () =>
            {
                // Characters in the raid deck get a notice and no panel change.
                if (_raidAttendEquipIds != null && _raidAttendEquipIds.Contains(data.Id))
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        titleText: "進化できません",
                        detailText: string.Join(Environment.NewLine,
                            "レイドバトルで使用中のため、",
                            "現在は進化を行うことができません。"));
                    return;
                }

                // icon.OnClick runs before the Confirm switch, whose post callback reads
                // CharacterIconManager's BaseCharacter.
                icon.OnClick();
                SwitchPanel(Panel.Confirm);
                // Registers the way back to the list for the device back button.
                GlobalSceneHistory.AddAction(() =>
                {
                    GlobalObject.Instance.VoiceDisposeAndNew();
                    SwitchPanel(Panel.CharacterList);
                });
            },
            () =>
            {
                icon.HideNew();
                // キャラクター詳細画面へ
                SwitchPanel(Panel.CharacterDetail, data);
                // キャラクター詳細画面への遷移処理を端末戻るボタン対応用履歴に登録
                GlobalSceneHistory.AddAction(() =>
                {
                    SwitchPanel(Panel.CharacterList, data);
                });
            }
            , index);

        // Always true for items taken from _canEvolutionCharacters, but it varies after an
        // evolution, when SwitchPanel rebuilds the list from all UserEquipCharacters.
        icon.SetEvolution(CanEvolutionCharacterIds.Contains(data.CharacterMasterDto.Id));

        icon.SetInPartyIcon(showInPartyIcon);
    }

    public void ExecuteEvolution()
    {
        // Refuses with an error notice while the execute condition is false, even if the button is
        // invoked some other way.
        if (!CanEvolution.Value)
        {
            NoticeManager.Instance.Error("進化する条件を満たしていません");
            return;
        }

        ExecuteApi();
    }

    private void ExecuteApi()
    {
        // サーバーへ送信
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // Loading ends only on completion; an error retries ExecuteApi with the same _param.
        ObservableAPI
            .PostApiAsync<PartyEvolutionParameter, PartyEvolutionResult>(
            "api/PartyApi/Evolution",
            _param)
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(
            OnSuccessEvolution,
            ex =>
            {
                ApiUtil.OnFail(
                    ex,
                    ExecuteApi);
            }, () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
            }
            ).AddTo(this);
    }

    private void OnSuccessEvolution(PartyEvolutionResult apiResult)
    {
        // Gold is reduced by the UseGold worked out on the confirm panel, not by a value from the
        // response.
        GlobalObject.Instance.UserInfo.Gold -= _param.UseGold;

        // 使われたキャラクターを削除
        GlobalObject.Instance.RemoveUserEquipCharacters(new List<long> { SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id });

        // 進化後のキャラクターを追加
        var target = GlobalObject.Instance.UserEquipCharacters.ToList();
        target.Add(apiResult.AfterEvolutionCharacter);
        GlobalObject.Instance.UserEquipCharacters = target.ToArray();

        // リーダー設定している場合は進化後のキャラをリーダー設定する
        if (GlobalObject.Instance.UserInfo.LeaderEquipId == SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id)
        {
            GlobalObject.Instance.UserInfo.LeaderEquipId = apiResult.AfterEvolutionCharacter.Id;
        }

        // Refreshes the filtered list so it no longer holds the removed character.
        _canEvolutionCharacters = GlobalObject.Instance.TrimedByConditionCharacters
            .Where(x => CanEvolutionCharacterIds.Contains(x.CharacterMasterDto.Id))
            .ToArray();

        // デッキの編成キャラクターを置き換える
        var userDeckDetails = GlobalObject.Instance.UserDecks
            .SelectMany(x => x.UserDeckDetails)
            .Where(x => x.EquipCharacterId == SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value.Id)
            .ToArray();
        userDeckDetails.ForEach(x =>
        {
            x.EquipCharacterId = apiResult.AfterEvolutionCharacter.Id;
            x.UserEquipCharacter = apiResult.AfterEvolutionCharacter;
        });

        //パネルの切替
        SwitchPanel(Panel.Effect, apiResult.AfterEvolutionCharacter);
    }

    #region スクロールビューのページ切り替え

    private void MoveLeft()
    {
        // Wraps around: with 3 pages, page 1 goes to 3 and page 3 goes to 2; the -= both
        // decrements and yields the same value.
        _currentPage = _currentPage == 1 ? _maxPage : _currentPage -= 1;
        ResetDisplay();
    }
    private void MoveRight()
    {
        _currentPage = _currentPage == _maxPage ? 1 : _currentPage += 1;
        ResetDisplay();
    }
    #endregion
    #region 表示 ＆ 絞込み ＆ 並び替え
    /// <summary>
    /// Rebuilds the list from the current filter and re-derives the page count, for example when
    /// the filter or sort changes.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        UIScrollViewController.ClearContents();

        _canEvolutionCharacters = GlobalObject.Instance.TrimedByConditionCharacters
        .Where(x => CanEvolutionCharacterIds.Contains(x.CharacterMasterDto.Id))
        .ToArray();

        // Example: on page 3 with 101 characters there are 3 pages and the page is kept; at 100
        // characters there are 2 pages, 3 > 2, so it resets to 1.
        _maxPage = (_canEvolutionCharacters.Count() % MaxDisplayNum) != 0 ? (_canEvolutionCharacters.Count() / MaxDisplayNum) + 1 : (_canEvolutionCharacters.Count() / MaxDisplayNum);
        // A re-sort, a shrink to one page or a shrink below the current page returns to page 1;
        // otherwise the current page is kept.
        _currentPage = (_maxPage == 1 || bySorted || _currentPage > _maxPage) ? 1 : _currentPage;
        StartCoroutine(Display());
    }


    private IEnumerator Display()
    {
        // One page or fewer uses a plain vertical list; more pages use the pager, wired to
        // MoveLeft and MoveRight.
        if (_maxPage <= 1)
        {
            yield return StartCoroutine(
                UIScrollViewController.CreateScrollView(
                    _canEvolutionCharacters.Paginate(MaxDisplayNum, _currentPage),
                    CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.Vertical));
        }
        else
        {
            yield return StartCoroutine(
                UIScrollViewController.CreateScrollView(
                    _canEvolutionCharacters.Paginate(MaxDisplayNum, _currentPage),
                    CharacterIconPrefab,
                    SetDataToScrollView,
                    ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
        }
    }


    #endregion

    /// <summary>
    /// Each case calls the navigator's SwitchPanel with the panels being left, the panels being
    /// entered, a title, and callbacks that run around the switch.
    /// </summary>
    public void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null)
    {
        // パネル切り替え前処理
        switch (nextPanel)
        {
            case Panel.CharacterList:
                StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new[] { EvolutionConfirmPrefabController.gameObject, _characterDetailPrefabController.gameObject },
                        new[] { CharacterListPanel },
                        "進化合成",
                        string.Empty, null,
                        () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true; },
                        () =>
                        {
                            // After an evolution, the list is rebuilt from all UserEquipCharacters
                            // in one plain vertical view, without the evolution filter or paging.
                            if (_isFinishedEvolution)
                            {
                                _isFinishedEvolution = false;
                                UIScrollViewController.ClearContents();
                                StartCoroutine(
                                    UIScrollViewController.CreateScrollView(
                                        GlobalObject.Instance.UserEquipCharacters,
                                        CharacterIconPrefab,
                                        SetDataToScrollView,
                                        ScrollViewType.Vertical));
                            }

                            // Unfixes the base character when back on the list; the Confirm panel
                            // fixes it again.
                            SingletonMonoBehaviour<CharacterIconManager>.Instance.UpdateFixBaseCharacter(false);
                        }));
                break;
            case Panel.CharacterDetail:
                StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new[] { CharacterListPanel },
                        new[] { _characterDetailPrefabController.gameObject },
                        "キャラクター詳細",
                        string.Empty, null,
                        () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false; },
                        () =>
                        {
                            // Closing the detail panel returns to the list.
                            _characterDetailPrefabController.Set(userEquipCharacter, () =>
                            {
                                SwitchPanel(Panel.CharacterList);
                            });
                        }));
                break;
            case Panel.Confirm:
                StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new[] { CharacterListPanel },
                        new[] { EvolutionConfirmPrefabController.gameObject },
                        "進化合成",
                        string.Empty, null, null,
                        () =>
                        {
                            // The base character is fixed before its price is read, so the cost
                            // matches the character sent in _param.EquipId.
                            SingletonMonoBehaviour<CharacterIconManager>.Instance.UpdateFixBaseCharacter(true);
                            var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
                            _param.EquipId = baseCharacter.Id;
                            // The price is matched once by character id and once by cost; either
                            // lookup may be null through FirstOrDefault.
                            var characterPrice = EvolutionCharacterPriceMasters.FirstOrDefault(x => x.CharacterId == baseCharacter.CharacterMasterDto.Id);
                            var costPrice = EvolutionCostPriceMasters.FirstOrDefault(x => x.Cost == baseCharacter.CharacterMasterDto.Cost);

                            try
                            {
                                // If the gold calculation throws, the confirm panel is not filled
                                // and _param.UseGold keeps its previous value.
                                _param.UseGold = CharacterStatusManager.CalcEvolutionGold(baseCharacter, costPrice, characterPrice);
                            }
                            catch (Exception)
                            {
                                return;
                            }

                            EvolutionConfirmPrefabController.gameObject.SetActive(true);
                            EvolutionConfirmPrefabController.Set(baseCharacter, _param.UseGold);
                        }));
                break;
            case Panel.Effect:
                StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new[] { EvolutionConfirmPrefabController.gameObject },
                        new[] { EvolutionEffectPrefabController.gameObject },
                        string.Empty,
                        string.Empty, null,
                        () =>
                        {
                            // Header and footer are hidden for the full-screen effect.
                            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false;
                            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // The effect gets the pre-evolution base character and the evolved
                            // one.
                            EvolutionEffectPrefabController.Set(SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value, userEquipCharacter);
                        },
                        () =>
                        {
                            // The last callback starts the animation through the IsStart trigger.
                            EvolutionEffectPrefabController.Animator.SetTrigger(AnimationIsStart);
                        }));
                break;
            case Panel.Result:
                StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new[] { EvolutionEffectPrefabController.gameObject },
                        new[] { _characterDetailPrefabController.gameObject },
                        "キャラクター詳細",
                        string.Empty, null,
                        () =>
                        {
                            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true;
                            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // Marks the evolution as finished, clears _param and resets the icon
                            // manager before showing the evolved character's details.
                            _isFinishedEvolution = true;
                            _param = new PartyEvolutionParameter();
                            SingletonMonoBehaviour<CharacterIconManager>.Instance.Reset();
                            _characterDetailPrefabController.Set(userEquipCharacter, () =>
                            {
                                // Closing the result detail reloads the whole evolution scene.
                                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(
                                "PartyEvolutionScene");
                            });
                            // Stops any running voice before playing the evolution-complete line.
                            GlobalObject.Instance.VoiceDisposeAndNew();
                            GlobalObject.Instance.VoiceDisposable
                                .Add(
                                this.gameObject
                                .PlayVoiceAsync(Voice.キャラクターが進化しました)
                                .Subscribe()
                                .AddTo(this.gameObject)
                                );
                        })
                    );

                break;
        }
    }
}
