/*
 * Drives one character slot button in the status selection panel. InitPlayerIcon binds the button
 * either to the player's character or to the enemy at EnemyDeckPosition, then fills in the icon,
 * element, attack markers and HP gauge, or shows a blank state when no character is bound. Clicks
 * are forwarded to SelectController, which then calls OnCursor on every button so that only the
 * selected slot shows its cursor.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class UIStateButtonController : MonoBehaviour
{
    /// <summary>
    /// StateViewController 参照
    /// </summary>
    public UIStateViewController StateViewController;

    /// <summary>
    /// UIStateSelectController 参照
    /// </summary>
    public UIStateSelectController SelectController;

    /// <summary>
    /// UIStateButtonController 自身のButton参照
    /// </summary>
    public Button SelfButton;

    /// <summary>
    /// プレイヤー画像 参照
    /// </summary>
    public Image CharaImage;

    /// <summary>
    /// キャラ配置画像 参照
    /// </summary>
    public ElementIcon ElementImage;

    /// <summary>
    /// 攻撃回数画像 0-2 の3枚
    /// </summary>
    public GameObject[] AttackImages;

    /// <summary>
    /// HPゲージ 参照
    /// </summary>
    public Slider HpGaugeSlider;

    /// <summary>
    /// プレイヤーステータスをView表示させる時に参照するコントローラー
    /// </summary>
    public UICommandController PlayerCommandController;

    /// <summary>
    /// カーソル参照
    /// </summary>
    public GameObject Cursor;

    /// <summary>
    /// 対応する配置
    /// </summary>
    public DeckPosition EnemyDeckPosition;

    /// <summary>
    /// 対応するCharacter
    /// </summary>
    public AbstractCharacterController TargetCharacter { get; set; }

    /// <summary>
    /// プレイヤーか敵側か
    /// </summary>
    private bool IsPlayer { get; set; }

    private void Start()
    {
        // OnClick is registered through the OnClickResistOverlapAction extension with an argument
        // of 0.5.
        SelfButton.OnClickResistOverlapAction(OnClick, 0.5f);
    }

    /// <summary>
    /// HPゲージ部分の表示+画像変更
    /// </summary>
    public void InitPlayerIcon(bool isPlayer)
    {
        // The cursor starts hidden; SetStatusViewCursor turns it back on through OnCursor for the
        // selected slot.
        Cursor.SetActive(false);
        IsPlayer = isPlayer;

        // FirstOrDefault yields null when no enemy stands at EnemyDeckPosition, which leads to the
        // blank state.
        TargetCharacter = isPlayer
            ? PlayerCommandController.CharacterController
            : SingletonMonoBehaviour<BattleManager>.Instance.Enemies
                .FirstOrDefault(x => x.Character.DeckPosition == EnemyDeckPosition);

        if (TargetCharacter == null)
        {
            SetNone();
            return;
        }

        SetChara(TargetCharacter);

        // 初期選択状態なら、ステータスビューも表示する
        var defaultPosition = (isPlayer)
            ? SelectController.PlayerPosition
            : SelectController.EnemyPosition;
        // When this slot matches the remembered selection, the status view is filled without the
        // Change trigger, because changeFlg is false.
        if (defaultPosition == TargetCharacter.Character.DeckPosition)
        {
            SelectController.SetStatusViewCursor(TargetCharacter, isPlayer, false);
        }
    }

    /// <summary>
    /// キャラ情報を非表示に
    /// </summary>
    private void SetNone()
    {
        Sprite sprite;
        // Icon id 0 is the placeholder; the result is ignored and the out value is assigned either
        // way.
        if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(0, out sprite))
        {
        }
        CharaImage.sprite = sprite;
        CharaImage.enabled = true;
        ElementImage.ChangeNone();
        for (var i = 0; i < AttackImages.Length; i++)
        {
            AttackImages[i].SetActive(false);
        }
        HpGaugeSlider.value = 0;
    }

    /// <summary>
    /// キャラ情報を表示に
    /// </summary>
    private void SetChara(AbstractCharacterController charaController)
    {
        var chara = charaController.Character;
        Sprite sprite;

        // GvGだったら後攻プレイヤーのコマだけ少し違う
        if (SingletonMonoBehaviour<BattleDataHolder>.Instance.IsGvGFirst &&
            chara.PlayerType == Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy)
        {
            // Here the part icon is keyed by both character id and deck position; if the icon is
            // missing, the image is hidden rather than keeping an old sprite.
            if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetPartIconAsset(chara.CharacterId, chara.DeckPosition, out sprite))
            {
                CharaImage.enabled = false;
            }
            else
            {
                CharaImage.sprite = sprite;
                CharaImage.enabled = true;
            }
        }
        else
        {
            if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetIconAsset(chara.CharacterId, out sprite))
            {
                CharaImage.enabled = false;
            }
            else
            {
                CharaImage.sprite = sprite;
                CharaImage.enabled = true;
            }
        }

        ElementImage.ChangeElementIcon(chara.ElementType);
        for (var i = 0; i < AttackImages.Length; i++)
        {
            // Shows the first MaxCount markers; e.g., MaxCount 2 with three images activates
            // indices 0 and 1 and hides index 2.
            AttackImages[i].SetActive(i < charaController.Attack.MaxCount);
        }
        // maxValue is set first because a Slider clamps its value to its range; otherwise a new HP
        // above the old maximum would be cut down.
        HpGaugeSlider.maxValue = chara.MaxHitPoint.Get();
        HpGaugeSlider.value = chara.HitPoint;
    }

    /// <summary>
    /// ボタンを押された時のイベント
    /// </summary>
    public void OnClick()
    {
        // Ignored when this slot is already selected (its cursor is showing) or while the status
        // view animation runs and isReady is false.
        if (Cursor.activeSelf) return;
        if (!StateViewController.isReady) return;

        // 選択情報を変更
        if (TargetCharacter != null)
        {
            // Uses the default changeFlg, so the view plays its Change trigger.
            SelectController.SetStatusViewCursor(TargetCharacter, IsPlayer);
        }
    }

    /// <summary>
    /// カーソルを移動させる
    /// </summary>
    public void OnCursor(DeckPosition deckPosition)
    {
        if (TargetCharacter != null)
        {
            // Every button receives the same position; only the one whose character stands there
            // shows its cursor, and empty slots never do.
            Cursor.SetActive(TargetCharacter.Character.DeckPosition == deckPosition);
        }
        else
        {
            Cursor.SetActive(false);
        }
    }
}
