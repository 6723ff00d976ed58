using Assets.Scripts.AssetBundles;
using Assets.Scripts.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Timeline;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TimelineAttachmentPrefabController : MonoBehaviour
{
    public GameObject DeckPanel;
    public GameObject DeckIconPanel;
    public Text StatusDetailViewLabel;
    public Image StatusDetailViewPanelBackgroundImage;
    public GameObject Image;
    public Button StatusDetailViewButton;
    public GameObject StatusDetailPanel;
    public GameObject CharacterPanel;
    public Image CharacterImage;
    public Button DetailButton;
    public GameObject TrophyPanel;

    public GameObject CharacterIconPrefab;
    public GameObject CharaDetailSimplePrefab;

    private UserDeckDetailDto[] _deck;
    private AssetBundleStruct _assetBundleStruct;
    private TimelineAttachmentDto _attachment;
    private bool _isShow;
    private bool _completeInstantiated = false;

    public void OnClickDeckStatusView()
    {
        // The button is disabled while the toggle runs and enabled again at the end.
        StatusDetailViewButton.enabled = false;

        if (_isShow)
        {
            StatusDetailPanel.SetActive(false);
            StatusDetailViewLabel.text = "ステータス詳細を表示";
            // The arrow image turns 180 degrees each way, so it must stay in step with _isShow.
            Image.transform.Rotate(0, 0, 180);
            _isShow = false;
        }
        else
        {
            StatusDetailPanel.SetActive(true);

            // Cards are created on the first open only and kept afterwards; later opens just
            // reactivate the panel.
            if (!_completeInstantiated)
            {
                foreach (var ud in _deck)
                {
                    var obj = Instantiate(CharaDetailSimplePrefab);
                    // False keeps the prefab's local layout under the panel instead of its world
                    // position.
                    obj.transform.SetParent(StatusDetailPanel.transform, false);
                    obj.GetComponent<CharaDetailSimpleController>().Set(ud.UserEquipCharacter);
                }

                _completeInstantiated = true;
            }

            StatusDetailViewLabel.text = "ステータス詳細";
            Image.transform.Rotate(0, 0, -180);
            _isShow = true;
        }

        StatusDetailViewButton.enabled = true;
    }

    private void OnDestroy()
    {
        // False unloads the bundle file but keeps the objects already loaded from it.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
