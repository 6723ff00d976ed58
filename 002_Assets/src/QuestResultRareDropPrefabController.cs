/*
 * Drives one participant's tile on the rare-drop panel. SetData fills in the name label, adds the
 * leader character icon behind the tile's other children and caches the front image rects. OnFit
 * runs once per rare item, plays a stamp animation on the treasure or soul image, and counts items
 * per kind. Once SelfButton is enabled, clicking it opens a notice whose scroll view lists the
 * participant's rare items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.UI;
using Environment = System.Environment;

/// <summary>
/// レアドロップ表示Prefabのデータ持つ
/// </summary>
public class QuestResultRareDropPrefabController : MonoBehaviour
{
    #region Const

    /// <summary>最大スケール</summary>
    private const float MaxScale = 3;

    /// <summary>基準スケール</summary>
    private const float BaseScale = 1;

    /// <summary>最小スケール</summary>
    private const float MinScale = 0.7f;

    /// <summary>表示時の透明度</summary>
    private const float ShowAlpha = 1;

    /// <summary>非表示時の透明度</summary>
    private const float HideAlpha = 0;

    /// <summary>表示個数の最大値</summary>
    private const int MaxDisplayCount = 12;

    #endregion

    public GameObject CharacterIconPrefab; // クエスト参加キャラアイコン

    public Transform SelfTransform;

    public Text PlayerNameText; // 参加プレイヤー名
    public Image BackTreasureImage; // レアドロップ画像奥（白色）
    public Image FrontTreasureImage; // レアドロップ画像手前（黄色）
    public Text TreasureCountText; // レアドロップ取得数
    public Image BackSoulImage; // レアドロップ画像奥（白色）
    public Image FrontSoulImage; // レアドロップ画像手前（黄色）
    public Text SoulCountText; // レアドロップ取得数
    public Button SelfButton; // キャラアイコンボタン
    public GameObject QuestResultDropItemPrefab;

    /// <summary>
    /// These count the OnFit calls made so far for each kind. They are never reset, so later calls
    /// on the same instance carry the count on.
    /// </summary>
    private int _treasureCount; // レアドロップ個数
    private int _soulCount; // 魂レアドロップ個数

    /// <summary>明るい色</summary>
    private readonly Color _lightColor = new Color(1f, 1f, 1f, 1f);

    /// <summary>暗い色</summary>
    private readonly Color _darkColor = new Color(0f, 0f, 0f, 1f);

    /// <summary>
    /// Set only in SetRareDropData and read by OnFit, so calling OnFit before SetData leaves the
    /// rect null.
    /// </summary>
    private RectTransform FrontTreasureRect { get; set; }
    private RectTransform FrontSoulRect { get; set; }

    private UserQuestResultDto UserQuestResult { get; set; }

    private void Start()
    {
        // The button starts disabled; the rare-drop panel turns it on through
        // SetPrefabButtonEnabled.
        SelfButton.interactable = false;
        SelfButton.OnClickResistOverlapAction(() =>
        {
            // Soul items are listed before treasure items. If both lists are null or empty, the
            // click does nothing.
            var items = new List<QuestRewardItemDto>();

            if (UserQuestResult.RareSoulItems != null &&
                UserQuestResult.RareSoulItems.Any())
            {
                items.AddRange(UserQuestResult.RareSoulItems);
            }

            if (UserQuestResult.RareTreasureItems != null &&
                UserQuestResult.RareTreasureItems.Any())
            {
                items.AddRange(UserQuestResult.RareTreasureItems);
            }

            if (items.Any() == false)
            {
                return;
            }

            void ScrollViewAction(UIScrollViewController scrollView)
            {
                scrollView.ClearContents();
                var screenCoroutine = scrollView.CreateScrollView(items, QuestResultDropItemPrefab, SetDetailElementData, ScrollViewType.Vertical);
                this.StartCoroutineContinue(this.WaitCoroutine(new WaitForEndOfFrame()), screenCoroutine);
            }

            // The last argument is true only when there are more than MaxDisplayCount items: 13
            // items gives true, 12 gives false. ScrollViewAction is passed along to fill the
            // scroll view.
            RareDropOverNoticeManager.Instance.Create(UserQuestResult.UserDto.NickName, ScrollViewAction, items.Count > MaxDisplayCount);
        });
    }

    private void SetDetailElementData(GameObject target, QuestRewardItemDto item, int index)
    {
        var controller = target.GetComponent<QuestResultDropItemPrefabController>();

        Sprite sprite = null;
        // Characters never look up a sprite and are shown as rare soul, with a null sprite.
        if (item.EquipCategory != EquipCategory.キャラクター)
        {
            // Unity's bool conversion is false when no QuestResultManager exists; in that case
            // sprites are looked up through UIRaidResultManager instead.
            if (SingletonMonoBehaviour<QuestResultManager>.Instance)
            {
                SingletonMonoBehaviour<QuestResultManager>.Instance.TryGetSprite(item.EquipCategory, item.ItemId, out sprite);
            }
            else
            {
                SingletonMonoBehaviour<UIRaidResultManager>.Instance.TryGetSprite(item.EquipCategory, item.ItemId, out sprite);
            }
        }
        var coverItemType = item.EquipCategory == EquipCategory.キャラクター ? CoverItemType.レアソウル : CoverItemType.レア宝箱;
        controller.SetData(coverItemType, item, sprite, this, true, false);
    }

    /// <summary>
    /// データ設定
    /// </summary>
    /// <param name="userQuestResult"></param>
    public void SetData(UserQuestResultDto userQuestResult)
    {
        UserQuestResult = userQuestResult;

        PlayerNameText.text = userQuestResult.UserDto.NickName;

        SetRareDropData(userQuestResult);
    }

    /// <summary>
    /// データ設定
    /// </summary>
    /// <param name="userQuestResult"></param>
    /// <param name="userRaidMemberDto"></param>
    public void SetData(UserQuestResultDto userQuestResult, UserRaidBattleMemberDto userRaidMemberDto)
    {
        UserQuestResult = userQuestResult;

        // In the raid variant the label has two lines: ranking and total attack points above the
        // nickname, for example rank 2 with 1500 points above the name.
        PlayerNameText.text = $"{userRaidMemberDto.Ranking} 位 貢献Pt：{userRaidMemberDto.TotalAttackPoint}{Environment.NewLine}{userQuestResult.UserDto.NickName}";

        SetRareDropData(userQuestResult);
    }

    /// <summary>
    /// レアドロップ表示データ設定
    /// </summary>
    /// <param name="userQuestResult"></param>
    private void SetRareDropData(UserQuestResultDto userQuestResult)
    {
        // Each call creates a new icon, so calling SetData twice on one tile stacks two icons.
        var prefab = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);

        prefab.transform.SetParent(SelfTransform, false);
        // Making the icon the first sibling draws it behind the tile's other children, because
        // Unity UI renders siblings in order.
        prefab.transform.SetAsFirstSibling();

        var characterIcon = prefab.GetComponent<CharacterIconController>();
        characterIcon.SetData(userQuestResult.UserDto.LeaderCharacter.CharacterMasterDto.Id, userQuestResult.UserDto.LeaderCharacter.CharacterMasterDto.Element);

        FrontTreasureRect = FrontTreasureImage.GetComponent<RectTransform>();
        FrontSoulRect = FrontSoulImage.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Fit表示
    /// </summary>
    /// <returns></returns>
    public IEnumerator OnFit(bool isSoul, float easeInTime, float easeOutTime)
    {
        // All four parts belong to one kind, treasure or soul, so the two kinds animate and count
        // independently.
        var frontImage = isSoul ? FrontSoulImage : FrontTreasureImage;
        var frontRect = isSoul ? FrontSoulRect : FrontTreasureRect;
        var backImage = isSoul ? BackSoulImage : BackTreasureImage;
        var countText = isSoul ? SoulCountText : TreasureCountText;

        var startTime = Time.time;
        var currentTime = Time.time;
        IEasingFunction easeIn = EasingFunctionFactory.Create(EaseType.EaseInQuart);
        IEasingFunction easeOut = EasingFunctionFactory.Create(EaseType.EaseOutBack);

        //1個目の場合は白背景は次に表示されるアイテムを表現する為のものなので、白色を維持して2個目から切り替える
        if (frontImage.gameObject.activeSelf)
        {
            backImage.color = _lightColor;
        }
        else
        {
            frontImage.gameObject.SetActive(true);
        }

        // Every item restarts the stamp at three times normal scale and fully transparent, keeping
        // the image's RGB.
        frontRect.localScale = new Vector2(MaxScale, MaxScale);
        frontImage.color = new Color(frontImage.color.r, frontImage.color.g, frontImage.color.b, HideAlpha);

        // Phase one lasts about EaseInTime seconds. Scale eases from MaxScale toward MinScale and
        // alpha from 0 to 1, both with EaseInQuart. Time advances by Time.deltaTime each frame, so
        // the loop ends on the first frame past the duration.
        while (currentTime < startTime + easeInTime)
        {
            var percentage = (currentTime - startTime) / easeInTime;
            var scale = easeIn.Calculate(MaxScale, MinScale, percentage);
            var alpha = easeIn.Calculate(HideAlpha, ShowAlpha, percentage);
            frontRect.localScale = new Vector2(scale, scale);
            frontImage.color = new Color(frontImage.color.r, frontImage.color.g, frontImage.color.b, alpha);

            // Once the shrinking image reaches scale 1 or less, on its way from 3 down to 0.7, the
            // back image turns black.
            if (scale <= BaseScale)
            {
                backImage.color = _darkColor;
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Setting the end values here covers the final step the loop skips. _lightColor is opaque
        // white, so it also replaces any tint on the front image.
        frontRect.localScale = new Vector2(MinScale, MinScale);
        frontImage.color = _lightColor;
        startTime = Time.time;
        currentTime = Time.time;

        bool isEnabledCountText;
        int count;
        if (isSoul)
        {
            _soulCount += 1;
            // The counter shows only from the second item of a kind: the first call counts 1 and
            // shows no text, the second shows 2, the third shows 3.
            isEnabledCountText = _soulCount > 1;
            count = _soulCount;
        }
        else
        {
            _treasureCount += 1;
            isEnabledCountText = _treasureCount > 1;
            count = _treasureCount;
        }

        if (isEnabledCountText)
        {
            countText.gameObject.SetActive(true);
            countText.text = count.ToString();
        }

        // Phase two lasts about EaseOutTime seconds: EaseOutBack scales from MinScale to
        // BaseScale. After it, scale is fixed at 1 and the back image turns white again.
        while (currentTime < startTime + easeOutTime)
        {
            var percentage = (currentTime - startTime) / easeOutTime;
            var scale = easeOut.Calculate(MinScale, BaseScale, percentage);
            frontRect.localScale = new Vector2(scale, scale);
            currentTime += Time.deltaTime;
            yield return null;
        }

        frontRect.localScale = new Vector2(BaseScale, BaseScale);

        backImage.color = _lightColor;

        yield break;
    }

}
