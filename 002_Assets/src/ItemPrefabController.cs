/*
 * Shows an item sprite loaded from an asset bundle and keeps a loading image visible until the
 * sprite arrives. Set loads the icon for a category and item Id and passes the bundle details back
 * to the caller through its out parameter. Start loads the diamond sprite into the same Image and
 * unloads that bundle once the load ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions.UniRx;

public class ItemPrefabController: MonoBehaviour {
    /// <summary>
    /// ローディングアニメーションが掛かった画像
    /// </summary>
    public GameObject LoadingImageSetter;

    /// <summary>
    /// アイテムの親要素
    /// </summary>
    public Transform ItemParent;

    /// <summary>
    /// 画像表示用
    /// </summary>
    public Image Image;
    
    /// <summary>
    /// 経験値アイテムのAssetBundle情報
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;
    
    /// <summary>
    /// 報酬の種類と ID のアイコンを表示する
    /// </summary>
    public void Set(Burst.Shared.Common.AppCode.EquipCategory category, int itemId, out AssetBundleStruct assetBundleStruct) {
        // The loading image stays visible until a sprite arrives; an error goes to the empty
        // handler below and leaves it on.
        LoadingImageSetter.SetActive(true);
        AssetBundlePath.GetAssetBundlePathAndNameObservable(AssetBundlePath.GetItemAssetBundleStruct(category, itemId), out assetBundleStruct)
                       .Subscribe(x => {
                           // A destroyed Image compares as false, so a load that finishes after
                           // the object is gone changes nothing.
                           if (!Image) return;
                           LoadingImageSetter.SetActive(false);
                           // AddTo(this) ends the subscription when this object is destroyed.
                           Image.sprite = x;
                           Image.enabled = true;
                       }, ex => { })
                       .AddTo(this);
    }

    private void Start() {
        Observable.Empty<GameObject>()
                  .Finally(() => AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath))
                  .Subscribe(x => {
                      LoadingImageSetter.SetActive(false);
                      var item = Instantiate(x);
                      item.name = "Diamond";
                      item.transform.SetParent(ItemParent, false);
                      ItemParent.gameObject.SetActive(true);
                  });

        // The out argument stores the struct before Finally reads it for unloading.
        AssetBundlePath.GetDiamondObservable(out _assetBundleStruct)
                                  .Finally(() => AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath))
                                  .Subscribe(x => {
                                      if (!Image) return;
                                      LoadingImageSetter.SetActive(false);
                                      Image.sprite = x;
                                      Image.enabled = true;
                                      // Unlike Set, this path also activates the Image object
                                      // itself.
                                      Image.gameObject.SetActive(true);
                                  });
    }
}
