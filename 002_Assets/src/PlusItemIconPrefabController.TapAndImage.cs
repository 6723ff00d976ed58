using System;
using Assets.Scripts.AssetBundles;
using UniRx;
using UniRx.Triggers;

public partial class PlusItemIconPrefabController
{
    /// <summary>
    /// A tap adds or removes one item; holding for 0.5 s repeats that every 0.1 s until the pointer
    /// is released or a limit is hit.
    /// </summary>
    private void Start()
    {
        Button.OnClickAsObservable().Subscribe(_ => OnClick()).AddTo(this);
        this.UpdateAsObservable().Subscribe(RaiseLongPointerDown, ClearRaiseTime).AddTo(this);
        OnLongPointerDownAsObservable().Subscribe(BeginLongTap).AddTo(this);
        Observable.Interval(TimeSpan.FromSeconds(0.1f)).Select(_ => Unit.Default).Subscribe(OnLongPointerDown).AddTo(this);
    }

    /// <summary>
    /// Shows the item's image, loaded once per id and kept in Cached.
    /// </summary>
    private void GetImage(int id)
    {
        if (Cached.TryGetValue(id, out var sprite))
        {
            Image.sprite = sprite;
            Image.enabled = true;
            return;
        }

        if (LoadingImages)
        {
            LoadingImages.SetActive(true);
        }
        AssetBundlePath.GetPlusItemObservable(id)
            .Subscribe(x =>
            {
                Cached[id] = x;
                if (LoadingImages)
                {
                    LoadingImages.SetActive(false);
                }
                if (!Image) return;
                Image.sprite = x;
                Image.enabled = true;
            }, ex => { })
            .AddTo(this);
    }
}
