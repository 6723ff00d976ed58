/*
 * Renders one present row: its name, description, a date label that depends on the panel, and the
 * item icon. On the not-yet panel the button posts a receive request for this present. On success,
 * the row updates the global user data, asks the manager to delete it by its stored index and to
 * recheck the empty state, and shows a notice. Icons are shared between rows through two static
 * caches keyed by category and item Id, which the manager clears on destroy. Loads that miss the
 * cache register their bundle path with the manager so the bundle can be unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.PresentBox;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIPresentPrefabController : MonoBehaviour
{
    #region Unity Inspector

    public Transform ItemParent;
    public Image ItemImage;
    public GameObject LoadingImageSetter;
    public Text TitleText, DetailText, GetOrReceivedDateText;

    public Button Button;
    
    #endregion

    private PresentDto _presentDto;
    /// <summary>
    /// The scroll-view index given by the manager, used later to delete this row.
    /// </summary>
    private int _index;
    
    /// <summary>
    /// Filled through the out parameter of the asset loader, and read for the bundle path to
    /// register.
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;
    /// <summary>
    /// Keys are (EquipCategory, EquipId) pairs. Diamonds go in CachedGameObject and every other
    /// category goes in CachedSprite.
    /// </summary>
    public static readonly Dictionary<Tuple<int, int>, Sprite> CachedSprite = new Dictionary<Tuple<int, int>, Sprite>();
    public static readonly Dictionary<Tuple<int, int>, GameObject> CachedGameObject = new Dictionary<Tuple<int, int>, GameObject>();

    public void Set(PresentDto data, UIPresentBoxManager.PresentBoxPanel currentPage, int index)
    {
        _presentDto = data;
        _index = index;

        TitleText.text = _presentDto.Name;
        DetailText.text = data.Description;
        
        // A null ReceivedDate becomes the default DateTimeOffset. The value is shown only on the
        // received panel.
        var receivedDate = data.ReceivedDate ?? default(DateTimeOffset);
        
        switch (currentPage)
        {
            case UIPresentBoxManager.PresentBoxPanel.NotYet:

                // "MM/dd" writes the month and day as two digits each, with the label on the next
                // line.
                GetOrReceivedDateText.text = string.Join(Environment.NewLine, new string[]
                {
                    data.GetDate.ToString("MM/dd"),
                    "取得"
                });
                
                Button.enabled = true;
                Button.OnClickResistOverlapAction(GetPresent, 2f);
                
                break;
            case UIPresentBoxManager.PresentBoxPanel.Received:

                GetOrReceivedDateText.text = string.Join(Environment.NewLine, new string[]
                {
                    receivedDate.ToString("MM/dd"),
                    "受取済"
                });
                
                // Rows on the received panel cannot be clicked.
                Button.enabled = false;
                
                break;
        }
        
        // The icon is loaded on both panels.
        Display(_presentDto.EquipCategory, _presentDto.EquipId);
    }

    private void GetPresent()
    {
        // On failure, ApiUtil.OnFail can repeat the receive request for the same present Id.
        ObservableAPI.PostApiAsync<PresentParameter, PresentReceiveResultDto>("api/PresentBoxApi/Receive", new PresentParameter { Id = _presentDto.Id })
            .Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, GetPresent));
    }

    /// <summary>
    /// Shows the item's icon: diamonds as the animated diamond under ItemParent, the rest as a
    /// sprite. Each loaded icon is cached for the other rows.
    /// </summary>
    private void Display(int equipCategory, int equipId)
    {
        var key = Tuple.Create(equipCategory, equipId);
        var category = (Burst.Shared.Common.AppCode.EquipCategory)equipCategory;
        // The loading indicator shows and the image stays hidden until an icon is ready. If the
        // load fails, only the indicator is turned off, so the row shows no icon.
        LoadingImageSetter.SetActive(true);
        ItemImage.enabled = false;

        // Both diamond categories use the animated object. Every other category loads a sprite.
        if (category == Burst.Shared.Common.AppCode.EquipCategory.無料ダイヤ || category == Burst.Shared.Common.AppCode.EquipCategory.有料ダイヤ)
        {
            GameObject prefab;
            // A cache hit shows the icon at once and returns before any bundle path is registered.
            if (CachedGameObject.TryGetValue(key, out prefab))
            {
                ShowGameObject(prefab);
                return;
            }
            AssetBundlePath.GetDiamondWithAnimationObservable(out _assetBundleStruct)
                .Subscribe(x =>
                {
                    // The indexer assignment overwrites the entry, so two rows that missed the
                    // cache for the same key do not throw.
                    CachedGameObject[key] = x;
                    ShowGameObject(x);
                }, ex => LoadingImageSetter.SetActive(false));
        }
        else
        {
            Sprite sprite;
            if (CachedSprite.TryGetValue(key, out sprite))
            {
                ShowSprite(sprite);
                return;
            }
            AssetBundlePath.GetAssetBundleObservable(category, equipId, out _assetBundleStruct)
                .Subscribe(x =>
                {
                    CachedSprite[key] = x;
                    ShowSprite(x);
                }, ex => LoadingImageSetter.SetActive(false));
        }
        // Reached only on a cache miss. The path is read from the struct filled by the loader call
        // above.
        SingletonMonoBehaviour<UIPresentBoxManager>.Instance.AssetBundlePaths.Add(_assetBundleStruct.AssetBundlePath);
    }

    private void ShowGameObject(GameObject prefab)
    {
        // Each row gets its own instance of the cached prefab, placed under ItemParent with its
        // local transform kept.
        var obj = Instantiate(prefab);
        obj.transform.SetParent(ItemParent, false);
        LoadingImageSetter.SetActive(false);
    }

    private void ShowSprite(Sprite sprite)
    {
        ItemImage.sprite = sprite;
        ItemImage.enabled = true;
        LoadingImageSetter.SetActive(false);
    }

    /// <summary>
    /// 受け取り成功
    /// </summary>
    private void OnSuccess(PresentReceiveResultDto data)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = data.UserInfo;
        
        if (data.UserEquipCharacters != null)
        {
            var uec = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Concat(data.UserEquipCharacters);
            SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters = uec.ToArray();
        }
        
        // The manager deletes this row's scroll-view entry by the index this row stored.
        SingletonMonoBehaviour<UIPresentBoxManager>.Instance.RemoveScrollViewItem(_index);

        var message = string.Join(Environment.NewLine, new string[]
        {
            string.Format("{0}を", _presentDto.Name),
            "受け取りました。"
        });

        if (!string.IsNullOrEmpty(data.AdditionalMessage))
        {
            // Here AdditionalMessage replaces the default text entirely, whereas receive-all adds
            // it as an extra line.
            message = data.AdditionalMessage;
        }
        
        // If this was the last row, the manager shows the empty panel and dims the receive-all
        // button.
        SingletonMonoBehaviour<UIPresentBoxManager>.Instance.SetEnabledMultiButton();
        
        NoticeManager.Instance.CreateNoticeShort("受け取り完了", message);
    }
}
