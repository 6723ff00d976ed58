/*
 * Drives the login bonus dialog. StartLoginBonus stores the bonus data, picks the comeback or the
 * regular detail controller from the bonus type of the first continuous reward, activates it and
 * starts its Create coroutine. Reward icons come through an observable that wraps a coroutine,
 * which loads either a diamond prefab or an item sprite from an asset bundle and then unloads the
 * bundle. SetItemIcon puts that asset on a UI Image and caches sprites by category and id in
 * Sprites, so a later call for the same item does not use the bundle. Both entry points read only
 * the first continuous reward, so that list must not be empty.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Login;
using Burst.Shared.Dto.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class LoginBonusManager : SingletonMonoBehaviour<LoginBonusManager>
{
    public GameObject LoadingImages;

    public LoginBonusDetailController DetailController;

    public ComebackLoginBonusDetailController ComebackDetailController;

    public LoginBonusConfirmController LongConfirmController;

    public LoginBonusConfirmController ShortConfirmController;

    public LoginBonusDto LoginBonusDto;

    /// <summary>
    /// Cache of item sprites keyed by (category, item id), filled only by SetItemIcon; the diamond
    /// categories never enter it because they show a prefab instead of a sprite.
    /// </summary>
    public readonly Dictionary<Tuple<EquipCategory, int>, Sprite> Sprites = new Dictionary<Tuple<EquipCategory, int>, Sprite>();

    public IEnumerator InstantiateItems(LoginBonusDto dto)
    {
        // Builds the comeback items only once: when the comeback controller has no item
        // controllers yet and the first reward is カムバック限定. In every other case the coroutine ends
        // without yielding. First() throws on an empty reward list.
        if (!ComebackDetailController.Controllers.Any() &&
            dto.ContinuousRewardDtos.First().BonusType == LoginBonusType.カムバック限定)
        {
            yield return StartCoroutine(this.ComebackDetailController.Instantiate(dto));
        }
    }

    /// <summary>ダイアログ表示開始</summary>
    public void StartLoginBonus(LoginBonusDto dto)
    {
        this.LoginBonusDto = dto;
        // Only the first continuous reward decides which dialog opens, whatever types the later
        // entries have.
        if (dto.ContinuousRewardDtos.First().BonusType == LoginBonusType.カムバック限定)
        {
            // The coroutine is started on this manager, not on the controller, so its run is tied
            // to the manager's lifetime rather than the controller's.
            this.ComebackDetailController.gameObject.SetActive(true);
            StartCoroutine(this.ComebackDetailController.Create());
        }
        else
        {
            this.DetailController.gameObject.SetActive(true);
            StartCoroutine(this.DetailController.Create());
        }

    }

    /// <summary>カムバックログインボーナスの報酬一覧を取得</summary>
    public IDisposable GetComebackObservable(Action<List<LoginBonusRewardDto>> onSuccess, Action<Exception> onError)
    {
        // Subscribes at once; disposing the returned IDisposable drops the callbacks if they are
        // no longer wanted before the list arrives.
        return ObservableAPI.GetApiAsync<List<LoginBonusRewardDto>>("api/LoginBonusApi/GetComebackList").Subscribe(onSuccess, onError);
    }

    /// <summary>ログインボーナス報酬アイテムアセットバンドルのObservable戻り値</summary>
    public IObservable<LoginBonusRewardItemAssetBundle> GetLoginBonusRewardItemAssetBundleObservable(Tuple<EquipCategory, int> item)
    {
        // FromCoroutine defers the fetch: the coroutine starts only when the observable is
        // subscribed, and starts again for each new subscriber.
        return Observable.FromCoroutine<LoginBonusRewardItemAssetBundle>(
            (observer, cancellation) => this.FetchAssetBundles(item, observer, cancellation)
        );
    }

    /// <summary>ログインボーナス報酬アイテムのアセットバンドルを取得 非同期のコルーチン</summary>
    private IEnumerator FetchAssetBundles(Tuple<EquipCategory, int> item, IObserver<LoginBonusRewardItemAssetBundle> observer, CancellationToken cancel)
    {
        GameObject diamondPrefab = null;
        Sprite sprite = null;
        LoginBonusRewardItemAssetBundle bundle;
        AssetBundleStruct assetBundleStruct;
        // Only 無料ダイヤ loads the animated diamond prefab; every other category loads a sprite for
        // (category, id).
        if (item.Item1 == EquipCategory.無料ダイヤ)
        {
            // The error handler is empty, so a failed load leaves diamondPrefab null and a bundle
            // with no prefab is still emitted; SetItemIcon then leaves the slot empty.
            yield return AssetBundlePath.GetDiamondWithAnimationObservable(out assetBundleStruct).StartAsCoroutine((y) => { diamondPrefab = y; }, ex => { });
            bundle = new LoginBonusRewardItemAssetBundle { EquipCategory = item.Item1, EquipId = item.Item2, DiamondPrefab = diamondPrefab };
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
        }
        else
        {
            yield return AssetBundlePath.GetAssetBundleObservable(item.Item1, item.Item2, out assetBundleStruct).StartAsCoroutine((y) => { sprite = y; }, ex => { });
            bundle = new LoginBonusRewardItemAssetBundle { EquipCategory = item.Item1, EquipId = item.Item2, ItemSprite = sprite };
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);

        }
        // The coroutine emits exactly one value and then completes, whether or not the load
        // succeeded; it never calls OnError itself.
        observer.OnNext(bundle);
        observer.OnCompleted();
    }

    /// <summary>ログインボーナス報酬アイテムの画像を設定</summary>
    public void SetItemIcon(Image image, ItemDto item, GameObject loadingImages, LoginBonusRewardItemAssetBundle assetBundle)
    {
        var key = Tuple.Create(item.EquipCategory, item.ItemId);
        // Starts in the loading state, with the spinner on and the image off. Every branch below
        // turns the spinner off again.
        loadingImages.SetActive(true);
        image.enabled = false;
        var animators = image.gameObject.GetComponentsInChildren<Animator>(true);
        // A child named "Diamond" is a prefab instance made by an earlier call on this same Image.
        // The name is set below when it is instantiated, and inactive children are searched too,
        // so a hidden instance is found and reused.
        var diamond = animators.FirstOrDefault(x => x.gameObject.name == "Diamond");

        // ダイヤ、有償ダイヤ
        if (item.EquipCategory == EquipCategory.無料ダイヤ || item.EquipCategory == EquipCategory.有料ダイヤ)
        {
            // 既に存在している場合
            if (diamond != null)
            {
                // Reuses the earlier instance instead of making a second one; image.enabled stays
                // false so only the prefab shows.
                diamond.gameObject.SetActive(true);
                loadingImages.SetActive(false);
            }
            else
            {
                // With no instance yet, one is made only if the bundle carries a prefab; otherwise
                // the slot is left empty and the spinner is turned off.
                if (assetBundle.DiamondPrefab != null)
                {
                    var obj = Instantiate(assetBundle.DiamondPrefab);
                    obj.name = "Diamond";
                    // Passing false to SetParent keeps the prefab's local position, rotation and
                    // scale relative to the image rather than its world placement.
                    obj.transform.SetParent(image.gameObject.transform, false);
                    image.gameObject.transform.gameObject.SetActive(true);
                    loadingImages.SetActive(false);
                }
                else
                {
                    loadingImages.SetActive(false);
                    image.enabled = false;
                }
            }
        }
        else
        {
            // ダイヤマークが表示されてるなら非表示にする
            if (diamond != null)
            {
                // Hidden, not destroyed, so a later diamond item on this same Image can reuse it.
                diamond.gameObject.SetActive(false);
            }

            // 一度読み込んで、スプライトがディクショナリに登録されてる場合
            Sprite sprite;
            // The cache wins over the bundle passed in: an item seen before shows the sprite from
            // its first load, even if assetBundle holds another one.
            if (Sprites.TryGetValue(key, out sprite))
            {
                image.sprite = sprite;
                image.enabled = true;
                loadingImages.SetActive(false);
            }
            else
            {
                if (assetBundle.ItemSprite != null)
                {
                    image.sprite = assetBundle.ItemSprite;
                    image.enabled = true;
                    // Guards Add, which throws on a duplicate key.
                    if (!Sprites.ContainsKey(key))
                    {
                        Sprites.Add(key, assetBundle.ItemSprite);
                    }
                    loadingImages.SetActive(false);
                }
                else
                {
                    loadingImages.SetActive(false);
                    image.enabled = false;
                }
            }
        }
    }
}

/// <summary>
/// Result of one reward asset fetch: the item's category and id plus either DiamondPrefab or
/// ItemSprite, with the other left null.
/// </summary>
public class LoginBonusRewardItemAssetBundle
{
    public EquipCategory EquipCategory { get; set; }

    public int EquipId { get; set; }

    public GameObject DiamondPrefab { get; set; }

    public Sprite ItemSprite { get; set; } 
}
