/*
 * Shows one timeline attachment, which is a party deck, a single character or a trophy, by
 * activating only the matching panel. A deck gets its character icons at once, while the
 * per-character status rows are built on the first press of the status button and reused after
 * that. A character has its full image loaded asynchronously from an asset bundle, and its detail
 * button switches the timeline's panel to that character. The bundle path is unloaded when the
 * object is destroyed.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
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

    /// <summary>
    /// Set only for the party category; OnClickDeckStatusView reads it to build the status rows.
    /// </summary>
    private UserDeckDetailDto[] _deck;
    /// <summary>
    /// Filled only for the character category and passed to the bundle unload in OnDestroy.
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;
    private TimelineAttachmentDto _attachment;
    /// <summary>
    /// True while the status detail panel is open; each button press flips it.
    /// </summary>
    private bool _isShow;
    /// <summary>
    /// Marks that the status rows have been built, so later opens only reactivate the panel.
    /// </summary>
    private bool _completeInstantiated = false;

    /// <summary>
    /// 添付の種類（パーティ・キャラ・トロフィー）のパネルだけを表示して中身を入れる
    /// </summary>
    public void SetDetailPanel(TimelineAttachmentCategory category, TimelineAttachmentDto attachment, TimelineEntryPrefabController parentController = null)
    {
        _attachment = attachment;
        // Each panel compares against the category on its own, so at most one of the three is
        // visible, and any other category hides all of them.
        DeckPanel.SetActive(category == TimelineAttachmentCategory.パーティ);
        CharacterPanel.SetActive(category == TimelineAttachmentCategory.キャラ);
        TrophyPanel.SetActive(category == TimelineAttachmentCategory.トロフィー);
        switch (category)
        {
            case TimelineAttachmentCategory.パーティ:
                _deck = attachment.AttachmentDeck;
                foreach (var detail in _deck)
                {
                    var icon = Instantiate(CharacterIconPrefab);
                    // Passing false keeps the prefab's local layout under the icon panel instead
                    // of preserving its world position.
                    icon.transform.SetParent(DeckIconPanel.transform, false);
                    icon.GetComponent<CharacterIconController>().Set(detail.UserEquipCharacter);
                }
                StatusDetailViewButton.onClick.AddListener(OnClickDeckStatusView);
                break;
            case TimelineAttachmentCategory.キャラ:
                var character = attachment.AttachmentCharacter;
                _assetBundleStruct = CharacterAssetBundle.GetFullAssetBundlePath(character.CharacterMasterDto.Id);
                // If loading fails, the image component is disabled rather than left showing a
                // blank sprite; AddTo ties the subscription to this component's lifetime.
                AssetCache.LoadAsync<Sprite>(_assetBundleStruct)
                    .Subscribe(x => CharacterImage.SetCharacterFullImage(x), ex => CharacterImage.enabled = false)
                    .AddTo(this);
                DetailButton.onClick.AddListener(() =>
                {
                    // The switch panel controller is looked up at click time, and when none exists
                    // the click does nothing.
                    var panelController = FindObjectOfType<UITimelineSwitchPanelController>();
                    if (panelController != null)
                    {
                        panelController.SwitchPanel(UITimelineSwitchPanelController.Panel.Detail, character);
                    }
                });
                break;
        }
    }

    public void OnClickDeckStatusView()
    {
        // The button stays disabled while the panel is toggled and is enabled again at the end of
        // the method.
        StatusDetailViewButton.enabled = false;

        if (_isShow)
        {
            StatusDetailPanel.SetActive(false);
            StatusDetailViewLabel.text = "ステータス詳細を表示";
            // The arrow turns 180 degrees here and -180 when opening, so it returns to its
            // starting angle after each open and close.
            Image.transform.Rotate(0, 0, 180);
            _isShow = false;
        }
        else
        {
            StatusDetailPanel.SetActive(true);

            // Rows are built from the deck as it was at the first open, one per deck entry,
            // parented to the status panel.
            if (!_completeInstantiated)
            {
                foreach (var ud in _deck)
                {
                    var obj = Instantiate(CharaDetailSimplePrefab);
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
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
