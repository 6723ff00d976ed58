/*
 * Shows quest-ticket icons with their counts in a panel that slides down and back up when its
 * button is pressed. SetData writes each count at once and fills each icon asynchronously from an
 * asset bundle, hiding the matching loading image when the sprite arrives. The show button toggles
 * between two coroutines that move the panel's local Y between 170 and -170, and _isShow records
 * which end was last reached. OnEnable resets the panel to the raised position, and OnDestroy
 * unloads the bundle recorded in _assetBundleStruct.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raid交換所の交換チケット一覧のコントローラです
/// </summary>
public class RaidTicketPrefabController : MonoBehaviour
{
    public GameObject[] LoadingImages; //! ロード中画像

    /// <summary>
    /// The SetData loop is bounded by this array and QuestTicketNum, so tickets beyond their
    /// lengths are not shown.
    /// </summary>
    public Image[] QuestTicket = new Image[6]; //! 入手できるクエストチケット
    public Text[] QuestTicketNum = new Text[6]; //! クエストチケットの枚数
    /// <summary>
    /// Raised position; the dropped position is its negative, -170, so a full drop travels 340
    /// units.
    /// </summary>
    private const float _defaultLocalPositionY = 170f; //! 初期Y座標
    public Button ShowButton; //! リストボタン

    private const float _dropHeight = 340f;
    /// <summary>
    /// Duration in seconds: elapsed time divided by this is the easing progress, e.g. 0.2 s in
    /// gives 0.5.
    /// </summary>
    private const float AnimationSpeed = 0.4f; //! リスト開閉スピード

    /// <summary>
    /// False while raised and true once DropAnimation finishes; it only changes at the end of a
    /// coroutine, so a click mid-animation picks the same direction again.
    /// </summary>
    private bool _isShow { get; set; } //! リスト表示フラグ
    private AssetBundleStruct _assetBundleStruct;


    private void OnEnable()
    {
        // Panels without a show button don't slide, so their placed position is kept.
        if (!ShowButton) return;
        this.gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
            _defaultLocalPositionY);
    }

    /// <summary>
    /// 所持している証の枚数と画像を並べる（枠の数まで）
    /// </summary>
    public void SetData(UserEquipQuestTicketDto[] tickets)
    {
        // The click handler is wired before the null check, so the button still works when no
        // tickets are passed.
        if (ShowButton) ShowButton.OnClickResistOverlapAction(OnClickShow);
        if (tickets == null) return;

        for (var i = 0; i < tickets.Length && i < QuestTicket.Length && i < QuestTicketNum.Length; i++)
        {
            // Copies the loop counter so each subscription callback writes its own slot rather
            // than the shared loop variable.
            var index = i;
            QuestTicketNum[index].text = tickets[index].ItemCount.ToString();
            AssetBundlePath.GetQuestTicketObservable(tickets[index].QuestTicketMaster.Id, out _assetBundleStruct)
                .Subscribe(sprite =>
                {
                    if (QuestTicket[index]) QuestTicket[index].sprite = sprite;
                    // The error callback is empty, so the loading image is hidden only when a
                    // sprite arrives.
                    if (index < LoadingImages.Length && LoadingImages[index]) LoadingImages[index].SetActive(false);
                }, ex => { });
        }
    }

    private void OnClickShow()
    {
        StartCoroutine(_isShow ? UpAnimation() : DropAnimation());
    }


    /// <summary>
    /// 上に引き上げる
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpAnimation()
    {
        if (!_isShow)
            yield break;

        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);

        var startTime = Time.time;

        while (gameObject.transform.localPosition.y < _defaultLocalPositionY)
        {
            var percentage = (Time.time - startTime) / AnimationSpeed;
            // The start value is the current Y each frame rather than a fixed origin, so each step
            // is eased from wherever the panel now is.
            var currentValue = function.Calculate(gameObject.transform.localPosition.y, _defaultLocalPositionY,
                percentage);
            gameObject.transform.localPosition =
                new Vector3(gameObject.transform.localPosition.x, currentValue);
            yield return null;
        }

        // Snaps to exactly 170 so the final position does not depend on the last frame's value.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
            _defaultLocalPositionY);

        _isShow = false;
    }

    /// <summary>
    /// 引き落とす
    /// </summary>
    /// <returns></returns>
    private IEnumerator DropAnimation()
    {
        if (_isShow)
            yield break;

        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        var startTime = Time.time;

        while (gameObject.transform.localPosition.y > -_defaultLocalPositionY)
        {
            var percentage = (Time.time - startTime) / AnimationSpeed;
            // Unlike UpAnimation, the start is fixed at 170, so progress alone decides the
            // position along the 340-unit drop.
            var currentValue = function.Calculate(_defaultLocalPositionY, -_defaultLocalPositionY, percentage);
            gameObject.transform.localPosition
                = new Vector3(gameObject.transform.localPosition.x, currentValue);
            yield return null;
        }

        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
            -_defaultLocalPositionY);

        _isShow = true;
    }

    private void OnDestroy()
    {
        // Holds the bundle path from the most recent icon request made in SetData.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
