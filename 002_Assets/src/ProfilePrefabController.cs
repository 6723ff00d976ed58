/*
 * Runs a player's profile page. Set clears the page, fetches the ProfileDto for a uid and fills in
 * deck stats, trophy counts and menu icons. It also loads the background art and the character
 * motion and effect prefabs. The background coroutine polls until the new profile has arrived, and
 * OnSuccess waits for the background to finish before it shows the scene or ends loading. The icon
 * buttons wired in Start use the latest profile to open the timeline or talk scenes, or to swap to
 * the collection or trophy panels. Loaded prefabs go into two static caches that every instance
 * shares.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Assets.Scripts.UI;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Profile;
using Burst.Shared.Dto.TalkList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.User;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfilePrefabController : MonoBehaviour
{
    /// <summary>
    /// プロフィールのページタイトル
    /// </summary>
    public string MainTitle { get; set; }

    public Image Background;

    public Text PartyName;

    public Text ArenaRank;

    public FriendButtonController FriendButtonController;

    public GameObject MainPanel;

    public GameObject CollectionPanel;

    public GameObject TrophyPanel;

    public GameObject[] Icons;

    public Text TrophyGoldCount;

    public Text TrophySilverCount;

    public Text TrophyBronzeCount;

    public Text TalkUnReadCountText;

    public GameObject TalkUnReadCountIcon;

    private UIProfileDeckPrefabController _uiProfileDeckPrefabController;

    /// <summary>
    /// デッキ状態を表す情報一覧
    /// </summary>
    public GameObject ProfileDeckParent;

    public Text OffenseText;

    public Text DefenseText;

    public Text HpText;

    public Text CostText;

    public GameObject ProfileDeckPrefab;

    /// <summary>
    /// Built in Awake from the inspector array, so Icons needs at least seven entries or Awake
    /// throws.
    /// </summary>
    private Dictionary<IconIndex, GameObject> _iconDict;

    public enum IconIndex
    {
        フレンド,

        トーク,

        図鑑,

        タイムライン,

        金トロフィー,

        銀トロフィー,

        銅トロフィー
    }

    void Awake()
    {
        // The mapping follows array order, not enum order: Icons[1] is トーク and Icons[3] is タイムライン,
        // while the enum lists 図鑑 before タイムライン.
        _iconDict = new Dictionary<IconIndex, GameObject>()
        {
            { IconIndex.フレンド, Icons[0] },
            { IconIndex.タイムライン, Icons[3] },
            { IconIndex.図鑑, Icons[2] },
            { IconIndex.トーク, Icons[1] },
            { IconIndex.金トロフィー, Icons[4] },
            { IconIndex.銀トロフィー, Icons[5] },
            { IconIndex.銅トロフィー, Icons[6] }
        };
    }

    private ProfileDto _profileDto;

    /// <summary>
    /// Static cache of character motion prefabs keyed by character master Id. It is shared by every
    /// instance and outlives this page, so each prefab is loaded only once.
    /// </summary>
    public static readonly Dictionary<int, GameObject> MotionDict = new Dictionary<int, GameObject>();

    /// <summary>
    /// Static cache of effect prefabs keyed by element, filled only for characters at or above the
    /// effect rarity threshold.
    /// </summary>
    public static readonly Dictionary<ElementType, GameObject> EffectDict = new Dictionary<ElementType, GameObject>();

    /// <summary>
    /// キャンセルボタンから戻ったときに呼ばれるアクション
    /// </summary>
    private UnityAction _backAction;

    /// <summary>
    /// When true, OnSuccess runs the navigator's ShowScene transition; otherwise it just ends the
    /// loading overlay.
    /// </summary>
    private bool _isShowScene;

    /// <summary>
    /// Runs as a coroutine so the button wiring happens after one frame, once the deck controller
    /// reference is cached.
    /// </summary>
    private IEnumerator Start()
    {
        _uiProfileDeckPrefabController = ProfileDeckPrefab.GetComponent<UIProfileDeckPrefabController>();

        yield return null;

        GlobalObject.Instance.ProfileTargetUid = _targetUid;

        // The gold, silver and bronze trophy icons all open the timeline scene for the viewed
        // user. Their back action returns to this profile.
        foreach (var item in _iconDict.Where(x => x.Key == IconIndex.金トロフィー || x.Key == IconIndex.銀トロフィー || x.Key == IconIndex.銅トロフィー).ToArray())
        {
            item.Value.GetComponent<Button>().onClick.AddListener(() =>
            {
                ProfileDeckParent.SetActive(false);
                // Fetched at click time, because GetProfileBackAction resets the scene history to
                // the current scene.
                var action = GetProfileBackAction();
                GlobalObject.Instance.TimelineSceneParams = new TimelineSceneParams()
                {
                    IsTeam = false,
                    TargetUid = _targetUid,
                    BackAction = new UnityAction(() => action())
                };
                GlobalNavigatorController.Instance.LoadScene("TimelineScene");
            });
        }

        // The collection button has two subscriptions. The listener swaps to the collection panel
        // and passes SwitchPanel as its way back. The observable plays the voice only on the
        // viewer's own profile.
        var collectionButton = _iconDict[IconIndex.図鑑].GetComponent<Button>();
        collectionButton.onClick.AddListener(() =>
        {
            GlobalObject.Instance.ProfileTargetUid = _targetUid;
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new GameObject[] { MainPanel }, new GameObject[] { CollectionPanel }, "図鑑", string.Empty, SwitchPanel, new UnityAction(() =>
            {
                ProfileDeckParent.SetActive(false);
            }), null, null));
        });
        collectionButton.OnClickAsObservable()
            .Where(_ => _targetUid == GlobalObject.Instance.UserInfo.Uid)
            .Subscribe(_ => gameObject.PlayVoiceAsync(Voice.あなたのキャラクター図鑑です, 3f).Subscribe(), ex => { });

        // The icon stored under タイムライン opens the trophy panel, titled with the profile's nickname.
        var trophyButton = _iconDict[IconIndex.タイムライン].GetComponent<Button>();
        trophyButton.OnClickAsObservable().Subscribe(_ =>
        {
            GlobalObject.Instance.ProfileTargetUid = _targetUid;
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new GameObject[] { MainPanel }, new GameObject[] { TrophyPanel }, UITrophyController.GetTrophyTitleText(_profileDto.Nickname), string.Empty, SwitchPanel, new UnityAction(() =>
            {
                ProfileDeckParent.SetActive(false);
            }), null, null));
        }, ex => { });
        trophyButton.OnClickAsObservable()
            .Subscribe(_ => gameObject.PlayVoiceAsync(new Voice[] { Voice.トロフィー一覧です, Voice.カテゴリーをタップすると詳細を閲覧する事ができます }, 3f, 0f).Subscribe(), ex => { });

        // Pausing and resuming the deck coroutine with ProfileDeckParent's visibility lets the
        // deck animation carry on from where it stopped. It is skipped until SetDeckView has
        // created the coroutine.
        ProfileDeckParent.transform.OnEnableAsObservable()
            .Where(_ => _deckCoroutine != null)
            .Subscribe(_ => StartCoroutine(_deckCoroutine), ex => { });
        ProfileDeckParent.transform.OnDisableAsObservable()
            .Where(_ => _deckCoroutine != null)
            .Subscribe(_ => StopCoroutine(_deckCoroutine), ex => { });

        // Talk opens only for team members or friends. If a friend request can be sent, a notice
        // offers to send it. Any other status, such as a pending request, does nothing.
        _iconDict[IconIndex.トーク].GetComponent<Button>().OnClickAsObservable()
            .Subscribe(_ =>
            {
                if (_profileDto.IsTeamMember || FriendButtonController.FriendStatus.Value == Burst.Shared.Common.AppCode.FriendStatus.フレンド)
                {
                    ProfileDeckParent.SetActive(false);
                    // UITalkManager.TargetTalk is static, so it must be set before TalkScene loads
                    // and reads it.
                    var targetTalk = new TalkDto()
                    {
                        Uid = _profileDto.Uid,
                        Nickname = _profileDto.Nickname,
                        LeaderCharacterId = _profileDto.LeaderCharacterId,
                        LeaderCharacterElementType = _profileDto.LeaderElementType
                    };
                    UITalkManager.TargetTalk = targetTalk;
                    var action = GetProfileBackAction();
                    GlobalNavigatorController.Instance.LoadScene("TalkScene", backAction: () => action());
                }
                else if (FriendButtonController.FriendStatus.Value == Burst.Shared.Common.AppCode.FriendStatus.申請可能)
                {
                    NoticeManager.Instance.CreateNoticeShort("フレンド申請",
                        string.Join(Environment.NewLine, "トークはフレンドか", "チームメンバーのみと行えます。", "フレンド申請しますか？"), "申請する", FriendButtonController.ExecuteApply, "キャンセル");
                }
            }, ex => { });
    }

    /// <summary>
    /// Entry point for showing a profile; a uid of 0 means the signed-in user.
    /// </summary>
    public void Set(int uid, UnityAction backAction = null, bool isShowScene = false)
    {
        // Initilize must run first: clearing _profileDto makes the background coroutine wait for
        // the new response instead of using the previous profile.
        Initilize();
        StartCoroutine(GetAssetBunedleBackground());
        StartCoroutine(SetCoroutinue(uid, backAction, isShowScene));
    }

    private void Initilize()
    {
        _profileDto = null;

        Background.sprite = null;
        Background.enabled = false;
        HpText.text = ArenaRank.text = PartyName.text = DefenseText.text = OffenseText.text = CostText.text = string.Empty;
    }

    private int _targetUid;

    /// <summary>
    /// Exits early when the object is inactive, because coroutines cannot run on it and the API
    /// callback would start one.
    /// </summary>
    public IEnumerator SetCoroutinue(int uid, UnityAction backAction = null, bool isShowScene = false)
    {
        if (gameObject == null)
        {
            yield break;
        }
        if (!gameObject.activeInHierarchy)
        {
            yield break;
        }

        // The deck controller is set in Start, so on a call before Start this clearing step is
        // skipped. The one-frame wait lets the cleared deck settle before ProfileDeckParent is
        // shown again.
        if (_uiProfileDeckPrefabController != null)
        {
            //デッキの情報をクリアする処理
            _uiProfileDeckPrefabController.Clear();
            yield return null;
            ProfileDeckParent.SetActive(true);
        }

        SetGlobalNavigatorShow(true);

        //キャンセルボタンでこのページに戻ってきたときにバックアクションを実行するためのメソッド
        _targetUid = uid;
        // The caller's back action is wrapped to end the loading overlay first. A null backAction
        // leaves any earlier _backAction in place.
        if (backAction != null)
        {
            _backAction = new UnityAction(() =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                backAction();
            });
        }

        _isShowScene = isShowScene;

        // A uid of 0 is replaced with the signed-in user's uid.
        if (_targetUid == 0)
        {
            _targetUid = GlobalObject.Instance.UserInfo.Uid;
        }

        RequestApi();
    }
    /// <summary>
    /// Set to true by the background load whether it succeeds or fails. OnSuccess polls it before
    /// revealing the page.
    /// </summary>
    private bool _onCompletedBackGround;

    /// <summary>
    /// 対象ユーザーのプロフィールを取得する
    /// </summary>
    private void RequestApi()
    {
        // On failure ApiUtil.OnFail receives RequestApi itself as the retry callback. AddTo(this)
        // ties the subscription to this component's lifetime.
        ObservableAPI.GetApiAsync<ProfileDto>(string.Format("api/ProfileApi/GetProfile?Uid={0}", _targetUid))
            .Subscribe(data => StartCoroutine(OnSuccess(data)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// Holds the deck display coroutine so the ProfileDeckParent enable and disable hooks in Start
    /// can stop and restart that same enumerator.
    /// </summary>
    private IEnumerator _deckCoroutine;

    /// <summary>
    /// Fills the page from the response, then waits for the background before revealing it and
    /// starting the character animation and voice.
    /// </summary>
    private IEnumerator OnSuccess(ProfileDto data)
    {
        if (!gameObject.activeInHierarchy)
        {
            yield break;
        }

        _profileDto = data;

        // For the viewer's own profile the deck from the server is replaced with the locally held
        // current deck. It can be null if no deck matches CurrentDeckId.
        if (_profileDto.Uid == GlobalObject.Instance.UserInfo.Uid)
        {
            _profileDto.UserDeck = GlobalObject.Instance.UserDecks.FirstOrDefault(x => x.DeckId == GlobalObject.Instance.CurrentDeckId);
        }

        // SetDeckView runs on its own while the synchronous text updates below fill in right away.
        StartCoroutine(SetDeckView());
        SetDeckStatus();
        SetMenuPanel();

        MainTitle = _profileDto.Nickname + "のプロフ";
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = MainTitle;

        yield return null;

        // Without this wait the page could appear before the background sprite is set.
        while (!_onCompletedBackGround)
        {
            yield return null;
        }

        if (_isShowScene)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
        }
        else
        {
            yield return null;
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        }

        // Starts only after the scene is shown or loading has ended, so the character animation is
        // visible from its first frame.
        StartCoroutine(_uiProfileDeckPrefabController.ShowCharacter());
        Voice? voice = null;

        // Guidance for another player's profile depends on the friend status at load time; any
        // status other than 申請可能 or 申請中 plays nothing.
        if (_targetUid != GlobalObject.Instance.UserInfo.Uid)
        {
            switch (data.FriendStatus)
            {
                case FriendStatus.申請可能:
                    voice = Voice.申請ボタンをタップしてフレンド申請を行う事ができます;
                    break;
                case FriendStatus.申請中:
                    voice = Voice.取り下げるボタンをタップすると申請を取り下げる事ができます;
                    break;
            }
        }
        else
        {
            voice = Voice.あなたのプロフィールページです;
        }
        if (voice.HasValue)
        {
            gameObject.PlayVoiceAsync(voice.Value, 0f).Subscribe().DisposeByOnDisable(MainPanel);
        }
    }

    /// <summary>
    /// デッキを図鑑全体を作成する
    /// </summary>
    public IEnumerator SetDeckView()
    {
        yield return null;

        // The motion and effect prefabs must be in the static caches before the deck controller
        // builds its view.
        yield return StartCoroutine(GetAssetBunedle());

        _deckCoroutine = _uiProfileDeckPrefabController.Set(_profileDto.UserDeck);

        StartCoroutine(_deckCoroutine);
    }

    /// <summary>
    /// パーティ名、アリーナランク、コスト、HP、攻撃、守備、力をセットする
    /// </summary>
    public void SetDeckStatus()
    {
        //通信の不具合で、デッキが作られていない場合
        try
        {
            var userDeckDetail = _profileDto.UserDeck.UserDeckDetails;
            HpText.text = userDeckDetail.Sum(x => x.UserEquipCharacter.HitPoint + x.UserEquipCharacter.PlusHitPoint).ToString();
            CostText.text = userDeckDetail.Sum(x => x.UserEquipCharacter.CharacterMasterDto.Cost) + "/" + _profileDto.MaxDeckCost;
            OffenseText.text = userDeckDetail.Sum(x => x.UserEquipCharacter.AttackPower + x.UserEquipCharacter.PlusAttack).ToString();
            DefenseText.text = userDeckDetail.Sum(x => x.UserEquipCharacter.Defense + x.UserEquipCharacter.PlusDefense).ToString();
            PartyName.text = _profileDto.UserDeck.Name;
            ArenaRank.text = string.Format("Arena：{0}", _profileDto.ArenaRankName);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Trophy counts always show. The own profile shows the collection icon. Another user's profile
    /// shows the friend and talk icons instead, and FriendButtonController gets that user's data.
    /// </summary>
    private void SetMenuPanel()
    {
        TrophyGoldCount.text = _profileDto.GoldTrophyCount.ToString();
        TrophySilverCount.text = _profileDto.SilverTrophyCount.ToString();
        TrophyBronzeCount.text = _profileDto.BronzeTrophyCount.ToString();

        if (_targetUid == GlobalObject.Instance.UserInfo.Uid)
        {
            _iconDict[IconIndex.フレンド].SetActive(false);
            _iconDict[IconIndex.トーク].SetActive(false);
            _iconDict[IconIndex.図鑑].SetActive(true);
        }
        else
        {
            _iconDict[IconIndex.図鑑].SetActive(false);
            _iconDict[IconIndex.フレンド].SetActive(true);
            _iconDict[IconIndex.フレンド].transform.parent.gameObject.SetActive(true);
            _iconDict[IconIndex.トーク].SetActive(true);
            FriendButtonController.Set(new Burst.Shared.Dto.Friend.FriendUserDto() { Uid = _profileDto.Uid, FriendStatus = _profileDto.FriendStatus, NickName = _profileDto.Nickname });
            // Reads the status back from FriendButtonController, which Set has just filled from
            // the profile.
            SetTalkIcon(FriendButtonController.FriendStatus.Value);
        }
    }

    /// <summary>
    /// Friends and team members get a black talk icon. It turns white with the unread badge when
    /// there are unread messages, and is dark grey (90,90,90) for everyone else. The badge is only
    /// turned on here.
    /// </summary>
    private void SetTalkIcon(FriendStatus friendStatus)
    {
        if (friendStatus == FriendStatus.フレンド || _profileDto.IsTeamMember)
        {
            _iconDict[IconIndex.トーク].GetComponent<UnityEngine.UI.Image>().color = Color.black;

            if (_profileDto.TalkUnReadCount > 0)
            {
                TalkUnReadCountIcon.gameObject.SetActive(true);
                TalkUnReadCountText.text = _profileDto.TalkUnReadCount.ToString();
                _iconDict[IconIndex.トーク].GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }
        }
        else
        {
            _iconDict[IconIndex.トーク].GetComponent<UnityEngine.UI.Image>().color = new Color32(90, 90, 90, 255);
        }
    }

    /// <summary>
    /// Skips when no GlobalNavigatorController exists, even though only GlobalNavigatorSettings is
    /// changed.
    /// </summary>
    public void SetGlobalNavigatorShow(bool isShow)
    {
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance == null)
        {
            return;
        }

        if (isShow)
        {
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true;
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
        }
        else
        {
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = false;
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
        }
    }

    /// <summary>
    /// Returns from the collection or trophy panel to the main panel and restores MainTitle. Start
    /// passes this method in the same argument position where it passes backAction, so it is the
    /// way back from those panels.
    /// </summary>
    public void SwitchPanel()
    {
        SetGlobalNavigatorShow(true);
        var navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
        // Falls back to scene history when Set was never given a back action.
        UnityAction backAction = _backAction ?? new UnityAction(GlobalSceneHistory.Back);

        StartCoroutine(navigator.SwitchPanel(new GameObject[] { CollectionPanel, TrophyPanel }, new GameObject[] { MainPanel }, MainTitle, string.Empty, backAction, null,
            () =>
            {
                // Runs after the switch, showing the deck again that the sub-panel hid on entry.
                ProfileDeckParent.SetActive(true);

            }, null));
    }

    /// <summary>
    /// アセットバンドルを取得する
    /// プロフィールに表示する必要なアセットを取得する
    /// </summary>
    private IEnumerator GetAssetBunedle()
    {
        // One load per distinct character Id; entries without an equipped character are skipped.
        var characterList = _profileDto.UserDeck.UserDeckDetails.Where(x => x.UserEquipCharacter != null).Distinct(x => x.UserEquipCharacter.CharacterMasterDto.Id).ToArray();
        // `!(Rarity < EffectTargetMinRarity)` keeps characters at or above the threshold, and only
        // one effect per element is needed.
        var effectList = _profileDto.UserDeck.UserDeckDetails
            .Where(x => x.UserEquipCharacter != null && !(x.UserEquipCharacter.CharacterMasterDto.Rarity < UIProfileDeckPrefabController.EffectTargetMinRarity))
            .Distinct(x => x.UserEquipCharacter.CharacterMasterDto.Element)
            .ToArray();

        foreach (var detail in characterList.Where(detail => !MotionDict.ContainsKey(detail.UserEquipCharacter.CharacterMasterDto.Id)))
        {
            // Copied into a local so the callback keeps this iteration's entry.
            var targetDetail = detail;
            var assetBundleStruct = CharacterAssetBundle.GetMotionAssetBundlePath(detail.UserEquipCharacter.CharacterMasterDto.Id);
            yield return AssetCache.LoadAsync<GameObject>(assetBundleStruct).OnErrorRetry((Exception ex) => { }, 10).StartAsCoroutine(prefab =>
            {
                try
                {
                    // The callback is dropped if the page was destroyed or hidden while loading.
                    if (gameObject == null)
                    {
                        return;
                    }
                    if (!gameObject.activeInHierarchy)
                    {
                        return;
                    }
                    if (prefab == null)
                    {
                        return;
                    }
                    // Checked again because the cache is static, and another instance may have
                    // added the same Id while this load was running.
                    if (!MotionDict.ContainsKey(targetDetail.UserEquipCharacter.CharacterMasterDto.Id))
                    {
                        MotionDict.Add(targetDetail.UserEquipCharacter.CharacterMasterDto.Id, prefab);
                    }
                }
                catch (Exception)
                {
                }
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false, false); //レッド、ホワイト、ブルーと同時に表示すると画像が回転する
            }, ex => { });
        }
        foreach (var detail in effectList.Where(detail => !EffectDict.ContainsKey(detail.UserEquipCharacter.CharacterMasterDto.Element)))
        {
            var targetDetail = detail;
            AssetBundleStruct assetBundleStruct;

            // The call assigns assetBundleStruct through the out parameter, and the callback uses
            // it to unload the bundle.
            yield return AssetBundlePath.ProfileCharacterEffectObservable(detail.UserEquipCharacter.CharacterMasterDto.Element, out assetBundleStruct).OnErrorRetry(
               (Exception ex) => { }, 10)
                    .StartAsCoroutine(prefab =>
                    {
                        try
                        {
                            if (gameObject == null)
                            {
                                return;
                            }
                            if (!gameObject.activeInHierarchy)
                            {
                                return;
                            }
                            if (prefab == null)
                            {
                                return;
                            }
                            if (!EffectDict.ContainsKey(targetDetail.UserEquipCharacter.CharacterMasterDto.Element))
                            {
                                EffectDict.Add(targetDetail.UserEquipCharacter.CharacterMasterDto.Element, prefab);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false, false); //レッド、ホワイト、ブルーと同時に表示すると画像が回転する
                    }, ex => { });
        }

        yield return null;
    }

    /// <summary>
    /// バックグラウンドのアセットバンドルを取得する
    /// 背景のアセットバンドルを取得する
    /// </summary>
    private IEnumerator GetAssetBunedleBackground()
    {
        while (_profileDto == null)
        {
            yield return null;
        }

        // Assumes the deck has a leader entry, the one in Position1; FirstOrDefault returns null
        // when none is there.
        var deck = _profileDto.UserDeck.UserDeckDetails.FirstOrDefault(x => x.DeckPositionId == DeckPosition.Position1);
        var assetBundleStruct = CharacterAssetBundle.GetFullAssetBundlePath(deck.UserEquipCharacter.CharacterMasterDto.Id);
        // Either outcome sets _onCompletedBackGround, so OnSuccess never waits forever. On error
        // the background just stays hidden.
        yield return AssetCache.LoadAsync<Sprite>(assetBundleStruct)
                .OnErrorRetry((Exception ex) => { }, 10).StartAsCoroutine(x =>
                {
                    Background.sprite = x;
                    Background.enabled = true;
                    AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false, false);
                    _onCompletedBackGround = true;
                }, ex =>
                {
                    Background.enabled = false;
                    _onCompletedBackGround = true;
                });
    }

    /// <summary>
    /// 自分のプロフならホームに戻る処理を返す
    /// 他人のプロフィールならマイページに戻る処理を返す
    /// </summary>
    public Action GetProfileBackAction()
    {
        var sceneName = Application.loadedLevelName;

        if (sceneName != "ProfileScene")
        {
            GlobalSceneHistory.Reset();
            GlobalSceneHistory.AddAction(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(sceneName));
        }

        // _profileDto is read when the action runs, not when it is created, so it opens whichever
        // profile is loaded then.
        return () =>
        {
            GlobalObject.Instance.ProfileTargetUid = _profileDto.Uid;
            var navigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
            var loadBackAction = new UnityAction(GlobalSceneHistory.Back);
            navigator.LoadScene("ProfileScene", backAction: loadBackAction);
        };
    }
}
