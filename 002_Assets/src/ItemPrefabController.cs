using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common.ResourceCache;
using Assets.Scripts.Extensions.UniRx;
using Assets.Scripts.Utils;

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
    
    private void Start() {
        // Observable.Empty emits no values, so this Subscribe body never runs; only the completion
        // and finally path does.
        Observable.Empty<GameObject>()
                  .FinallyIfInitialized(_assetBundleStruct.Unload)
                  .Subscribe(x => {
                      LoadingImageSetter.SetActive(false);
                      var item = Instantiate(x);
                      // Instances are named by this fixed string.
                      item.name = "Diamond";
                      item.transform.SetParent(ItemParent, false);
                      ItemParent.gameObject.SetActive(true);
                  });

        // The assignment inside the call stores the struct before FinallyIfInitialized reads it
        // for unloading.
        AssetBundleResourcesCache.Instance.LoadAllAssetsAsync<Sprite>(_assetBundleStruct =
            new AssetBundleStruct(AssetBundlePath.Resources.Icons(CacheFileName.Items, "DiamondS"), hashAddQuery: true))
                                  .FinallyIfInitialized(_assetBundleStruct.Unload)
                                  .Subscribe(x => {
                                      // The load finishes later, so the Image may already be
                                      // destroyed by then; Unity's null check covers that.
                                      if (!Image) return;
                                      LoadingImageSetter.SetActive(false);
                                      Image.sprite = x;
                                      Image.enabled = true;
                                      Image.gameObject.SetActive(true);
                                  });
    }
}
