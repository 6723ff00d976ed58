/*
 * Drives the quest result screen from the result data through a fixed series of panels. Start
 * takes the result from the battle scene's data holder, loads the icon of each dropped item into a
 * shared sprite cache, creates the character detail and effect objects, then animates the
 * experience gauge. The public OnNext handlers then move the player forward: evidence, damage
 * summary, luck drops, rare drops (multi quests with a rare item only), total drops, and finally
 * the friend request panel or a scene load. Every step reads the same QuestResultDto and
 * IsMultiQuest, so Start must have set both before any handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Environment = System.Environment;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Quest result manager.
/// </summary>
public class QuestResultManager : SingletonMonoBehaviour<QuestResultManager>
{

    /// <summary>
    /// Sprites
    /// </summary>
    private readonly Dictionary<Tuple<EquipCategory, int>, Sprite> Sprites
        = new Dictionary<Tuple<EquipCategory, int>, Sprite>();

    /// <summary>
    /// QuestResultEvidence
    /// </summary>
    public QuestResultEvidenceController QuestResultEvidence;

    /// <summary>
    /// QuestResultDamageSummary
    /// </summary>
    public QuestResultDamageSummaryController QuestResultDamageSummary;

    /// <summary>
    /// QuestResultLuckDrop
    /// </summary>
    public QuestResultLuckDropController QuestResultLuckDrop;

    /// <summary>
    /// QuestResultRareDrop
    /// </summary>
    public QuestResultRareDropController QuestResultRareDrop;

    /// <summary>
    /// QuestResultTotalDrop
    /// </summary>
    public QuestResultTotalDropController QuestResultTotalDrop;

    /// <summary>
    /// フレンド申請ボタン作成とか
    /// </summary>
    public QuestResultFriendApplyController QuestResultFriendApply;

    /// <summary>
    /// SubTitle
    /// </summary>
    public Text SubTitle;

    /// <summary>
    /// CharacterDetail Prefab
    /// </summary>
    public GameObject CharacterDetailPrefab;

    /// <summary>
    /// CharacterResultEffect prefab
    /// </summary>
    public GameObject CharacterResultEffectPrefab;

    /// <summary>
    /// _systemSePrepareList
    /// </summary>
    private readonly List<SystemSE> _systemSePrepareList = new List<SystemSE>
    {
        SystemSE.ゲージ,
        SystemSE.アイテムゲット
    };

    /// <summary>
    /// クエストのリザルトデータ
    /// </summary>
    public QuestResultDto QuestResultDto;

    /// <summary>
    /// _assetBundles
    /// </summary>
    private readonly List<AssetBundleStruct> _assetBundles = new List<AssetBundleStruct>();

    /// <summary>
    /// Copied from the result data in Start. It decides whether the rare drop panel can appear and
    /// whose players are offered friend requests.
    /// </summary>
    public bool IsMultiQuest
    {
        get;
        set;
    }

    /// <summary>
    /// Get character detail.
    /// </summary>
    /// <value>The character detail.</value>
    public CharacterDetailPrefabController CharacterDetail
    {
        // Assigned in Start only after every item sprite has loaded, so it is null until then;
        // ShowCharacterDetail relies on it.
        get; private set;
    }

    /// <summary>
    /// Gets the effect controller.
    /// </summary>
    /// <value>The effect controller.</value>
    public QuestResultEffectPrefabController EffectController { get; private set; }

    /// <summary>
    /// Reads QuestResultDto, so it is only valid after Start. For example, a multi quest with a
    /// single user result and no first-meeting rewards reaches the last line and returns false,
    /// because IsMultiQuest is true; a single quest with a helper returns true.
    /// </summary>
    public bool CanGotoFriendApply
    {
        get
        {
            // マルチクエストで二人以上いる場合
            if (IsMultiQuest
                && QuestResultDto.UserQuestResults.Count() > 1)
            {
                return true;
            }

            // 初見、かつ報酬がある場合
            if (QuestResultDto.FirstMeetingRewards != null
                && QuestResultDto.FirstMeetingRewards.Any())
            {
                return true;
            }

            // マルチクエストではない && フレンドがいる
            return (!IsMultiQuest && (QuestResultDto.HelperUser != null));
        }
    }

    /// <summary>
    /// Tries the get sprite.
    /// </summary>
    /// <returns><c>true</c>, if get sprite was tryed, <c>false</c> otherwise.</returns>
    /// <param name="equipCategory">Equip category.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="sprite">Sprite.</param>
    public bool TryGetSprite(EquipCategory equipCategory, int itemId, out Sprite sprite)
    {
        // Tuple.Create gives a key with value equality, so a new tuple with the same category and
        // item id finds the cached entry.
        var tuple = Tuple.Create(equipCategory, itemId);
        if (this.Sprites.ContainsKey(tuple))
        {
            sprite = this.Sprites[tuple];
            return true;
        }
        // Also the result when that item's load failed, because a failed load never adds an entry.
        sprite = null;
        return false;
    }

    /// <summary>
    /// Starts the async.
    /// </summary>
    /// <returns>The async.</returns>
    private IEnumerator Start()
    {
        // ※ チュートリアルの年齢確認でクエスト選択に戻ってくることがある
        // クエスト選択から呼ばれていないことを確認する
        if (!SingletonMonoBehaviour<CameraController>.Instance)
        {
            // Nothing has been loaded yet and no unload handler is registered, so leaving here
            // needs no cleanup.
            yield break;
        }

        // The result comes over from the battle scene in the data holder, unless it was given.
        if (this.QuestResultDto == null)
        {
            this.QuestResultDto = SingletonMonoBehaviour<QuestResultDataHolder>.Instance.QuestResult;
        }
        // The multi quest flag is taken from the result once, here, and later handlers read it
        // without checking the data again.
        this.IsMultiQuest = this.QuestResultDto.IsMultiQuest;

        // Every bundle added to _assetBundles is unloaded when this object is destroyed. The list
        // is read only at that time, so bundles loaded after this line are still included. Loaded
        // objects are kept in memory (unloadAllLoadedObjects false).
        this.OnDestroyAsObservable().Subscribe(_ =>
            this._assetBundles
                .Where(x => !string.IsNullOrEmpty(x.AssetBundlePath))
                .ForEach(x => AssetBundleManager.UnloadAssetBundle(x.AssetBundlePath, unloadAllLoadedObjects: false, force: false)));

        // The subtitle names the quest's area.
        this.SubTitle.text = this.QuestResultDto.QuestMaster.Name;

        // Icons of the dropped items, keyed by category and item id. Characters show their own
        // icon and are never looked up.
        var equipItemStocks = this.GetDropItems()
            .Where(x => x.EquipCategory != EquipCategory.キャラクター)
            .Select(x => Tuple.Create(x.EquipCategory, x.ItemId))
            .ToArray();
        // With no equipment drops the loop is skipped and the screen builds at once.
        if (equipItemStocks.Any())
        {
            foreach (var item in equipItemStocks)
            {
                // Several drops can share one category and item id pair; each distinct
                // pair is loaded only once, and later duplicates reuse the cached sprite.
                if (this.Sprites.ContainsKey(item))
                {
                    continue;
                }
                // One bundle per distinct category and item id pair.
                var assetBundles = AssetBundlePath.GetItemAssetBundleStruct(item.Item1, item.Item2);
                // Each load is awaited before the next one starts, so icons load one at a time in
                // drop order. The error callback does nothing, so a failed icon leaves no cache
                // entry and Start carries on.
                yield return
                    ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundles).StartAsCoroutine(
                        sprite => {
                            // The sprite is cached for TryGetSprite, and the bundle is recorded so
                            // the destroy handler unloads it.
                            this.Sprites[item] = sprite;
                            this._assetBundles.Add(assetBundles);
                        },
                        ex => { });
            }
        }

        // Created only after the sprite loop, so CharacterDetail and EffectController stay null
        // while icons are loading.
        var characterDetailObject = Instantiate(this.CharacterDetailPrefab);
        this.CharacterDetail = characterDetailObject.GetComponent<CharacterDetailPrefabController>();

        var effectObject = Instantiate(this.CharacterResultEffectPrefab);
        // Adds the controller if the prefab does not already carry one.
        this.EffectController = effectObject.GetOrAddComponent<QuestResultEffectPrefabController>();

        // The gauge and item-get effects start loading before the slider runs, because the slider
        // and the drop animations play them.
        this._systemSePrepareList.ForEach(SystemSeController.Prepare);

        // The evidence panel gets the result before the other calls on it. The rewards count
        // coroutine then runs alongside the experience slider below rather than before it.
        this.QuestResultEvidence.SetData(this.QuestResultDto);
        this.QuestResultEvidence.OnAlreadyClear();
        this.StartCoroutine(this.QuestResultEvidence.IncrementRewardsCount());

        // Slides from BeforeExp to AfterExp. On both error and completion the next button is shown
        // and made clickable, and the global user info is replaced by the result's. Only
        // completion can show the rank-up notice and starts OnClear.
        Observable.FromCoroutine<int>((observer, cancel) =>
                this.QuestResultEvidence.ExpSliderController.OnSlideAsync(observer, cancel, this.QuestResultDto.BeforeExp, this.QuestResultDto.AfterExp, 1f))
            .Subscribe(
                __ => { },
                ex =>
                {
                    this.QuestResultEvidence.NextButton.GetComponent<CanvasGroup>().alpha = 1f;
                    this.QuestResultEvidence.NextButton.interactable = true;
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = this.QuestResultDto.UserInfo;
                },
                () =>
                {
                    // ランクアップした場合
                    if (this.QuestResultDto.BeforeExp.Level < this.QuestResultDto.AfterExp.Level)
                    {
                        // Read before the global user info is overwritten a few lines below, so it
                        // still holds the pre-quest maximums. Each comparison therefore lists only
                        // the stats that grew: a deck cost of 40 before and 45 after adds a line
                        // showing 40 → 45.
                        var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
                        // The empty entry puts a blank line after the rank text once the messages
                        // are joined.
                        var messages = new List<string>
                        {
                            string.Format("Rankが<color=orange> {0} </color>にアップしました。", this.QuestResultDto.AfterExp.Level),
                            string.Empty
                        };
                        if (userInfo.MaxActionPoint < this.QuestResultDto.UserInfo.MaxActionPoint)
                        {
                            messages.Add(string.Format("\u3000ＡＰ\u3000： {0} → <color=orange>{1}</color>", userInfo.MaxActionPoint, this.QuestResultDto.UserInfo.MaxActionPoint));
                        }
                        if (userInfo.MaxDeckCost < this.QuestResultDto.UserInfo.MaxDeckCost)
                        {
                            messages.Add(string.Format("ＣＯＳＴ： {0} → <color=orange>{1}</color>", userInfo.MaxDeckCost, this.QuestResultDto.UserInfo.MaxDeckCost));
                        }
                        if (userInfo.MaxFriendCount < this.QuestResultDto.UserInfo.MaxFriendCount)
                        {
                            messages.Add(string.Format("フレンド： {0} → <color=orange>{1}</color>", userInfo.MaxFriendCount, this.QuestResultDto.UserInfo.MaxFriendCount));
                        }
                        // This line is added on every rank up, whether or not any maximum changed.
                        messages.Add("APが全回復しました。");
                        // The messages are joined with the platform newline into one notice body.
                        NoticeManager.Instance.CreateNoticeShort("Rank Up!", string.Join(Environment.NewLine, messages.ToArray()), "OK", null);
                    }
                    this.QuestResultEvidence.NextButton.GetComponent<CanvasGroup>().alpha = 1f;
                    this.QuestResultEvidence.NextButton.interactable = true;
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = this.QuestResultDto.UserInfo;
                    this.StartCoroutine(this.QuestResultEvidence.OnClear());
                });
    }

    /// <summary>
    /// Raises the next quest result evidence event.
    /// </summary>
    public void OnNextQuestResultEvidence()
    {
        // The summary is built before the switch, so it is ready when the panel appears. The
        // global header is shown only once the switch finishes.
        this.QuestResultDamageSummary.CreateDamageSummary(this.QuestResultDto.DamagePointSummaries);
        this.StartCoroutine(
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { this.QuestResultEvidence.gameObject },
                new[] { this.QuestResultDamageSummary.gameObject },
                onComplete: () => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true));
    }

    /// <summary>
    /// Raises the next damage summary event.
    /// </summary>
    public void OnNextDamageSummary()
    {
        // The luck drop panel's next button stays hidden until its switch completes.
        this.QuestResultLuckDrop.SetData(this.QuestResultDto.UserQuestResults);
        this.StartCoroutine(
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { this.QuestResultDamageSummary.gameObject },
                new[] { this.QuestResultLuckDrop.gameObject },
                onComplete: () => {
                    this.QuestResultLuckDrop.NextButton.GetComponent<CanvasGroup>().alpha = 1f;
                    this.QuestResultLuckDrop.NextButton.interactable = true;
                }));
    }

    /// <summary>
    /// Raises the next luck drop result event.
    /// </summary>
    public void OnNextLuckDropResult()
    {
        // シングルクエストの場合、とりあえずここで終わり
        if (!this.IsMultiQuest)
        {
            // Single quests skip the rare drop panel and enter the total drop panel from the luck
            // drop panel.
            this.OnLoadQuestResultTotalDrop(false);
            return;
        }

        this.QuestResultRareDrop.SetData(this.QuestResultDto.UserQuestResults);
        // Only created here. The switch and the fit are handed to a coroutine runner only in the
        // rare item branch below.
        var op1 =
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] {this.QuestResultLuckDrop.gameObject},
                new[] {this.QuestResultRareDrop.gameObject});

        // IsGetRareItem is read after both SetData and this call. When it is false, neither
        // enumerator is run, and the flow goes straight to the total drop panel from the luck drop
        // panel.
        var op2 = this.QuestResultRareDrop.OnFit(this.QuestResultDto.UserQuestResults);

        if (this.QuestResultRareDrop.IsGetRareItem)
        {
            // The switch and the fit are passed together with a callback. The callback enables the
            // item buttons and then the next button.
            this.StartCoroutineContinue(new[] {op1, op2}, () =>
            {
                this.QuestResultRareDrop.SetPrefabButtonEnabled();
                this.QuestResultRareDrop.NextButton.GetComponent<CanvasGroup>().alpha = 1f;
                this.QuestResultRareDrop.NextButton.interactable = true;
            });
        }
        else
        {
            this.OnLoadQuestResultTotalDrop(false);
        }
    }

    /// <summary>
    /// Raises the next rare drop result event.
    /// </summary>
    public void OnNextRareDropResult()
    {
        // Passing true makes the total drop panel replace the rare drop panel rather than the luck
        // drop panel.
        this.OnLoadQuestResultTotalDrop(true);
    }

    /// <summary>
    /// Loads the total drop panel.
    /// </summary>
    /// <param name="rareDropResult">If set to <c>true</c> rare drop result.</param>
    public void OnLoadQuestResultTotalDrop(bool rareDropResult)
    {
        // Each getter returns null for an absent or empty list, so the setter for an empty
        // category is skipped.
        var normalSouls = GetNormalSouls();
        if (normalSouls != null)
        {
            this.QuestResultTotalDrop.SetNormalSoulDropData(normalSouls);
        }
        var normalTreasures = GetNormalTreasures();
        if (normalTreasures != null)
        {
            this.QuestResultTotalDrop.SetNormalTreasureDropData(normalTreasures);
        }
        // Rare drops are filtered to the current player's own result, while normal and luck drops
        // cover all players.
        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        var rareSouls = GetRareSouls(uid);
        if (rareSouls != null)
        {
            this.QuestResultTotalDrop.SetRareSoulDropData(rareSouls);
        }
        var rareTreasures = GetRareTreasures(uid);
        if (rareTreasures != null)
        {
            this.QuestResultTotalDrop.SetRareTreasureDropData(rareTreasures);
        }
        var luckSouls = GetLuckSouls();
        if (luckSouls != null)
        {
            this.QuestResultTotalDrop.SetLuckSoulDropData(luckSouls);
        }
        var luckTreasures = GetLuckTreasures();
        if (luckTreasures != null)
        {
            this.QuestResultTotalDrop.SetLuckTreasureDropData(luckTreasures);
        }
        // The flag picks which panel is hidden: true for the rare drop panel, false for the luck
        // drop panel.
        var op1 =
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { rareDropResult ? this.QuestResultRareDrop.gameObject : this.QuestResultLuckDrop.gameObject},
                new[] { this.QuestResultTotalDrop.gameObject });

        var op2 = this.QuestResultTotalDrop.OnDropItemReverse();
        // The remaining work is wrapped as a coroutine and passed after the switch and the reverse
        // animation.
        var op3 = this.ConvertToCoroutine(() =>
        {
            this.QuestResultTotalDrop.PrefabControllers
                .ForEach(x =>
                {
                    // アニメーション終了するまではボタンを触られなくしているのでここで解除する
                    if (x.EquipCategory == EquipCategory.キャラクター)
                    {
                        // Character icons were left unclickable during the animation; only
                        // character entries are re-enabled.
                        x.CharacterIconController.Button.enabled = true;
                    }
                });

            // The tutorial status and the tutorial state are different enum types, so both sides
            // are cast to int before comparing.
            if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial
                && (int)SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus == (int)TutorialState.Gacha)
            {
                SingletonMonoBehaviour<TutorialStateManager>.Instance
                    .StartTutorial(ClientTutorialState.その他機能のチュートリアル終了);
            }

            // Shows the total drop panel's next button and makes it clickable.
            Action nextAction = () =>
            {
                this.QuestResultTotalDrop.NextButton.GetComponent<CanvasGroup>().alpha = 1f;
                this.QuestResultTotalDrop.NextButton.interactable = true;
            };

            // 自動売却された場合
            if (this.QuestResultDto.AutoSellResult != null
                    && this.QuestResultDto.AutoSellResult.SoldCharacterCount > 0)
            {
                var message =
                    $"キャラクターを<color=yellow>{this.QuestResultDto.AutoSellResult.SoldCharacterCount}</color>体売却しました。{Environment.NewLine}売却ゴルド：<color=yellow>{this.QuestResultDto.AutoSellResult.AddGold.ToString("##,###")}</color>";
                NoticeManager.Instance.CreateNoticeShort("自動売却", message, "OK", () =>
                {
                    nextAction();
                });
            }
            // The next button is enabled here whether or not the auto-sell notice was shown.
            nextAction();
        });
       // Switch, reverse animation and the final step are handed over together.
       this.StartCoroutineContinue(new []{op1, op2, op3});
    }

    /// <summary>
    /// Raises the next total drop event.
    /// </summary>
    public void OnNextTotalDrop()
    {
        // フレンド申請なしで次のロードへ
        Action loadNew = () =>
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(this.QuestResultDto.QuestType != QuestType.聖域 ? "QuestSelectScene" : "SanctuaryQuestSelectScene");

        // フレンド申請あり
        if (this.CanGotoFriendApply)
        {
            // The list of players who get a friend request button.
            IEnumerable<FriendUserDto> users;

            // マルチクエストの場合、自分以外
            if (this.IsMultiQuest)
            {
                // In a multi quest, every other player in the result except the current user. The
                // query is lazy and runs when CreateButton enumerates it.
                users = 
                    this.QuestResultDto.UserQuestResults
                        .Where(x => x.UserDto.Uid != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
                        .Select(x => x.UserDto);
            }
            else
            {
                // In a single quest, the helper user alone.
                users = new[]
                {
                    this.QuestResultDto.HelperUser
                };
            }

            // loadNew is passed along, so the friend panel can continue to the scene load itself.
            var op1 = this.QuestResultFriendApply.CreateButton(users, loadNew);

            var op2 =
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[] { this.QuestResultTotalDrop.gameObject }, new[] { this.QuestResultFriendApply.gameObject });

            var op3 = this.QuestResultFriendApply.OnSlideAsync();
            var op4 = this.QuestResultFriendApply.ShowPopUp();

            // The four steps are handed to the coroutine runner together.
            this.StartCoroutineContinue(new []{op1, op2, op3, op4});
        }
        // ロードするだけ
        else
        {
            // Sanctuary quests return to the sanctuary quest select scene; every other quest type
            // returns to the normal quest select scene.
            loadNew();
        }
    }

    /// <summary>
    /// Raises the next gacha tutorial event.
    /// </summary>
    public void OnNextGachaTutorial()
    {
        // The total drop panel is hidden before the tutorial step that leads from the result to
        // home begins.
        this.QuestResultTotalDrop.gameObject.SetActive(false);
        SingletonMonoBehaviour<TutorialStateManager>.Instance
            .StartTutorial(ClientTutorialState.バトルリザルトからホームへ);
    }

    /// <summary>
    /// Every item dropped to the player: normal drops, own rare drops and everyone's luck drops.
    /// </summary>
    private IEnumerable<QuestRewardItemDto> GetDropItems()
    {
        // The uid limits rare drops to the current player.
        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        // The getters return null for empty lists, so nulls are removed before flattening. The
        // sequence is lazy and is enumerated once in Start.
        return new[] { GetNormalSouls(), GetNormalTreasures(), GetRareSouls(uid), GetRareTreasures(uid), GetLuckSouls(), GetLuckTreasures() }
            .Where(x => x != null)
            .SelectMany(x => x);
    }

    /// <summary>
    /// Normals the souls.
    /// </summary>
    /// <returns>The souls.</returns>
    private QuestRewardItemDto[] GetNormalSouls()
    {
        // Null for both an absent and an empty list; otherwise the items are copied into a new
        // array.
        return
            this.QuestResultDto.NormalSoulItems != null
            && this.QuestResultDto.NormalSoulItems.Any() ?
                this.QuestResultDto.NormalSoulItems.ToArray() : null;
    }

    /// <summary>
    /// Normals the treasures.
    /// </summary>
    /// <returns>The treasures.</returns>
    private QuestRewardItemDto[] GetNormalTreasures()
    {
        return
            this.QuestResultDto.NormalTreasureItems != null
            && this.QuestResultDto.NormalTreasureItems.Any() ?
                this.QuestResultDto.NormalTreasureItems.ToArray() : null;
    }

    /// <summary>
    /// Luckies the souls.
    /// </summary>
    /// <returns>The souls.</returns>
    private QuestRewardItemDto[] GetLuckSouls()
    {
        // Character-category luck items from every player's result. Each result's LuckItems is
        // enumerated without a null check, so it must be non-null.
        var list =
            this.QuestResultDto.UserQuestResults
                .SelectMany(x =>
                    x.LuckItems
                        .Where(item => item.EquipCategory == EquipCategory.キャラクター)
                        .Select(y => y)).ToArray();
        return list != null && list.Any() ? list : null;
    }

    /// <summary>
    /// Luckies the treasures.
    /// </summary>
    /// <returns>The treasures.</returns>
    private QuestRewardItemDto[] GetLuckTreasures()
    {
        // The counterpart of GetLuckSouls: every non-character luck item from all players.
        var list =
            this.QuestResultDto.UserQuestResults
                .SelectMany(x =>
                    x.LuckItems
                        .Where(item => item.EquipCategory != EquipCategory.キャラクター)
                        .Select(y => y)).ToArray();
        return list != null && list.Any() ? list : null;
    }

    /// <summary>
    /// Rares the souls.
    /// </summary>
    /// <returns>The souls.</returns>
    private QuestRewardItemDto[] GetRareSouls(int uid)
    {
        // Null when the current player has no entry in the results, which makes the method return
        // null.
        var data = this.QuestResultDto.UserQuestResults.FirstOrDefault(x => x.UserDto.Uid == uid);
        return data != null && data.RareSoulItems != null && data.RareSoulItems.Any() ?
                data.RareSoulItems : null;
    }

    /// <summary>
    /// Rares the treasures.
    /// </summary>
    /// <returns>The treasures.</returns>
    private QuestRewardItemDto[] GetRareTreasures(int uid)
    {
        // The same lookup as GetRareSouls, but it returns the rare treasure list.
        var data = this.QuestResultDto.UserQuestResults.FirstOrDefault(x => x.UserDto.Uid == uid);
        return data != null && data.RareTreasureItems != null && data.RareTreasureItems.Any() ?
            data.RareTreasureItems : null;
    }

    /// <summary>
    /// Shows the character detail.
    /// </summary>
    /// <param name="panel">Current panel.</param>
    /// <param name="userEquipCharacter">User equip character.</param>
    /// <param name="nextPanel">Panel to return to.</param>
    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter, Panel nextPanel)
    {
        // The detail panel replaces the given panel under a fixed title. Of the last two
        // callbacks, one shows the global header and the other fills the detail with the character
        // and a return action that calls SwitchPanel with nextPanel.
        this.StartCoroutine(
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { panel },
                new[] { this.CharacterDetail.gameObject },
                "キャラクター詳細",
                string.Empty,
                null,
                () => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true,
                () => this.CharacterDetail.Set(userEquipCharacter, () => this.SwitchPanel(nextPanel), false, null)));
    }

    /// <summary>
    /// Switches from the character detail to the next panel.
    /// </summary>
    /// <param name="nextPanel">Next panel.</param>
    public void SwitchPanel(Panel nextPanel)
    {
        // Both cases hide the global header again after switching. A value outside the enum
        // throws.
        switch (nextPanel)
        {
            case Panel.QuestResultTotalDrop:
                this.StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { this.CharacterDetail.gameObject },
                        new[] { this.QuestResultTotalDrop.gameObject },
                        string.Empty,
                        string.Empty,
                        null,
                        () => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false));
                break;
            case Panel.QuestResultFriend:
                this.StartCoroutine(
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] { this.CharacterDetail.gameObject },
                        new[] { this.QuestResultFriendApply.gameObject },
                        string.Empty,
                        string.Empty,
                        null,
                        () => SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false));
                break;
            default:
                throw new ArgumentOutOfRangeException("nextPanel");
        }
    }

    /// <summary>
    /// The two panels that the character detail can return to.
    /// </summary>
    public enum Panel
    {
        QuestResultTotalDrop,
        QuestResultFriend
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    public void OnDestroy()
    {
        // Records the home scene in the scene history when the result screen is torn down.
        GlobalSceneHistory.AddHistory("HomeScene");

        // The holder supplied this screen's result in Start. It is destroyed together with the
        // screen.
        if (SingletonMonoBehaviour<QuestResultDataHolder>.Instance)
        {
            Destroy(SingletonMonoBehaviour<QuestResultDataHolder>.Instance.gameObject);
        }

        // Home music is played only when a music controller exists.
        if (SingletonMonoBehaviour<BgmController>.Instance)
        {
            BgmController.Play(BGM.ホームテーマ, 0f);
        }
        // Frees assets that nothing references any longer, such as the cached item sprites once
        // this object is gone.
        Resources.UnloadUnusedAssets();
        // The singleton base's own teardown runs last.
        base.OnDestroy();
    }
}
