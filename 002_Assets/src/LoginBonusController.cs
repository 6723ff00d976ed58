/*
 * Fills one reward cell with an amount, a day label, an icon and an optional Get marker. Init
 * clears the cell until only its loading object shows. SetContinuous or SetTotal then writes the
 * texts and passes the image, the loading object and the asset bundle to
 * LoginBonusManager.SetItemIcon. Each instance creates its own loading object in Awake, and Init
 * turns it back on.
 */
using System.Linq;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Login;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;

public class LoginBonusController : MonoBehaviour
{
    public GameObject GetImage; // 獲得抽選時に表示させるもの
    public Image BonusImage;　// その日の報酬内容の画像
    public Text BonusCount;
    public Text BonusDayCount;
    GameObject _loadingImages;

    void Awake()
    {
        // アセットバンドルをロードしている間にローディング画像を表示
        _loadingImages = Instantiate(SingletonMonoBehaviour<LoginBonusManager>.Instance.LoadingImages);
        // Passing false keeps the loading object's local layout inside the cell instead of its
        // world position.
        _loadingImages.transform.SetParent(BonusImage.gameObject.transform, false);
        _loadingImages.SetActive(true);
    }

    /// <summary>
    /// prefabで使用しているオブジェクトのパラメータ初期化
    /// </summary>
    public void Init()
    {
        GetImage.SetActive(false);
        BonusImage.enabled = false;
        BonusImage.sprite = null;
        BonusCount.text = string.Empty;
        BonusDayCount.text = string.Empty;
        // 初期化する時は、ローディング画像だけ表示させておく
        _loadingImages.SetActive(true);
        // とりあえず子要素まで取得して、Diamond Animatorだけ非表示
        var items = BonusImage.gameObject.GetComponentsInChildren<Animator>(true);
        var item = items.FirstOrDefault(x => x.gameObject.name == "Diamond");
        if (item != null)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 連続ログインの日数表示、内容をセットする
    /// </summary>
    /// <param name="dayCount">日数</param>
    /// <param name="itemDto">報酬内容</param>
    /// <param name="isRecieved">現在受け取ることが出来るもの</param>
    public void SetContinuous(int dayCount, ItemDto itemDto, bool isRecieved, LoginBonusRewardItemAssetBundle assetBundle)
    {
        // For example, ItemNum 100 with dayCount 3 gives "x100" and "連続 3 日". isRecieved then
        // turns the Get marker on or off.
        BonusCount.text = string.Format("x{0}", itemDto.ItemNum);
        BonusDayCount.text = string.Format("連続 {0} 日", dayCount);
        SingletonMonoBehaviour<LoginBonusManager>.Instance.SetItemIcon(BonusImage, itemDto, _loadingImages, assetBundle);
        Get(isRecieved);
    }

    /// <summary>
    /// 累計ログイン報酬表示、内容をセットする
    /// </summary>
    /// <param name="data">各報酬情報のDTO</param>
    public void SetTotal(LoginBonusRewardDto data, LoginBonusRewardItemAssetBundle assetBundle)
    {
        BonusCount.text = string.Format("x{0}", data.Item.ItemNum);
        // Uses the reward's Count, so Count 15 shows "15 日目". Unlike SetContinuous, this leaves
        // the Get marker as it is.
        BonusDayCount.text = string.Format("{0} 日目", data.Count);
        SingletonMonoBehaviour<LoginBonusManager>.Instance.SetItemIcon(BonusImage, data.Item, _loadingImages, assetBundle);
    }

    public void Get(bool isActive)
    {
        // Get表示
        GetImage.SetActive(isActive);
    }
}
