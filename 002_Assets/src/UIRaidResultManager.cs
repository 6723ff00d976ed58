/*
 * Runs the raid result screen. Start reads the result stored in RaidResultDataHolder, prepares
 * sounds, the effect object and the character detail view, then loads one sprite for each distinct
 * reward item into a cache. Only after that does it fill the quest result panel and animate the
 * experience slider. Each button handler then moves one step through a fixed panel sequence: quest
 * result, record, ranking, total drops, friend apply, and finally back to RaidModeScene. Every
 * step re-enables the shown panel's Next button at its end. Drop lists come from the shared
 * ResultDto, and the rare ones are narrowed to the current user's uid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
public class UIRaidResultManager : SingletonMonoBehaviour<UIRaidResultManager>
{
    [SerializeField]
    public UIRaidQuestResultController RaidQuestResultPanel;
    [SerializeField]
    public UIRaidRecordResultController RaidRecordResultPanel;
    [SerializeField]
    public UIRaidRankingResultController RaidRankingResultPanel;
    [SerializeField]
    public UIRaidTotalDropResultController RaidTotalDropResultPanel;
    [SerializeField]
    public QuestResultFriendApplyController QuestResultFriendApply;
    [SerializeField]
    public Text TitleText;
    [SerializeField]
    public GameObject CharacterDetailPrefab;
    [SerializeField]
    public GameObject CharacterResultEffectPrefab;
    /// <summary>
    /// Reward sprites keyed by category and item id. Tuple compares by value, so equal pairs share
    /// one entry. Start fills this cache and TryGetSprite reads it.
    /// </summary>
    private readonly Dictionary<Tuple<EquipCategory, int>, Sprite> Sprites = new Dictionary<Tuple<EquipCategory, int>, Sprite>();
    private readonly List<SystemSE> _systemSePrepareList = new List<SystemSE>
    {
        SystemSE.ゲージ,
        SystemSE.アイテムゲット
    };
    /// <summary>
    /// Bundles whose sprite loaded successfully; the destroy subscription in Start unloads each of
    /// them.
    /// </summary>
    private readonly List<AssetBundleStruct> _assetBundles = new List<AssetBundleStruct>();
    /// <summary>
    /// Display label for each bonus record type; these are public for other components and not read
    /// in this class.
    /// </summary>
    public readonly Dictionary<RaidRecordType, string> RaidBonusTexts = new Dictionary<RaidRecordType, string>
    {
        {
            RaidRecordType.ホストボーナス, "ホストボーナス"
        },
        {
            RaidRecordType.マックスダメージボーナス, "マックスダメージボーナス"
        },
        {
            RaidRecordType.ラストアタックボーナス, "ラストアタックボーナス"
        }
    };

    /// <summary>
    /// Panels that the character detail view can return to; SwitchPanel has one case per value.
    /// </summary>
    public enum Panel
    {
        QuestResultTotalDrop = 0,
        QuestResultFriend = 1,
    }

    /// <summary>
    /// Taken from the holder in Start; every handler and drop getter reads it, so they rely on
    /// Start having run first.
    /// </summary>
    public RaidBattleResultDto ResultDto { get; set; }
    public CharacterDetailPrefabController CharacterDetail { get; private set; }
    public QuestResultEffectPrefabController EffectController { get; private set; }

    /// <summary>
    /// Returns false with a null sprite when the pair was never loaded, for example when its bundle
    /// load failed in Start.
    /// </summary>
    public bool TryGetSprite(EquipCategory equipCategory, int itemId, out Sprite sprite)
    {
        var tuple = Tuple.Create(equipCategory, itemId);
        if (Sprites.ContainsKey(tuple))
        {
            sprite = Sprites[tuple];
            return true;
        }

        sprite = null;
        return false;
    }

    /// <summary>
    /// Runs as a coroutine: each sprite load is awaited in turn, so the panels are filled only
    /// after every distinct reward has been tried.
    /// </summary>
    private IEnumerator Start()
    {
        // リソース開放
        this.OnDestroyAsObservable().Subscribe(_ =>
        {
            _assetBundles
                .Where(x => !string.IsNullOrEmpty(x.AssetBundlePath))
                .ForEach(x =>
                    AssetBundleManager.UnloadAssetBundle(x.AssetBundlePath, false, false));
        });

        // RaidResultDataHolder.SetData must have stored the result before this scene starts.
        ResultDto = RaidResultDataHolder.Instance.QuestResult;

        // The gauge and item-get effects start loading before the slider and drops play them.
        _systemSePrepareList.ForEach(SystemSeController.Prepare);

        var effectPrefab = Resources.Load<GameObject>("Prefabs/Results/QuestResult/QuestResultEffectPrefab");
        // The effect object is parented under this manager and allocated before any panel can use
        // it.
        var objEffectPrefab = Instantiate(effectPrefab);
        EffectController = objEffectPrefab.GetComponent<QuestResultEffectPrefabController>();
        objEffectPrefab.transform.SetParent(transform);
        EffectController.Allocate();

        // Kept inactive until ShowCharacterDetail switches it in.
        CharacterDetail = Instantiate(CharacterDetailPrefab).GetComponent<CharacterDetailPrefabController>();
        CharacterDetail.transform.SetParent(transform);
        CharacterDetail.gameObject.SetActive(false);

        // 報酬アイコンのロード
        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        var rewardItems = new List<QuestRewardItemDto>();
        // The drop getters return null for missing or empty lists, so an empty array stands in and
        // nothing is added.
        rewardItems.AddRange(GetNormalSouls() ?? new QuestRewardItemDto[0]);
        rewardItems.AddRange(GetNormalTreasures() ?? new QuestRewardItemDto[0]);
        rewardItems.AddRange(GetRareSouls(uid) ?? new QuestRewardItemDto[0]);
        rewardItems.AddRange(GetRareTreasures(uid) ?? new QuestRewardItemDto[0]);

        // Prevents loading the same bundle twice: if two rewards are both category A with id 5,
        // only the first triggers a load.
        var loadedKeys = new List<Tuple<EquipCategory, int>>();
        foreach (var reward in rewardItems)
        {
            var key = Tuple.Create(reward.EquipCategory, reward.ItemId);
            if (loadedKeys.Contains(key))
            {
                continue;
            }
            loadedKeys.Add(key);

            var assetBundleStruct = AssetBundlePath.GetItemAssetBundleStruct(reward.EquipCategory, reward.ItemId);

            // Waits for each load before the next. The error callback ignores failures, so a
            // failed item simply has no cache entry.
            yield return ObservableAssetBundle.LoadAssetBundleAsync<Sprite>(assetBundleStruct)
                .StartAsCoroutine(sprite =>
                {
                    Sprites[key] = sprite;
                    _assetBundles.Add(assetBundleStruct);
                }, ex => { });
        }

        // 初期化 (the ranking, drop and friend panels read ResultDto from this manager themselves)
        RaidQuestResultPanel.SetData(ResultDto);
        RaidQuestResultPanel.OnAlreadyClear();
        StartCoroutine(RaidQuestResultPanel.IncrementRewardsCount());

        // The error and completion paths both enable Next and store the new UserInfo globally, so
        // the player can continue even if the slider animation fails.
        Observable.FromCoroutine<int>((observer, cancel) => RaidQuestResultPanel.ExpSliderController
                .OnSlideAsync(observer, cancel, ResultDto.BeforeExp, ResultDto.AfterExp, 1f))
            .Subscribe(
                _ => { },
                ex =>
                {
                    RaidQuestResultPanel.NextButton.GetComponent<CanvasGroup>().alpha = 1;
                    RaidQuestResultPanel.NextButton.interactable = true;
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = ResultDto.UserInfo;
                },
                () =>
                {
                    // The global UserInfo still holds pre-battle values here. For example, if max
                    // AP was 100 and the result says 105, a line "AP: 100 → 105" is added.
                    if (ResultDto.BeforeExp.Level < ResultDto.AfterExp.Level)
                    {
                        var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
                        // The empty entry becomes a blank line under the headline once the list is
                        // joined with newlines.
                        var messages = new List<string>
                        {
                            string.Format("Rankが<color=orange> {0} </color>にアップしました。", ResultDto.AfterExp.Level),
                            string.Empty
                        };
                        if (userInfo.MaxActionPoint < ResultDto.UserInfo.MaxActionPoint)
                        {
                            messages.Add(string.Format("\u3000ＡＰ\u3000： {0} → <color=orange>{1}</color>", userInfo.MaxActionPoint, ResultDto.UserInfo.MaxActionPoint));
                        }
                        if (userInfo.MaxDeckCost < ResultDto.UserInfo.MaxDeckCost)
                        {
                            messages.Add(string.Format("ＣＯＳＴ： {0} → <color=orange>{1}</color>", userInfo.MaxDeckCost, ResultDto.UserInfo.MaxDeckCost));
                        }
                        if (userInfo.MaxFriendCount < ResultDto.UserInfo.MaxFriendCount)
                        {
                            messages.Add(string.Format("フレンド： {0} → <color=orange>{1}</color>", userInfo.MaxFriendCount, ResultDto.UserInfo.MaxFriendCount));
                        }
                        messages.Add("APが全回復しました。");
                        NoticeManager.Instance.CreateNoticeShort("Rank Up!", string.Join(Environment.NewLine, messages.ToArray()), "OK", null, string.Empty, null, null, null);
                    }

                    RaidQuestResultPanel.NextButton.GetComponent<CanvasGroup>().alpha = 1;
                    RaidQuestResultPanel.NextButton.interactable = true;
                    // This must come after the comparisons above; replacing UserInfo earlier would
                    // make every stat look unchanged and drop those lines.
                    SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = ResultDto.UserInfo;
                    // Missions cleared in this battle light their stars and show their rewards.
                    StartCoroutine(RaidQuestResultPanel.OnClear());
                });
    }

    /// <summary>
    /// Swaps the quest result panel for the record panel and enables the record panel's Next button
    /// in the last callback passed to SwitchPanel.
    /// </summary>
    public void OnClickNextRecord()
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[]
            {
                RaidQuestResultPanel.gameObject
            },
            new[]
            {
                RaidRecordResultPanel.gameObject
            },
            string.Empty,
            string.Empty,
            null,
            null,
            null,
            () =>
            {
                RaidRecordResultPanel.NextButton.GetComponent<CanvasGroup>().alpha = 1;
                RaidRecordResultPanel.NextButton.interactable = true;
            }));
    }

    /// <summary>
    /// Builds the panel switch and the ranking layout for every participant's result, then hands
    /// both to StartCoroutineContinue with a final action that enables the row buttons and Next.
    /// </summary>
    public void OnClickNextRanking()
    {
        var preparation1 = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[]
            {
                RaidRecordResultPanel.gameObject
            },
            new[]
            {
                RaidRankingResultPanel.gameObject
            });
        var preparation2 = RaidRankingResultPanel.OnFit(ResultDto.UserQuestResults);

        this.StartCoroutineContinue(
            new[]
            {
                preparation1,
                preparation2
            },
            () =>
            {
                RaidRankingResultPanel.SetPrefabButtonEnabled();

                RaidRankingResultPanel.NextButton.GetComponent<CanvasGroup>().alpha = 1;
                RaidRankingResultPanel.NextButton.interactable = true;
            });
    }

    /// <summary>
    /// Each drop list is passed to the panel only when it is non-null, meaning present and
    /// non-empty. Normal drops come from the shared result, while rare drops come only from the
    /// current user's entry. The switch, the drop reveal and the final action are handed to
    /// StartCoroutineContinue together.
    /// </summary>
    public void OnClickNextTotalDrop()
    {
        var normalSoulDrops = GetNormalSouls();
        if (normalSoulDrops != null)
        {
            RaidTotalDropResultPanel.SetNormalSoulDropData(normalSoulDrops);
        }

        var normalTreasureDrops = GetNormalTreasures();
        if (normalTreasureDrops != null)
        {
            RaidTotalDropResultPanel.SetNormalTreasureDropData(normalTreasureDrops);
        }

        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

        var rareSouls = GetRareSouls(uid);
        if (rareSouls != null)
        {
            RaidTotalDropResultPanel.SetRareSoulDropData(rareSouls);
        }

        var rareTreasures = GetRareTreasures(uid);
        if (rareTreasures != null)
        {
            RaidTotalDropResultPanel.SetRareTreasureDropData(rareTreasures);
        }

        var preparation1 = SingletonMonoBehaviour<GlobalNavigatorController>.Instance
            .SwitchPanel(
                new[]
                {
                    RaidRankingResultPanel.gameObject,
                },
                new[]
                {
                    RaidTotalDropResultPanel.gameObject,
                });

        var preparation2 = RaidTotalDropResultPanel
            .OnDropItemReverse();

        var preparation4 = this.ConvertToCoroutine(() =>
        {
            // Character drops get clickable icon buttons, for opening the detail view.
            RaidTotalDropResultPanel.PrefabControllers.ForEach(x =>
            {
                if (x.EquipCategory == EquipCategory.キャラクター)
                {
                    x.CharacterIconController.Button.enabled = true;
                }
            });

            RaidTotalDropResultPanel.NextButton.GetComponent<CanvasGroup>().alpha = 1;
            RaidTotalDropResultPanel.NextButton.interactable = true;
        });

        this.StartCoroutineContinue(new[]
        {
            preparation1,
            preparation2,
            preparation4
        });
    }

    /// <summary>
    /// Offers friend requests to every participant except the current user. Each created button
    /// calls OnClickResultEnd as its callback.
    /// </summary>
    public void OnClickNextFriendApply()
    {
        // フレンド申請対象ID取得
        var applyIds = ResultDto.UserQuestResults
            .Where(x => x.UserDto.Uid != ResultDto.UserInfo.Uid)
            .Select(x => x.UserDto);

        // フレンド申請用ボタン作成
        var preparation1 = QuestResultFriendApply.CreateButton(
            applyIds, OnClickResultEnd);

        // 次パネルに切替
        var preparation2 = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[]
            {
                RaidTotalDropResultPanel.gameObject,
            },
            new[]
            {
                QuestResultFriendApply.gameObject
            },
            string.Empty,
            string.Empty,
            null,
            null,
            null,
            () =>
            {
                QuestResultFriendApply.NextButton.GetComponent<CanvasGroup>().alpha = 1;
                QuestResultFriendApply.NextButton.interactable = true;
            });

        this.StartCoroutineContinue(
            new[]
            {
                preparation1,
                preparation2
            });
    }

    /// <summary>
    /// Destroys the holder so its stored result does not carry into a later scene, plays the home
    /// theme, and loads RaidModeScene.
    /// </summary>
    public void OnClickResultEnd()
    {
        // Unity's bool conversion is false for both a null reference and a destroyed object.
        if (RaidResultDataHolder.Instance)
        {
            Destroy(RaidResultDataHolder.Instance.gameObject);
        }

        //BGMの再生
        BgmController.Play(BGM.ホームテーマ);

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance
            .LoadScene("RaidModeScene");
    }

    /// <summary>
    /// Swaps the given panel for the detail view under the "キャラクター詳細" title. One callback turns the
    /// global header on. Another fills the view with the character and gives it a close action that
    /// returns to nextPanel through SwitchPanel.
    /// </summary>
    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter, Panel nextPanel)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance
            .SwitchPanel(
                new[]
                {
                    panel
                },
                new[]
                {
                    CharacterDetail.gameObject
                }, "キャラクター詳細", string.Empty, null,
                () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true; }, () =>
                {
                    CharacterDetail.Set(userEquipCharacter, () =>
                    {
                        SwitchPanel(nextPanel);
                    });
                }, null));
    }

    /// <summary>
    /// Returns from the detail view to the drop panel or the friend panel and hides the global
    /// header again. Any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public void SwitchPanel(Panel nextPanel)
    {
        switch (nextPanel)
        {
            case Panel.QuestResultTotalDrop:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new[]
                    {
                        CharacterDetail.gameObject
                    },
                    new[]
                    {
                        RaidTotalDropResultPanel.gameObject
                    }, string.Empty, string.Empty, null, () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false; }, null, null));
                break;
            case Panel.QuestResultFriend:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[]
                    {
                        CharacterDetail.gameObject
                    },
                    new[]
                    {
                        QuestResultFriendApply.gameObject
                    }, string.Empty, string.Empty, null, () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false; }, null, null));
                break;
            default:
                throw new ArgumentOutOfRangeException("nextPanel");
        }
    }

    /// <summary>
    /// Returns a copy of the shared list, or null when the list is null or empty, so callers can
    /// skip empty categories.
    /// </summary>
    private QuestRewardItemDto[] GetNormalSouls()
    {
        if (ResultDto.NormalSoulItems != null &&
            ResultDto.NormalSoulItems.Any())
        {
            return ResultDto.NormalSoulItems.ToArray();
        }

        return null;
    }

    private QuestRewardItemDto[] GetNormalTreasures()
    {
        if (ResultDto.NormalTreasureItems != null &&
            ResultDto.NormalTreasureItems.Any())
        {
            return ResultDto.NormalTreasureItems.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Returns the first participant entry matching uid, with its array itself rather than a copy.
    /// Returns null when there is no match or the list is null or empty.
    /// </summary>
    private QuestRewardItemDto[] GetRareSouls(int uid)
    {
        var userQuestResult = ResultDto.UserQuestResults.FirstOrDefault(x => x.UserDto.Uid == uid);

        if (userQuestResult != null &&
            userQuestResult.RareSoulItems != null &&
            userQuestResult.RareSoulItems.Any())
        {
            return userQuestResult.RareSoulItems;
        }

        return null;
    }

    private QuestRewardItemDto[] GetRareTreasures(int uid)
    {
        var userQuestResult = ResultDto.UserQuestResults.FirstOrDefault(x => x.UserDto.Uid == uid);

        if (userQuestResult != null &&
            userQuestResult.RareTreasureItems != null &&
            userQuestResult.RareTreasureItems.Any())
        {
            return userQuestResult.RareTreasureItems;
        }

        return null;
    }

    /// <summary>
    /// Records HomeScene in the scene history and destroys the holder if it still exists; it may
    /// already be gone through OnClickResultEnd. Then it plays the home theme, unloads unused
    /// assets, and finally calls the singleton base's OnDestroy.
    /// </summary>
    public void OnDestroy()
    {
        GlobalSceneHistory.AddHistory("HomeScene");

        if (RaidResultDataHolder.Instance)
        {
            Destroy(RaidResultDataHolder.Instance.gameObject);
        }

        BgmController.Play(BGM.ホームテーマ); //BGMの再生
        Resources.UnloadUnusedAssets();

        base.OnDestroy();
    }
}
