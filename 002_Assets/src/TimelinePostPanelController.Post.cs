/*
 * Builds and sends the post panel's three requests: a personal timeline entry, a team entry and a
 * comment on an entry. Start wires the post, back and attachment-delete buttons and the
 * preview-type stream, and stores the close actions used for going back. Each request body takes
 * the input field text, the current attachment category and the attachment as converted by
 * CreateAttachmentParameter. SetDeckStatus shows the stats of the deck picked in the deck scroll
 * view.
 */
using System.Linq;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Timeline;
using UniRx;

public partial class TimelinePostPanelController
{
    private void Start()
    {
        _backAction = ClosePostPanel;
        _attachmentBackAction = CloseAttachmentPanel;
        PostButton.OnClickAsObservable().Subscribe(OnPostButtonClick).AddTo(this);
        BackButton.OnClickAsObservable().Subscribe(OnBackButtonClick).AddTo(this);
        AttachDeleteButton.OnClickAsObservable().Subscribe(OnAttachDeleteButtonClick).AddTo(this);
        CurrentPreviewType.Subscribe(OnPreviewTypeChanged).AddTo(this);
    }

    /// <summary>
    /// 個人のタイムラインに投稿する（シェアの時はシェア元を付ける）
    /// </summary>
    private void ExecuteEntry()
    {
        // TargetUid picks whose timeline gets the entry, falling back to the signed-in user; a
        // share post carries the share category and the shared entry's id, and otherwise the id is
        // null.
        var parameter = new AddEntryParameter
        {
            Uid = _parameters.TargetUid ?? GlobalObject.Instance.UserInfo.Uid,
            EntryCategory = _parameters.PostType == PostType.シェアする ? TimelineEntryCategory.シェアした投稿 : TimelineEntryCategory.投稿,
            AttachmentCategory = CurrentAttachmentCategory,
            Comment = InputField.text,
            Attachment = CreateAttachmentParameter(),
            ShareEntryId = _parameters.ShareEntry != null ? _parameters.ShareEntry.Id : (long?)null
        };
        ObservableAPI.PostApiAsync<AddEntryParameter, TimelineEntryDto>("api/TimelineApi/AddUserEntry", parameter)
            .Subscribe(SuccessEntry, OnEntryError)
            .AddTo(this);
    }

    /// <summary>
    /// チームのタイムラインに投稿する
    /// </summary>
    private void ExecuteTeamEntry()
    {
        var parameter = new AddTeamEntryParameter
        {
            EntryCategory = TimelineEntryCategory.投稿,
            AttachmentCategory = CurrentAttachmentCategory,
            Comment = InputField.text,
            Attachment = CreateAttachmentParameter()
        };
        ObservableAPI.PostApiAsync<AddTeamEntryParameter, TimelineEntryDto>("api/TimelineApi/AddTeamEntry", parameter)
            .Subscribe(SuccessEntry, OnEntryFail)
            .AddTo(this);
    }

    /// <summary>
    /// 投稿にコメントする
    /// </summary>
    private void ExecuteComment()
    {
        // A missing TargetEntryId is sent as 0, and the endpoint is the team one when IsTeam is
        // set.
        var parameter = new AddCommentParameter
        {
            TargetEntryId = _parameters.TargetEntryId ?? 0,
            AttachmentCategory = CurrentAttachmentCategory,
            Comment = InputField.text,
            Attachment = CreateAttachmentParameter()
        };
        ObservableAPI.PostApiAsync<AddCommentParameter, TimelineCommentDto>(
                _parameters.IsTeam ? "api/TimelineApi/AddTeamComment" : "api/TimelineApi/AddComment", parameter)
            .Subscribe(SuccessComment, OnCommentFail)
            .AddTo(this);
    }

    /// <summary>
    /// 添付（キャラかパーティ）をサーバーに送る形にする
    /// </summary>
    private AttachmentParameter CreateAttachmentParameter()
    {
        if (Attachment == null)
        {
            return null;
        }

        // Only the first deck's DeckId is sent, and whatever is not attached becomes null; for
        // example, a character-only attachment sends UserEquipCharacterId with DeckId null.
        return new AttachmentParameter
        {
            UserEquipCharacterId = Attachment.AttachmentCharacter != null ? Attachment.AttachmentCharacter.Id : (long?)null,
            DeckId = Attachment.AttachmentDeck != null ? Attachment.AttachmentDeck.Select(x => x.DeckId).FirstOrDefault() : (int?)null
        };
    }

    /// <summary>
    /// 選択中のパーティのステータスを表示する
    /// </summary>
    private void SetDeckStatus()
    {
        // Scroll pages start at 0 while deck ids start at 1, so page 0 maps to deck 1; if no deck
        // has that id, the status is left unchanged.
        var deckId = _uiScrollViewControllerDeck.CurrentContent.Value + 1;
        var deck = GlobalObject.Instance.UserDecks.FirstOrDefault(x => x.DeckId == deckId);
        if (deck != null)
        {
            UserDeckStatusPrefabController.Set(deck.UserDeckDetails);
        }
    }
}
