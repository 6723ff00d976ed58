/*
 * Drives the reward confirmation popup: the caller activates it, calls Init and CreateText, runs
 * SetImage, then waits until the object goes inactive again. Showing starts in OnEnable. Closing
 * goes from OnClickClose to the IsHide trigger and then to OnHideEnd, which zeroes the alpha and
 * deactivates the object, ending that wait. OnButtonActive registers OnClickClose with
 * GlobalSceneHistory and turns the back key on. OnClickClose turns the back key off and removes
 * the latest history entry, so the two calls pair up.
 */
using System.Linq;
using System.Collections;
using Burst.Shared.Dto.Login;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Components.Common;

public class LoginBonusConfirmController : MonoBehaviour
{
    /// <summary>
    /// Member names become animator trigger names through ToString, so renaming a member also needs
    /// the matching trigger renamed in the animator.
    /// </summary>
    public enum AnimatorParameter
    {
        IsShow,  // 表示
        IsHide,  // 消す
    }

    /// <summary>
    /// 確認ポップアップの内容テキスト
    /// </summary>
    public Text ConfirmText;
    public Image ConfirmImage;
    public Text SpecialText;

    public CanvasGroup CanvasGroup;
    public Animator Animator;
    public Button OKButton;

    GameObject _loadingImages;

    void Awake()
    {
        // アセットバンドルをロードしている間にローディング画像を表示
        _loadingImages = Instantiate(SingletonMonoBehaviour<LoginBonusManager>.Instance.LoadingImages);
        // Passing false keeps the loading object's local layout relative to the image rather than
        // its world position.
        _loadingImages.transform.SetParent(ConfirmImage.gameObject.transform, false);
        _loadingImages.SetActive(true);
    }

    protected void OnEnable()
    {
        // Restores the alpha that OnHideEnd sets to zero, so a reused popup shows again.
        CanvasGroup.alpha = 1.0f;
        Animator.SetTrigger(AnimatorParameter.IsShow.ToString());
    }

    /// <summary>
    /// 確認ポップアップの初期化
    /// </summary>
    public void Init()
    {
        ConfirmImage.enabled = false;
        ConfirmImage.sprite = null;
        ConfirmText.text = string.Empty;
        if (SpecialText != null)
            SpecialText.text = string.Empty;
        // 初期化する時は、ローディング画像だけ表示させておく
        _loadingImages.SetActive(true);
        // とりあえず子要素まで取得して、Diamond Animatorだけ非表示
        var items = ConfirmImage.gameObject.GetComponentsInChildren<Animator>(true);
        var item = items.FirstOrDefault(x => x.gameObject.name == "Diamond");
        if (item != null)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void CreateText(LoginBonusRewardDto reward)
    {
        if (SpecialText != null)
            SpecialText.text = reward.Description;
        // Builds four lines in order: the bonus name, the continuous count string, the item name
        // and the fixed GET message.
        ConfirmText.text = string.Join(System.Environment.NewLine, new[] { reward.BonusName, reward.ContinuousCountString, reward.Item.Name, "GET!!しました。" });
    }

    /// <summary>
    /// 素材画像をセットする
    /// </summary>
    /// <param name="reward">報酬内容</param>
    public IEnumerator SetImage(LoginBonusRewardDto reward, LoginBonusRewardItemAssetBundle assetBundle)
    {
        // Waits one frame after Init and CreateText before the icon is handed to
        // LoginBonusManager.
        yield return null;
        SingletonMonoBehaviour<LoginBonusManager>.Instance.SetItemIcon(ConfirmImage, reward.Item, _loadingImages, assetBundle);
    }

    // AnimationEventからきます
    private void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    public void OnShowEnd()
    {
        //（非表示中 -> 表示中 に成ったら）
    }
    public void OnHideEnd()
    {
        //（表示中 -> 非表示中 に成ったら） 
        CanvasGroup.alpha = 0.0f;
        // Deactivating here is what lets a caller polling activeSelf move on to the next reward.
        OnHideComplete();
    }

    private void OnButtonActive()
    {
        OKButton.enabled = true;
        GlobalSceneHistory.AddAction(OnClickClose);
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;
    }

    private void OnButtonPassive()
    {
        OKButton.enabled = false;
    }

    public void OnClickClose()
    {
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;
        GlobalSceneHistory.DeleteLatestHistory();
        Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    }

    private void OnInitRequested(Unit unit)
    {
        Init();
    }
}
