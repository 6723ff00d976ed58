/*
 * Runs the panel for writing a timeline post, sharing a post or commenting. Set seeds it from a
 * TimelinePostParams, picks a preview type and shows the leader character's icon, then waits for
 * _backAction and registers it with GlobalSceneHistory. The reactive CurrentPreviewType is the
 * shared state: Set, the attach-enter handlers, attachment delete and closing all write it, and
 * OnPreviewTypeChanged redraws the preview panel and the attach buttons from a given value.
 * OnPostButtonClick routes posts and shares to OnClickEntry and comments to OnClickComment, whose
 * success handlers close the panel, run the completion callback and pop the history. Character
 * picking fills a paged scroll view through ResetDisplay and Display, and each icon's tap handler
 * records the choice in _selectCharacter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Timeline;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class TimelinePostPanelController : MonoBehaviour
{    
    public Button BackButton;
    /// <summary>
    /// キャラクター添付ボタン
    /// </summary>
    public Button CharacterAttachButton;
    /// <summary>
    /// パーティ添付ボタン
    /// </summary>
    public Button DeckAttachButton;
    public Button PostButton;
    public InputField InputField;
    public GameObject CharacterIconPanel;
    public GameObject PreviewPanel;
    public GameObject PreviewShareLabel;
    public Text PreviewHeaderText;
    public GameObject PreviewCharacterIconPanel;
    public GameObject AttachPanel;
    public Text PreviewCommentText;
    public Button AttachDeleteButton;
    public GameObject AttachmentPanel;
    public GameObject CharacterListPanel;
    public GameObject DeckListPanel;
    public Button EnterButton;
    public Button AttachmentBackButton;
    public Text EnterButtonText;
    public Text AttachmentHeaderText;
    public Text PartyNameText;
    /// <summary>
    /// Current attachment. The enter-button handlers replace it, OnAttachDeleteButtonClick clears
    /// it, and OnPreviewTypeChanged reads it for character and party previews.
    /// </summary>
    [HideInInspector] public TimelineAttachmentDto Attachment;
    /// <summary>
    /// Set copies this from the parameters and the enter handlers overwrite it;
    /// OnPreviewTypeChanged resets it to なし whenever the preview becomes 何もなし.
    /// </summary>
    [HideInInspector] public TimelineAttachmentCategory CurrentAttachmentCategory;
    /// <summary>
    /// Created in Awake, so it is null until Awake has run.
    /// </summary>
    public ReactiveProperty<PreviewType> CurrentPreviewType;

    public UserDeckStatusPrefabController UserDeckStatusPrefabController;
    public GameObject CharacterIconPrefab;
    public GameObject AttachmentPrefab;
    public GameObject UserDeckViewPrefab;

    /// <summary>
    /// Assigned only by Set. OnPostButtonClick, OnClickEntry and the share preview dereference it,
    /// so Set must run before any of them.
    /// </summary>
    private TimelinePostParams _parameters;
    /// <summary>
    /// Optional. Whether it is null decides which notice SuccessEntry shows.
    /// </summary>
    private Action<object> _completeAction;
    private CharacterIconController _characterIconController;
    private CharacterIconController _previewCharacterIconController;
    /// <summary>
    /// Holds every icon controller created for the current page, so a tap can clear the other
    /// icons' markers. ResetDisplay replaces it with an empty list on each redraw.
    /// </summary>
    private List<CharacterIconController> _characterIconControllers = new List<CharacterIconController>();
    private TimelineAttachmentPrefabController _timelineAttachmentPrefabController;
    private CharacterScrollViewPrefabController _characterScrollView;
    private UIScrollViewController _uiScrollViewControllerCharacter;
    private UIScrollViewController _uiScrollViewControllerDeck;
    private IDisposable _incrementDisposable;
    /// <summary>
    /// Set polls until this is non-null, and OnBackButtonClick invokes it without a null check.
    /// </summary>
    private Action _backAction;
    private Action _attachmentBackAction;
    /// <summary>
    /// Last tapped character. Set clears it, and OnCharacterEnterButtonClick refuses to attach
    /// while it is null.
    /// </summary>
    private UserEquipCharacterDto _selectCharacter;

    private void Awake()
    {
        // Built before anything reads it, because Set and the handlers write Value directly.
        CurrentPreviewType = new ReactiveProperty<PreviewType>();

        // Instances are scaled to half the prefab's scale on every axis; a prefab at scale 1 ends
        // up at 0.5.
        var characterIcon = Instantiate(CharacterIconPrefab);
        characterIcon.transform.SetParent(CharacterIconPanel.transform, false);
        characterIcon.transform.localScale = new Vector3(characterIcon.transform.localScale.x * 0.5f, characterIcon.transform.localScale.y * 0.5f, characterIcon.transform.localScale.z * 0.5f);
        _characterIconController = characterIcon.GetComponent<CharacterIconController>();

        var previewCharacterIcon = Instantiate(CharacterIconPrefab);
        previewCharacterIcon.transform.SetParent(PreviewCharacterIconPanel.transform, false);
        previewCharacterIcon.transform.localScale = new Vector3(previewCharacterIcon.transform.localScale.x * 0.5f, previewCharacterIcon.transform.localScale.y * 0.5f, previewCharacterIcon.transform.localScale.z * 0.5f);
        _previewCharacterIconController = previewCharacterIcon.GetComponent<CharacterIconController>();

        // This single attachment view is reused for both the shared post's attachment and the
        // user's own attachment preview.
        var attachment = Instantiate(AttachmentPrefab);
        attachment.transform.SetParent(AttachPanel.transform,false);
        _timelineAttachmentPrefabController = attachment.GetComponent<TimelineAttachmentPrefabController>();
    }

    /// <summary>
    /// Coroutine that must run to completion. The history registration at its end happens only
    /// after _backAction has been assigned.
    /// </summary>
    public IEnumerator Set(TimelinePostParams parameters, Action<object> completeAction = null)
    {
        _parameters = parameters;
        CurrentAttachmentCategory = _parameters.AttachmentCategory;
        // Start from 何もなし; the later checks override it in order. A share whose attachment has a
        // character ends as キャラクター, not シェア元の投稿.
        CurrentPreviewType.Value = PreviewType.何もなし;
        Attachment = _parameters.Attachment;

        if (parameters.PostType == PostType.シェアする)
        {
            CurrentPreviewType.Value = PreviewType.シェア元の投稿;
        }
        
        // An attachment with neither a character nor a deck leaves the type as set above.
        if (Attachment != null)
        {
            if (Attachment.AttachmentCharacter != null)
            {
                CurrentPreviewType.Value = PreviewType.キャラクター;
            }
            else if (Attachment.AttachmentDeck != null)
            {
                CurrentPreviewType.Value = PreviewType.パーティ;
            }
        }

        _completeAction = completeAction;
        _selectCharacter = null;
        // Clears any text and selection left from the panel's previous use.
        InputField.text = string.Empty;

        // FirstOrDefault returns null when no equipped character's Id matches the leader id, and
        // that null goes straight to the icon's Set.
        var leaderCharacter = GlobalObject.Instance.UserEquipCharacters.FirstOrDefault(x => x.Id == GlobalObject.Instance.UserInfo.LeaderEquipId);
        _characterIconController.Set(leaderCharacter, false, null, null, -1);

        // Yields one frame at a time. If _backAction is never assigned, this coroutine never ends
        // and no back action is registered.
        while (_backAction == null)
        {
            yield return null;
        }

        GlobalSceneHistory.AddAction(_backAction);
    }

    /// <summary>
    /// Turns off the post button's component during the synchronous send. The finally block turns
    /// it back on after an early return, a normal return or an exception.
    /// </summary>
    public void OnClickEntry()
    {
        PostButton.enabled = false;
        
        Action action;

        // Team timelines use ExecuteTeamEntry and all others use ExecuteEntry. Either way the
        // empty-text check below runs first.
        if (_parameters.IsTeam)
        {
            action = ExecuteTeamEntry;
        }
        else
        {
            action = ExecuteEntry;
        }

        try
        {
            // IsNullOrEmpty accepts whitespace, so a post of only spaces passes this check.
            if (string.IsNullOrEmpty(InputField.text))
            {
                OnFail("投稿内容を設定してください。");
                return;
            }
        
            action();
        }
        finally
        {
            PostButton.enabled = true;
        }
    }

    /// <summary>
    /// Closes the panel first, then notifies: a default notice if no callback was given, otherwise
    /// the callback plus an extra notice when the entry carries a ShareEntry.
    /// </summary>
    public void SuccessEntry(TimelineEntryDto entry)
    {
        var panelController = FindObjectOfType<UITimelineSwitchPanelController>();
        if (panelController != null)
        {
            panelController.SetTimelinePostPanel(false, null, null);
        }

        if (_completeAction == null)
        {
            NoticeManager.Instance.CreateNoticeShort("投稿完了", string.Join(Environment.NewLine, new[] { "タイムラインに投稿しました。" }), "OK", null);
        }
        else
        {
            _completeAction(entry);

            if (entry.ShareEntry != null)
            {
                NoticeManager.Instance.CreateNoticeShort("投稿完了", string.Join(Environment.NewLine, new[] { "自分のタイムラインに投稿しました。" }), "OK", null);
            }
        }

        // Pops the history entry, presumably the back action that Set registered.
        GlobalSceneHistory.DeleteLatestHistory();
    }

    /// <summary>
    /// Same pattern as OnClickEntry, but it toggles interactable instead of enabled.
    /// </summary>
    public void OnClickComment()
    {
        PostButton.interactable = false;

        try
        {
            if (string.IsNullOrEmpty(InputField.text))
            {
                OnFail("投稿内容を設定してください。");
                return;
            }

            ExecuteComment();
        }
        finally
        {
            PostButton.interactable = true;
        }
    }

    /// <summary>
    /// Unlike SuccessEntry, this runs the callback before closing the panel and never shows a
    /// notice.
    /// </summary>
    public void SuccessComment(TimelineCommentDto comment)
    {
        if (_completeAction != null)
        {
            _completeAction(comment);
        }

        var panelController = FindObjectOfType<UITimelineSwitchPanelController>();
        if (panelController != null)
        {
            panelController.SetTimelinePostPanel(false, null, null);
        }

        GlobalSceneHistory.DeleteLatestHistory();
    }

    void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// Registers the group with the scroll view, then creates one icon per character under the
    /// group. Each icon's index is the one AddCharacterIcon returns for that parent.
    /// </summary>
    void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        var characterIconGrouping = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        characterIconGrouping.Set(data);
        _characterScrollView.AddCharacterIconParentController(parentIndex, characterIconGrouping);
        foreach (var date in data.EquipCharacters)
        {
            var characterIcon = Instantiate(_characterScrollView.CharacterIconPrefab);
            characterIcon.transform.SetParent(characterIconGrouping.CharacterIconParent, false);
            var index = _characterScrollView.AddCharacterIcon(characterIcon, parentIndex);
            SetCharacterIcon(characterIcon, date, index);
        }
    }

    /// <summary>
    /// Registers every icon in _characterIconControllers. The first callback handles selection and
    /// the second opens the character's detail panel.
    /// </summary>
    void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        var controller = characterIcon.GetComponent<CharacterIconController>();
        _characterIconControllers.Add(controller);
        // Forces z to 0 and keeps the x and y positions.
        characterIcon.transform.localPosition = new Vector3(characterIcon.transform.localPosition.x, characterIcon.transform.localPosition.y, 0);
        controller.Set(data, true, () =>
        {
            // Clears the marker on every active icon whose marker is showing, then records this
            // character and marks its icon with 0. As a result at most one visible icon stays
            // selected.
            _characterIconControllers.Where(x => x.gameObject.activeSelf && x.SelectIcon.gameObject.activeSelf).ForEach(x => { x.SetSelectIcon(null); });
            _selectCharacter = data;
            controller.SetSelectIcon(0);
        }, () =>
        {
            var panelController = FindObjectOfType<UITimelineSwitchPanelController>();
            if (panelController != null)
            {
                panelController.SwitchPanel(UITimelineSwitchPanelController.Panel.Detail, data, 0);
            }
        });
    }

    /// <summary>
    /// Deck overload of SetDataToScrollView. It hands this panel and the deck to the row prefab,
    /// which builds the deck's characters.
    /// </summary>
    public void SetDataToScrollView(GameObject targetObj, UserDeckDto userDeck, int index)
    {
        var script = targetObj.GetComponent<QuestSelectDeckSelectPrefabController>();
        script.CreateUserDeckCharacter(this, userDeck, null);
    }

    void MoveLeft()
    {
        // Wraps at the first page. With MaxPage 3, page 1 goes to 3 and page 3 goes to 2.
        _uiScrollViewControllerCharacter.CurrentPage = _uiScrollViewControllerCharacter.CurrentPage == 1 ? _uiScrollViewControllerCharacter.MaxPage : --_uiScrollViewControllerCharacter.CurrentPage;
        ResetDisplay();
    }

    void MoveRight()
    {
        // Wraps at the last page. With MaxPage 3, page 3 goes to 1 and page 1 goes to 2.
        _uiScrollViewControllerCharacter.CurrentPage = _uiScrollViewControllerCharacter.CurrentPage == _uiScrollViewControllerCharacter.MaxPage ? 1 : ++_uiScrollViewControllerCharacter.CurrentPage;
        ResetDisplay();
    }

    /// <summary>
    /// Rebuilds the character list from scratch. The current page is kept unless there is only one
    /// page or the redraw follows a sort: with MaxPage 4 and page 3, the page stays 3, but bySorted
    /// true resets it to 1.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        _uiScrollViewControllerCharacter.ClearContents();
        _characterIconControllers = new List<CharacterIconController>();
        _uiScrollViewControllerCharacter.MaxPage = _characterScrollView.GetMaxPage();
        _uiScrollViewControllerCharacter.CurrentPage = (_uiScrollViewControllerCharacter.MaxPage != 1 && !bySorted) ? _uiScrollViewControllerCharacter.CurrentPage : 1;
        StartCoroutine(Display());
    }

    IEnumerator Display()
    {
        // Waits for the character scroll view to prepare its data before any page data is read.
        yield return StartCoroutine(_characterScrollView.PrepareScrollView());

        // A single page uses the plain Vertical layout without arrows. More pages use
        // VerticalPager wired to MoveLeft and MoveRight.
        if (_uiScrollViewControllerCharacter.MaxPage <= 1)
        {
            // Sort modes listed in GroupingSortDisplays draw grouped rows; all others draw flat
            // icons.
            if (ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(_uiScrollViewControllerCharacter.CreateScrollView(_characterScrollView.GetGroupingDataByCurrentPage(_uiScrollViewControllerCharacter.CurrentPage)
                    , _characterScrollView.CharacterIconGroupingPrefab, SetDataToScrollViewGrouping, ScrollViewType.Vertical));
            }
            else
            {
                // Requests page CurrentPage of TrimedCharacters with 50 characters per page.
                yield return StartCoroutine(_uiScrollViewControllerCharacter.CreateScrollView(_characterScrollView.TrimedCharacters.Paginate(50, _uiScrollViewControllerCharacter.CurrentPage)
                    , _characterScrollView.CharacterIconPrefab, SetDataToScrollView, ScrollViewType.Vertical));
            }
        }
        else
        {
            if (ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(_uiScrollViewControllerCharacter.CreateScrollView(_characterScrollView.GetGroupingDataByCurrentPage(_uiScrollViewControllerCharacter.CurrentPage)
                    , _characterScrollView.CharacterIconGroupingPrefab, SetDataToScrollViewGrouping, ScrollViewType.VerticalPager, MoveLeft, MoveRight));
            }
            else
            {
                yield return StartCoroutine(_uiScrollViewControllerCharacter.CreateScrollView(_characterScrollView.TrimedCharacters.Paginate(50, _uiScrollViewControllerCharacter.CurrentPage)
                    , _characterScrollView.CharacterIconPrefab, SetDataToScrollView, ScrollViewType.VerticalPager, MoveLeft, MoveRight));
            }
        }
    }

    /// <summary>
    /// Shows an error notice with the given message and a close label.
    /// </summary>
    static void OnFail(string message)
    {
        NoticeManager.Instance.Error(message, null, "閉じる");
    }

    /// <summary>
    /// Posting and sharing both go through OnClickEntry. Any PostType value outside the three cases
    /// does nothing.
    /// </summary>
    private void OnPostButtonClick(Unit a)
    {
        switch (_parameters.PostType)
        {
            case PostType.投稿する:
                this.OnClickEntry();
                break;
            case PostType.シェアする:
                this.OnClickEntry();
                break;
            case PostType.コメントする:
                this.OnClickComment();
                break;
        }
    }

    /// <summary>
    /// Resets the preview first so the attach buttons are re-enabled, then hides the panel if a
    /// switch controller exists.
    /// </summary>
    private void ClosePostPanel()
    {
        CurrentPreviewType.Value = PreviewType.何もなし;
        var panelController = FindObjectOfType<UITimelineSwitchPanelController>();
        if (panelController != null)
        {
            panelController.SetTimelinePostPanel(false, null, null);
        }
    }

    private void OnBackButtonClick(Unit a)
    {
        _backAction();
    }

    /// <summary>
    /// Drops the attachment and returns the preview to 何もなし, which re-enables both attach buttons.
    /// </summary>
    private void OnAttachDeleteButtonClick(Unit a)
    {
        Attachment = null;
        CurrentPreviewType.Value = PreviewType.何もなし;
    }

    private bool IsCharacterListPanelActive(Unit x)
    {
        return CharacterListPanel.activeSelf;
    }

    /// <summary>
    /// Requires a tapped character; otherwise it shows an error and leaves the attachment
    /// unchanged.
    /// </summary>
    private void OnCharacterEnterButtonClick(Unit a)
    {
        if (_selectCharacter == null)
        {
            OnFail("キャラクターが選択されていません。");
            return;
        }

        var detailDtos = _selectCharacter;
        Attachment = new TimelineAttachmentDto()
        {
            AttachmentCharacter = detailDtos
        };
        // The category is set before the preview type so that preview handling reads the matching
        // category.
        CurrentAttachmentCategory = TimelineAttachmentCategory.キャラ;
        CurrentPreviewType.Value = TimelinePostPanelController.PreviewType.キャラクター;
        CharacterListPanel.SetActive(false);
        AttachmentPanel.SetActive(false);
        // Pops the history entry that belongs to the attachment picker.
        GlobalSceneHistory.DeleteLatestHistory();
    }

    private bool IsDeckListPanelActive(Unit x)
    {
        return DeckListPanel.activeSelf;
    }

    private void OnDeckEnterButtonClick(Unit a)
    {
        // The scroll content index is zero-based and DeckId is one-based, so content 0 selects
        // DeckId 1. First throws if no deck has that id.
        var selectDeckId = _uiScrollViewControllerDeck.CurrentContent.Value + 1;
        var detailDtos = GlobalObject.Instance.UserDecks.First(x => x.DeckId == selectDeckId).UserDeckDetails;
        Attachment = new TimelineAttachmentDto()
        {
            AttachmentDeck = detailDtos
        };
        CurrentAttachmentCategory = TimelineAttachmentCategory.パーティ;
        CurrentPreviewType.Value = TimelinePostPanelController.PreviewType.パーティ;
        DeckListPanel.SetActive(false);
        AttachmentPanel.SetActive(false);
        GlobalSceneHistory.DeleteLatestHistory();
    }

    private void CloseAttachmentPanel()
    {
        AttachmentPanel.SetActive(false);
    }

    private void OnAttachmentBackButtonClick(Unit a)
    {
        _attachmentBackAction();
    }

    /// <summary>
    /// Redraws from a preview type. 何もなし hides the preview and enables both attach buttons; any
    /// other value greys them out, disables them and fills the preview.
    /// </summary>
    private void OnPreviewTypeChanged(TimelinePostPanelController.PreviewType previewType)
    {
        if (previewType == PreviewType.何もなし)
        {
            CurrentAttachmentCategory = TimelineAttachmentCategory.なし;
            CharacterAttachButton.enabled = true;
            DeckAttachButton.enabled = true;
            CharacterAttachButton.GetComponent<CanvasGroup>().alpha = ClientConst.EnabledAlpha;
            DeckAttachButton.GetComponent<CanvasGroup>().alpha = ClientConst.EnabledAlpha;
            PreviewPanel.SetActive(false);
        }
        else
        {
            CharacterAttachButton.enabled = false;
            DeckAttachButton.enabled = false;
            CharacterAttachButton.GetComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
            DeckAttachButton.GetComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
            PreviewPanel.SetActive(true);

            // A share shows the source post's nickname, comment and leader icon. The delete button
            // is hidden, so this preview cannot be removed from the panel.
            if (previewType == PreviewType.シェア元の投稿)
            {
                PreviewShareLabel.SetActive(true);
                PreviewCharacterIconPanel.SetActive(true);
                AttachDeleteButton.gameObject.SetActive(false);
                _previewCharacterIconController.Set(_parameters.ShareEntry.LeaderCharacterId, false, null, null, -1);

                PreviewHeaderText.text = _parameters.ShareEntry.Nickname;
                PreviewCommentText.text = _parameters.ShareEntry.Comment;
                PreviewCommentText.gameObject.SetActive(true);

                // The source post's own attachment is shown only if it has one.
                if (_parameters.ShareEntry.Attachment != null)
                {
                    AttachPanel.SetActive(true);
                    _timelineAttachmentPrefabController.SetDetailPanel(_parameters.ShareEntry.AttachmentCategory, _parameters.ShareEntry.Attachment);
                    _timelineAttachmentPrefabController.DetailButton.gameObject.SetActive(false);
                    _timelineAttachmentPrefabController.StatusDetailViewButton.gameObject.SetActive(false);
                }
                else
                {
                    AttachPanel.SetActive(false);
                }
            }
            else
            {
                PreviewShareLabel.SetActive(false);
                PreviewCharacterIconPanel.SetActive(false);
                AttachDeleteButton.gameObject.SetActive(true);
                PreviewCommentText.gameObject.SetActive(false);
                // The header is the fixed prefix followed by the enum member's name; for パーティ, the
                // name パーティ is appended.
                PreviewHeaderText.text = "添付する" + previewType;

                AttachPanel.SetActive(true);
                // Reads Attachment and CurrentAttachmentCategory, which the caller must set before
                // changing the preview type.
                _timelineAttachmentPrefabController.SetDetailPanel(CurrentAttachmentCategory, Attachment);
                _timelineAttachmentPrefabController.DetailButton.gameObject.SetActive(false);
                _timelineAttachmentPrefabController.StatusDetailViewButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// OnEntryFail and OnEntryError are identical: each passes the exception and ExecuteEntry to
    /// ApiUtil.OnFail.
    /// </summary>
    private void OnEntryFail(Exception ex)
    {
        ApiUtil.OnFail(ex, ExecuteEntry, false, false, null, null);
    }

    private void OnEntryError(Exception ex)
    {
        ApiUtil.OnFail(ex, ExecuteEntry, false, false, null, null);
    }

    /// <summary>
    /// Same handling as the entry handlers, but it passes ExecuteComment.
    /// </summary>
    private void OnCommentFail(Exception ex)
    {
        ApiUtil.OnFail(ex, ExecuteComment, false, false, null, null);
    }

    /// <summary>
    /// Stops every coroutine on this component, including a pending Set wait and an unfinished
    /// Display.
    /// </summary>
    private void StopCoroutinesOnClick(Unit x)
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Ignores the index and lets SetDeckStatus refresh the deck display.
    /// </summary>
    private void OnDeckContentChanged(int currentContent)
    {
        SetDeckStatus();
    }

    /// <summary>
    /// Numbering starts at 1, so a default PostType of 0 matches no member and OnPostButtonClick
    /// ignores it.
    /// </summary>
    public enum PostType
    {
        投稿する = 1,
        シェアする,
        コメントする
    }

    /// <summary>
    /// 何もなし is 0, which is also the value a new ReactiveProperty holds before Set runs.
    /// </summary>
    public enum PreviewType
    {
        何もなし,
        シェア元の投稿,
        キャラクター,
        パーティ,
    }

}

/// <summary>
/// タイムライン投稿時のパラメーター
/// </summary>
public class TimelinePostParams
{
    /// <summary>
    /// チームタイムラインの場合は、true
    /// </summary>
    public bool IsTeam { get; set; }

    /// <summary>
    /// 指定ユーザーID;
    /// </summary>
    public int? TargetUid { get; set; }

    /// <summary>
    /// 指定エントリID
    /// </summary>
    public long? TargetEntryId { get; set; }

    /// <summary>
    /// 添付ファイルカテゴリ
    /// </summary>
    public TimelineAttachmentCategory AttachmentCategory { get; set; }

    /// <summary>
    /// タイムライン投稿時の動作タイプ
    /// </summary>
    public TimelinePostPanelController.PostType PostType { get; set; }

    /// <summary>
    /// 添付データ
    /// </summary>
    public TimelineAttachmentDto Attachment { get; set; }

    /// <summary>
    /// シェア元のEntryDto
    /// </summary>
    public TimelineEntryDto ShareEntry { get; set; }
}
