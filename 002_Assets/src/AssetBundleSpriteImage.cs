/*
 * Shows a sprite from an asset bundle on the sibling Image. Start runs as a coroutine and keeps
 * the Image hidden until the sprite arrives; only then is it shown and IsDone set. OnDestroy
 * releases the bundle path whenever one was set.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AssetBundleSpriteImage : MonoBehaviour
{
    public string AssetBundlePath;

    public string AssetName;

    public bool IsDone { get; private set; }

    private Image _targetImage;

    private IEnumerator Start()
    {
        _targetImage = GetComponent<Image>();
        if (_targetImage == null)
        {
            yield break;
        }

        // The Image is hidden before the path check, so an empty AssetBundlePath leaves it
        // disabled and IsDone false.
        _targetImage.enabled = false;

        if (string.IsNullOrEmpty(AssetBundlePath))
        {
            yield break;
        }

        // Each error is swallowed and the load is retried after a 5-second wait, so the coroutine
        // keeps waiting until a sprite is delivered.
        yield return ObservableAssetBundle
                        .LoadAssetBundleAsync<Sprite>(AssetBundlePath, AssetName)
                        .OnErrorRetry((System.Exception ex) => { }, System.TimeSpan.FromSeconds(5))
                        .StartAsCoroutine(x =>
            {
                // The component may be destroyed while the load is pending; Unity's null
                // comparison catches that case and skips the update.
                if (_targetImage == null)
                {
                    return;
                }
                // ImageとSprite関連はロードが完了したらセットする
                _targetImage.sprite = x;
                _targetImage.enabled = true;
            
                IsDone = true;
            });
    }

    private void OnDestroy()
    {
        if (!string.IsNullOrEmpty(AssetBundlePath))
        {
            AssetBundleManager.UnloadAssetBundle(AssetBundlePath, false, false);
        }
    }
}
