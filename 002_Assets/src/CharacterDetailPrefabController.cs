/*
 * Runs a character detail screen: it shows the character's full image from an asset bundle, the
 * base and bonus stats, and the lock state, and it lets the user cycle the stat type. Start sets
 * up the background rotation and the status-type button. Set starts SetCoroutine, which stores the
 * DTO and the list of status types, loads the image, waits half a second, then fills the stats,
 * the details, the level slider, the global back button and the lock button. The type button reads
 * _statusTypes, _currentStatusIndex and _userEquipCharacter, so it only works once SetCoroutine
 * has stored them. OnSuccess toggles the lock and syncs CharacterIconManager, and OnDestroy
 * unloads the bundle recorded during loading.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     キャラクター詳細コントローラです。
/// </summary>
public partial class CharacterDetailPrefabController : MonoBehaviour
{
    /// <summary>
    ///     背景移動速度
    /// </summary>
    private const float RotateSpeed = 0.5f;


    /// <summary>
    ///     ローディングイメージ
    /// </summary>
    public GameObject LoadingImages;

    /// <summary>
    ///     キャラクター名コントローラの親Transform
    /// </summary>
    public Transform CharacterNameParent;

    /// <summary>
    ///     キャラクター名コントローラのPrefab
    /// </summary>
    public GameObject CharacterNamePrefab;

    /// <summary>
    ///     キャラクター攻撃モーション詳細コントローラの親Transform
    /// </summary>
    public Transform CharacterAttackMotionParent;

    /// <summary>
    ///     キャラクター攻撃モーション詳細コントローラのPrefab
    /// </summary>
    public GameObject CharacterAttackMotionPrefab;

    /// <summary>
    ///     キャラクターバースト詳細コントローラの親Transform
    /// </summary>
    public Transform CharacterBurstParent;

    /// <summary>
    ///     キャラクターバースト詳細コントローラのPrefab
    /// </summary>
    public GameObject CharacterBurstPrefab;

    /// <summary>
    ///     キャラクターパッシブスキル詳細コントローラの親Transform
    /// </summary>
    public Transform CharacterPassiveSkillParent;

    /// <summary>
    ///     キャラクターパッシブスキル詳細コントローラのPrefab
    /// </summary>
    public GameObject CharacterPassiveSkillPrefab;

    /// <summary>
    ///     キャラクタースキル詳細コントローラの親Transform
    /// </summary>
    public Transform CharacterSkillParent;

    /// <summary>
    ///     キャラクタースキル詳細コントローラのPrefab
    /// </summary>
    public GameObject CharacterSkillPrefab;

    /// <summary>
    ///     キャラクター画像Imageコンポーネント
    /// </summary>
    public Image CharacterImage;

    /// <summary>
    ///     背景画像Imageコンポーネント
    /// </summary>
    public Image Background;

    /// <summary>
    ///    背景画像Dotコンポーネント
    /// </summary>
    public Image BackgroundDot;

    /// <summary>
    ///     回転する背景1
    /// </summary>
    public Transform Background01;

    /// <summary>
    ///     回転する背景2
    /// </summary>
    public Transform Background02;


    /// <summary>
    ///     ロックボタン
    /// </summary>
    public Button LockButton;

    /// <summary>
    ///     ロックボタンのイメージ
    /// </summary>
    public Image LockButtonImage;

    /// <summary>
    ///     アンロックの画像
    /// </summary>
    public Sprite UnlockImage;

    /// <summary>
    ///     ロックの画像
    /// </summary>
    public Sprite LockImage;


    /// <summary>
    ///     ステータスタイプテキスト
    /// </summary>
    public Text StatusTypeText;


    /// <summary>
    ///     HPテキスト
    /// </summary>
    public Text HpText;

    /// <summary>
    ///     HP加算テキスト
    /// </summary>
    public Text PlusHpText;

    /// <summary>
    ///     プラスHPのアニメーションコントローラ
    /// </summary>
    private BlinkWithAlphaController _plusHpBlink;


    /// <summary>
    ///     攻撃力テキスト
    /// </summary>
    public Text OffenseText;

    /// <summary>
    ///     攻撃力加算テキスト
    /// </summary>
    public Text PlusOffenseText;

    /// <summary>
    ///     プラス攻撃力のアニメーションコントローラ
    /// </summary>
    private BlinkWithAlphaController _plusOffenseBlink;


    /// <summary>
    ///     防御力テキスト
    /// </summary>
    public Text DefenseText;

    /// <summary>
    ///     防御力加算テキスト
    /// </summary>
    public Text PlusDefenseText;

    /// <summary>
    ///     プラス防御力のアニメーションコントローラ
    /// </summary>
    private BlinkWithAlphaController _plusDefenseBlink;

    /// <summary>
    ///     キャラクターレベルスライダーコントローラ
    /// </summary>
    public CharacterLevelSliderController CharacterLevelSliderController;

    /// <summary>
    ///     ステータスタイプ切替ボタン
    /// </summary>
    public Button StatusTypeChangeButton;

    /// <summary>
    ///     ステータスタイプ
    /// </summary>
    private CharacterStatusType[] _statusTypes;

    /// <summary>
    ///     現在ステータスタイプのインデックス
    /// </summary>
    private int _currentStatusIndex;

    /// <summary>
    ///     プラスのアニメーション一覧
    /// </summary>
    private readonly System.Collections.Generic.List<BlinkWithAlphaController> _blinkWithAlphaControllers =
        new System.Collections.Generic.List<BlinkWithAlphaController>();


    /// <summary>
    ///     キャラクター名コントローラ
    /// </summary>
    private CharacterNameController _characterNameController;

    /// <summary>
    ///     キャラクター攻撃モーションコントローラ
    /// </summary>
    private CharacterAttackMotionController _characterAttackMotionController;

    /// <summary>
    ///     キャラクターバーストコントローラ
    /// </summary>
    private CharacterBurstController _characterBurstController;

    /// <summary>
    ///     キャラクターパッシブスキルコントローラ
    /// </summary>
    private CharacterPassiveSkillController _characterPassiveSkillController;

    /// <summary>
    ///     キャラクタースキルコントローラ
    /// </summary>
    private CharacterSkillController _characterSkillController;


    /// <summary>
    ///     キャラクター詳細情報
    /// </summary>
    private UserEquipCharacterDto _userEquipCharacter;

    /// <summary>
    ///     アセットバンドル情報
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    ///     ステータス変化をしたか
    /// </summary>
    private bool _hasAction;


    /// <summary>
    ///     開始イベント
    /// </summary>
    private IEnumerator Start()
    {
        // Turns the two backgrounds in opposite directions about the z axis by RotateSpeed degrees
        // every physics step. The subscription ends with this component through AddTo, and its
        // errors are swallowed.
        this.BackgroundDot.FixedUpdateAsObservable()
            .Subscribe(_ =>
            {
                this.Background01.Rotate(Vector3.back * RotateSpeed);
                this.Background02.Rotate(Vector3.forward * RotateSpeed);
            },
            ex =>
            {
            })
            .AddTo(this);

        // ステータスタイプ切替
        this.StatusTypeChangeButton.OnPointerClickAsObservable()
            .Where(x =>
            {
                // Clicks are ignored while the button's own GameObject is inactive.
                return this.StatusTypeChangeButton.gameObject.activeSelf;
            })
            .Subscribe(x =>
            {
                // Cycles through the types and wraps around. With 3 types at index 2, 3 <= 3
                // resets the index to 0. At index 0, 3 <= 1 is false, so the index becomes 1. An
                // index of -1, from IndexOf not finding the type, moves to 0.
                if (this._statusTypes.Length <= this._currentStatusIndex + 1)
                {
                    this._currentStatusIndex = 0;
                }
                else
                {
                    this._currentStatusIndex = this._currentStatusIndex + 1;
                }
                // Writes the new type into the shared DTO. AdjustStatus then recomputes from it
                // before SetStatus redraws the texts.
                this._userEquipCharacter.CharacterStatusType = this._statusTypes[this._currentStatusIndex];

                this._userEquipCharacter.AdjustStatus();

                this.SetStatus();
            })
            .AddTo(this);



        // Both subscriptions are already in place here; the yield only lets Start run as a
        // coroutine.
        yield return null;
    }


    /// <summary>
    ///     更新イベント
    /// </summary>
    public void Set(UserEquipCharacterDto data, UnityAction backAction, bool showLock = true, CharacterStatusType[] statusTypes = null)
    {
        // Returns at once. The screen fills only after the coroutine's image load and its
        // half-second wait.
        StartCoroutine(this.SetCoroutine(data, backAction, showLock, statusTypes));
    }

    /// <summary>
    ///     DTOからパースして適応します
    /// </summary>
    public IEnumerator SetCoroutine(UserEquipCharacterDto data, UnityAction backAction, bool showLock, CharacterStatusType[] statusTypes)
    {
        this._userEquipCharacter = data;
        // Clears the status-changed flag for the newly shown character.
        this._hasAction = false;

        var characterMasterDto = this._userEquipCharacter.CharacterMasterDto;
        // Every status type is offered by default, starting at the character's own. A non-null
        // statusTypes argument replaces only the array, and the index stays as set here.
        this._statusTypes = (CharacterStatusType[])System.Enum.GetValues(typeof(CharacterStatusType));
        this._currentStatusIndex = System.Array.IndexOf(this._statusTypes, data.CharacterStatusType);

        if (statusTypes != null)
        {
            // The index still counts in full enum order. For enum [A, B, C] with type C, the index
            // is 2. With a passed array [A, B], the next click sees 2 <= 3 and resets to A.
            this._statusTypes = statusTypes;
        }

        // 画像の読み込み
        yield return CharacterAssetBundle.GetFullObservable(characterMasterDto.Id, out this._assetBundleStruct)
            .StartAsCoroutine(x =>
            {
                this.LoadingImages.SetActive(false);
                this.CharacterImage.SetCharacterFullImage(x);
            },
            ex =>
            {
            });

        // A fixed half-second pause before any text is filled in.
        yield return new WaitForSeconds(0.5f);

        // SetStatus adds the bonus blink animations to the list, and the back handler below stops
        // and clears them.
        this.SetStatus();
        this.SetDetails();

        // When leaving through the header's back button, every running blink is stopped and the
        // list emptied before backAction runs.
        this.CharacterLevelSliderController.Set(this._userEquipCharacter, this._userEquipCharacter.Exp);
        var backButton = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.BackButton;
        // The back button belongs to the global navigator and is shared between screens. Removing
        // every listener first drops handlers left by other screens or by earlier Set calls, so
        // only this one runs.
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(() =>
        {
            this._blinkWithAlphaControllers.ForEach(y =>
            {
                y.StopAnimation();
            });
            this._blinkWithAlphaControllers.Clear();

            backAction();
        });

        // A hidden lock button keeps its listeners untouched.
        this.LockButton.gameObject.SetActive(showLock);
        if (showLock)
        {
            if (this._userEquipCharacter.Lock)
            {
                this.LockButtonImage.color = Color.black;
                this.LockButtonImage.sprite = this.LockImage;
            }
            else
            {
                this.LockButtonImage.color = Color.white;
                this.LockButtonImage.sprite = this.UnlockImage;
            }

            // Removing before adding keeps exactly one ExecuteApi listener, even when Set is
            // called several times.
            this.LockButton.onClick.RemoveListener(this.ExecuteApi);
            this.LockButton.onClick.AddListener(this.ExecuteApi);
        }
    }

    /// <summary>
    ///     ステータス情報
    /// </summary>
    private void SetStatus()
    {
        // Appends the enum value's name to the label.
        this.StatusTypeText.text = "タイプ：" + this._userEquipCharacter.CharacterStatusType;
        this.HpText.text = this._userEquipCharacter.HitPoint.ToString();

        #region hp
        // A non-zero bonus right-aligns the base value to make room for "+N". A zero bonus centres
        // it and hides the bonus text.
        if (this._userEquipCharacter.PlusHitPoint != 0)
        {
            this.HpText.alignment = TextAnchor.MiddleRight;
            this.PlusHpText.text = "+" + this._userEquipCharacter.PlusHitPoint;
            this.PlusHpText.gameObject.SetActive(true);

            // Blinks only while the bonus differs from the master maximum. For example,
            // PlusHitPoint 5 with MaxPlusHp 10 blinks, but 10 with 10 shows a still "+10".
            if (this._userEquipCharacter.PlusHitPoint != this._userEquipCharacter.CharacterMasterDto.MaxPlusHp)
            {
                this._blinkWithAlphaControllers.Add(this._plusHpBlink);
            }
        }
        else
        {
            this.HpText.alignment = TextAnchor.MiddleCenter;
            this.PlusHpText.text = string.Empty;
            this.PlusHpText.gameObject.SetActive(false);
        }
        #endregion

        this.OffenseText.text = this._userEquipCharacter.AttackPower.ToString();

        #region offense
        if (this._userEquipCharacter.PlusAttack != 0)
        {
            this.OffenseText.alignment = TextAnchor.MiddleRight;
            this.PlusOffenseText.text = "+" + this._userEquipCharacter.PlusAttack;
            this.PlusOffenseText.gameObject.SetActive(true);

            // Same rule as the HP bonus, checked against MaxPlusAttack.
            if (this._userEquipCharacter.PlusAttack != this._userEquipCharacter.CharacterMasterDto.MaxPlusAttack)
            {
                this._blinkWithAlphaControllers.Add(this._plusOffenseBlink);
            }
        }
        else
        {
            this.OffenseText.alignment = TextAnchor.MiddleCenter;
            this.PlusOffenseText.text = string.Empty;
            this.PlusOffenseText.gameObject.SetActive(false);
        }
        #endregion

        this.DefenseText.text = this._userEquipCharacter.Defense.ToString();

        #region defense
        if (this._userEquipCharacter.PlusDefense != 0)
        {
            this.DefenseText.alignment = TextAnchor.MiddleRight;
            this.PlusDefenseText.text = "+" + this._userEquipCharacter.PlusDefense;
            this.PlusDefenseText.gameObject.SetActive(true);

            // Same rule as the HP bonus, checked against MaxPlusDefense.
            if (this._userEquipCharacter.PlusDefense != this._userEquipCharacter.CharacterMasterDto.MaxPlusDefense)
            {
                this._blinkWithAlphaControllers.Add(this._plusDefenseBlink);
            }
        }
        else
        {
            this.DefenseText.alignment = TextAnchor.MiddleCenter;
            this.PlusDefenseText.text = string.Empty;
            this.PlusDefenseText.gameObject.SetActive(false);
        }
        #endregion

        // Starts every controller now in the list, including any added by earlier calls that the
        // back button has not yet cleared.
        this._blinkWithAlphaControllers.ForEach(x =>
        {
            x.StartAnimation();
        });
    }

    /// <summary>
    ///     成功時
    /// </summary>
    private void OnSuccess()
    {

        // Flips the local lock flag first, so the sprite, colour and icon-manager update below all
        // follow the new value.
        this._userEquipCharacter.Lock = !this._userEquipCharacter.Lock;

        // Uses the same black-lock and white-unlock look that SetCoroutine sets when the screen
        // opens.
        if (this._userEquipCharacter.Lock)
        {
            this.LockButtonImage.color = Color.black;
            this.LockButtonImage.sprite = this.LockImage;
        }
        else
        {
            this.LockButtonImage.color = Color.white;
            this.LockButtonImage.sprite = this.UnlockImage;
        }

        // With no CharacterIconManager instance, only the button changes and no shared locked-id
        // set is updated.
        if (!CharacterIconManager.Instance)
        {
            return;
        }

        if (this._userEquipCharacter.Lock)
        {
            // The shared set is keyed by the equipped character's Id, so other views reading it
            // see the new lock state.
            CharacterIconManager.Instance.LockedEquipCharacterIds.Add(this._userEquipCharacter.Id);
        }
        else
        {
            CharacterIconManager.Instance.LockedEquipCharacterIds.Remove(this._userEquipCharacter.Id);
        }
    }

    /// <summary>
    ///     終了処理
    /// </summary>
    private void OnDestroy()
    {
        // Releases the bundle whose path GetFullObservable wrote into _assetBundleStruct while
        // loading the image.
        AssetBundleManager.UnloadAssetBundle(this._assetBundleStruct.AssetBundlePath, false, false);
    }
}
