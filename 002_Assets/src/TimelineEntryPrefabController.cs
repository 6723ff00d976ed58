/*
 * Fills one timeline post card from a TimelineEntryDto and handles the taps on it. Set is a
 * coroutine that fills the header, icon and attachment, then starts SetSharePanel and, for normal
 * cards, SetCommentPanel, which spread their work over frames. A shared post nests another
 * instance of this prefab and calls its Set with isSharedEntry true, which stops before the
 * response and comment setup. Like, comment, share and delete results change the Entry counters in
 * place and then redraw the count texts through SetResponseCountPanel.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.Timeline;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable 169

public class TimelineEntryPrefabController : MonoBehaviour
{
    /// <summary>
    /// Comment count below which the "view all comments" control is turned off after loading. With
    /// 1 comment it is disabled; with 2 or more it stays enabled.
    /// </summary>
    private const int FirstViewCnt = 2;

    public GameObject ResponseButtonPanel;
    public GameObject ResponseCountPanel;
    public GameObject LikeButtonPanel;
    public GameObject ShareButtonPanel;
    public Button LikeButton;
    public Button ShareButton;
    public Button CommentButton;
    public Button NicknameButton;
    public GameObject SharePanel;
    public GameObject ShareNoEntryPanel;
    public GameObject CommentPanel;
    public GameObject AttachPanel;
    public GameObject CommentParent;
    public Text AllCommentViewLabel;
    public GameObject ImageCommentTriangle;
    public Button AllCommentViewButton;
    public Text PostTime;
    public Text Nickname;
    public Text PostText;
    public Text EntryCategoryText;
    public GameObject CharacterIconPanel;
    public Button DeleteButton;

    public Image NicknameBackgroundImage;
    public Image AllCommentViewBackgroundImage;
    public Image MainBackgroundImage;

    public GameObject ShareEntryPrefab;
    public GameObject CommentPrefab;
    public GameObject AttachmentPrefab;
    public GameObject CharacterIconPrefab;

    /// <summary>
    /// Colors used only when the entry category is アクティビティ: white for the nickname and all-comments
    /// backgrounds, light grey for the main background.
    /// </summary>
    public readonly Color32 ActivitySubBackgroundColor = new Color32(255, 255, 255, 255);
    public readonly Color32 ActivityMainBackgroundColor = new Color32(220, 220, 220, 255);

    public bool IsTeam;
    public TimelineEntryDto Entry;
    /// <summary>
    /// Highest comment Id loaded for this entry, or the Id of the comment the user last posted
    /// here; it stays 0 when the entry has no comments.
    /// </summary>
    public long LatestCommentId = 0;
    private UITimelineController _parentController;
    /// <summary>
    /// Text components of ResponseCountPanel, looked up once on the first SetResponseCountPanel
    /// call and reused after that.
    /// </summary>
    private Text[] _components;

    /// <summary>
    /// parentController may be null, for example for the nested card built by SetSharePanel;
    /// SuccessDelete and SuccessComment then skip notifying a parent.
    /// </summary>
    public IEnumerator Set(TimelineEntryDto data, bool isTeam = false, bool isSharedEntry = false, UITimelineController parentController = null)
    {
        Entry = data;
        IsTeam = isTeam;
        _parentController = parentController;
        // The icon is created before the first frame skip, and its setup runs in the next frame.
        var icon = Instantiate(CharacterIconPrefab);
        yield return null;

        try
        {
            if (data.EntryCategory == AppCode.TimelineEntryCategory.アクティビティ)
            {
                NicknameBackgroundImage.color = ActivitySubBackgroundColor;
                MainBackgroundImage.color = ActivityMainBackgroundColor;
                AllCommentViewBackgroundImage.color = ActivitySubBackgroundColor;
            }

            icon.transform.SetParent(CharacterIconPanel.transform, false);
            // Halves the icon's current scale on each axis, so a prefab scale of (1,1,1) becomes
            // (0.5,0.5,0.5).
            icon.transform.localScale = new Vector3(icon.transform.localScale.x * 0.5f, icon.transform.localScale.y * 0.5f, icon.transform.localScale.z * 0.5f);
            var iconController = icon.GetComponent<CharacterIconController>();
            iconController.Set(data.LeaderCharacterId, false, null, null, -1, false);
            EntryCategoryText.text = Entry.EntryCategory.ToString();
            Nickname.text = data.Nickname;
            PostText.text = data.Comment;

            // Only the poster may delete, so the delete button is hidden when the entry's Uid
            // differs from the logged-in user's Uid.
            if (Entry.EntryUid != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
            {
                DeleteButton.gameObject.SetActive(false);
            }

            // An attachment controller is created only when the attachment category is not なし. It
            // receives this card so it can refer back to it.
            if (Entry.AttachmentCategory != AppCode.TimelineAttachmentCategory.なし)
            {
                AttachPanel.SetActive(true);
                var attachmentPrefab = Instantiate(AttachmentPrefab);
                attachmentPrefab.transform.SetParent(AttachPanel.transform, false);
                var ac = attachmentPrefab.GetComponent<TimelineAttachmentPrefabController>();
                ac.SetDetailPanel(Entry.AttachmentCategory, Entry.Attachment, this);
            }
        }
        catch (Exception e)
        {
            // Exceptions in each block are caught and dropped, so a failing block does not stop
            // the later blocks or the coroutine.
            var ex = e;
        }

        yield return null;

        // SetSharePanel runs synchronously up to its first yield, so SharePanel is already active
        // before SetResponsePanel below can switch it off for team timelines.
        try { StartCoroutine(SetSharePanel()); }
        catch (Exception e) { var ex = e; }

        // A nested shared card shows only content: post time, response buttons, response counts
        // and delete are hidden, and it stops before the like state and comment setup.
        if (isSharedEntry)
        {
            try
            {
                PostTime.transform.parent.gameObject.SetActive(false);
                ResponseButtonPanel.SetActive(false);
                ResponseCountPanel.SetActive(false);
                DeleteButton.gameObject.SetActive(false);
            }
            catch (Exception e) { var ex = e; }
            yield break;
        }

        try
        {
            // Shows the post time as a 年/月/日 date followed by a 24-hour HH:mm time.
            PostTime.text = data.AddTime.ToString("yyyy年MM月dd日 HH:mm");
            SetResponsePanel();
            StartCoroutine(SetCommentPanel());
        }
        catch (Exception e) { var ex = e; }
    }

    private IEnumerator SetCommentPanel()
    {
        // A null or empty comment list leaves the comment panel hidden and turns the all-comments
        // control into a plain コメント label.
        if (Entry.Comments == null || !Entry.Comments.Any())
        {
            AllCommentViewButton.enabled = false;
            AllCommentViewLabel.text = "コメント";
            ImageCommentTriangle.SetActive(false);
            yield break;
        }

        LatestCommentId = Entry.Comments.Max(x => x.Id);
        CommentPanel.SetActive(true);
        foreach (var comment in Entry.Comments)
        {
            var prefab = Instantiate(CommentPrefab);
            prefab.transform.SetParent(CommentParent.transform, false);
            var controller = prefab.GetComponent<TimelineCommentPrefabController>();
            controller.Set(comment, this);
            // Each new comment is moved to the top of CommentParent, so the last comment in the
            // list ends up shown first.
            prefab.transform.SetAsFirstSibling();
            // 一度に大量に処理すると処理落ちするので1件処理するごとに1フレームスキップする
            yield return null;
        }

        // After all comments are built, the all-comments control stays usable only when there are
        // at least FirstViewCnt comments.
        if (Entry.Comments.Count() >= FirstViewCnt)
        {
            yield break;
        }
        AllCommentViewButton.enabled = false;
        AllCommentViewLabel.text = "コメント";
        ImageCommentTriangle.SetActive(false);
    }

    private IEnumerator SetSharePanel()
    {
        var shardEntry = Entry.ShareEntry;

        // Only entries of category シェアした投稿 get a share panel. For other categories this coroutine
        // does nothing.
        if (Entry.EntryCategory != AppCode.TimelineEntryCategory.シェアした投稿)
        {
            yield break;
        }

        SharePanel.SetActive(true);
        ShareButtonPanel.gameObject.SetActive(false);

        // A shared post whose original is missing shows ShareNoEntryPanel instead of a nested
        // card.
        if (shardEntry == null)
        {
            ShareNoEntryPanel.SetActive(true);
            yield break;
        }

        var sharePrefab = Instantiate(ShareEntryPrefab);
        // The nested card is placed under the first child of SharePanel. One frame is skipped
        // before its Set runs, with isSharedEntry true and no parent controller.
        sharePrefab.transform.SetParent(SharePanel.transform.GetChild(0), false);
        yield return null;
        var shareController = sharePrefab.GetComponent<TimelineEntryPrefabController>();
        StartCoroutine(shareController.Set(shardEntry, IsTeam, true));
    }

    #region ボタンタップ反応
    /// <summary>投稿削除を実行する</summary>
    public void ExecuteDelete()
    {
        var param = new DeleteTimelineParameter()
        {
            Id = Entry.Id
        };

        // IsTeam picks the team or user delete endpoint. The call fails after 10 seconds, and on
        // failure ApiUtil.OnFail is given this method itself.
        ObservableAPI.PostApiAsync(!IsTeam ? "api/TimelineApi/DeleteUserEntry" : "api/TimelineApi/DeleteTeamEntry", param)
            .Timeout(TimeSpan.FromSeconds(10))
            .Subscribe(_ => SuccessDelete(), ex =>
             {
                 ApiUtil.OnFail(ex, ExecuteDelete);
             });
    }

    /// <summary>投稿削除成功時の処理</summary>
    public void SuccessDelete()
    {
        // Tells the owning timeline which Id was removed before the card destroys its own
        // GameObject.
        if (_parentController != null)
        {
            _parentController.DeleteEntry(Entry.Id);
        }
        Destroy(gameObject);
    }

    /// <summary>反応ボタンの設定を行う</summary>
    public void SetResponsePanel()
    {
        // 自分の投稿であるかどうか
        if (Entry.EntryUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
        {
            // Users cannot like or share their own posts, so both button panels are hidden and the
            // like state is not applied.
            LikeButtonPanel.SetActive(false);
            ShareButtonPanel.SetActive(false);
        }
        else
        {
            ChangeLikeButton(Entry.IsClickedLike);
        }

        // Sharing is not offered on team timelines, whatever the category.
        if (IsTeam)
        {
            SharePanel.SetActive(false);
            ShareButtonPanel.gameObject.SetActive(false);
        }

        SetResponseCountPanel();
    }

    /// <summary> いいね！ボタンを押された時の処理 </summary>
    public void OnClickLike()
    {
        var param = new AddLikeParameter()
        {
            TargetEntryId = Entry.Id,
        };

        // Entry.IsClickedLike, kept current by ChangeLikeButton, decides whether this tap removes
        // or adds the like. IsTeam picks the user or team endpoint.
        if (Entry.IsClickedLike)
        {
            // いいね！を解除 
            var apiPathDeleteLike = !IsTeam ? "api/TimelineApi/DeleteLike" : "api/TimelineApi/DeleteTeamLike";
            ObservableAPI.PostApiAsync(apiPathDeleteLike, param)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(_ => SuccessDeleteLike(), ex =>
                {
                    ApiUtil.OnFail(ex, OnClickLike);
                });
        }
        else
        {
            var apiPathLike = !IsTeam ? "api/TimelineApi/AddLike" : "api/TimelineApi/AddTeamLike";
            ObservableAPI.PostApiAsync(apiPathLike, param)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(_ => SuccessLike(), ex =>
                {
                    ApiUtil.OnFail(ex, OnClickLike);
                });
        }
    }

    private void SuccessLike()
    {
        ChangeLikeButton(true);
        // The like count is changed locally by one instead of being reloaded, so a count of 4
        // becomes 5 here and goes back to 4 in SuccessDeleteLike.
        Entry.LikeCount = Entry.LikeCount + 1;
        SetResponseCountPanel();
    }

    private void SuccessDeleteLike()
    {
        ChangeLikeButton(false);
        Entry.LikeCount = Entry.LikeCount - 1;
        SetResponseCountPanel();
    }

    /// <summary> コメントボタンを押された時の処理 </summary>
    public void OnClickComment()
    {
        var prams = new TimelinePostParams()
        {
            TargetUid = Entry.EntryUid,
            IsTeam = IsTeam,
            AttachmentCategory = AppCode.TimelineAttachmentCategory.なし,
            PostType = TimelinePostPanelController.PostType.コメントする,
            TargetEntryId = Entry.Id
        };

        // SuccessComment is handed to the post panel as its success callback. If no
        // UITimelineSwitchPanelController exists in the scene, the tap has no effect.
        Action<object> successCallback = SuccessComment;
        var controller = FindObjectOfType<UITimelineSwitchPanelController>();
        if (controller != null)
        {
            controller.SetTimelinePostPanel(true, prams, successCallback);
        }
    }

    /// <summary>コメント投稿成功時の処理</summary>
    public void SuccessComment(object data)
    {
        // Data that is not a TimelineCommentDto is ignored, so counts and LatestCommentId stay
        // unchanged.
        var timelineCommentDto = data as TimelineCommentDto;
        if (timelineCommentDto == null)
        {
            return;
        }

        var icon = Instantiate(CommentPrefab);
        CommentPanel.SetActive(true);
        // Unlike SetCommentPanel, the new comment is not moved to the first sibling, so it stays
        // at the end of CommentParent.
        icon.transform.SetParent(CommentParent.transform, false);
        var controller = icon.GetComponent<TimelineCommentPrefabController>();
        controller.Set(timelineCommentDto, this);
        UpdateCommentCount(1);
        LatestCommentId = timelineCommentDto.Id;
        if (_parentController != null)
        {
            _parentController.ResetData();
        }
    }

    /// <summary>シェア投稿成功時の処理</summary>
    public void SuccessShare(object data)
    {
        // Adds one to the local share count and redraws the counts without asking the server
        // again.
        Entry.SharedCount += 1;
        SetResponseCountPanel();
    }

    /// <summary>いいね！ボタンを状態管理する</summary>
    private void ChangeLikeButton(bool isClickedLikeButton)
    {
        // いいね！をした事を記録する
        Entry.IsClickedLike = isClickedLikeButton;

        Text textComponent = LikeButton.GetComponentInChildren<Text>();
        if (!isClickedLikeButton)
        {
            LikeButton.image.color = new Color32(60, 60, 60, 255);
            textComponent.text = "いーね！";
            textComponent.color = Color.yellow;
        }

        if (isClickedLikeButton)
        {
            LikeButton.image.color = Color.white;
            textComponent.text = "いーね済";
            textComponent.color = Color.black;
            LikeButton.interactable = true;
        }
    }

    /// <summary>反応数のテキストを更新する</summary>
    public void SetResponseCountPanel()
    {
        if (_components == null)
        {
            _components = ResponseCountPanel.GetComponentsInChildren<Text>();
        }
        foreach (var textComponent in _components)
        {
            // Texts are matched by GameObject name, so a renamed child in the prefab would simply
            // stop being updated.
            switch (textComponent.name)
            {
                case "LikeCountText":
                    textComponent.text = string.Format("いーね！{0}件", Entry.LikeCount);
                    break;
                case "ShareCountText":
                    // The share count is hidden on team timelines and on entries that are
                    // themselves shares. Once hidden, that Text stays inactive on later calls.
                    if (IsTeam || Entry.EntryCategory == AppCode.TimelineEntryCategory.シェアした投稿)
                    {
                        textComponent.gameObject.SetActive(false);
                    }
                    else
                    {
                        textComponent.text = string.Format("シェア{0}件", Entry.SharedCount);
                    }
                    break;
                case "CommentCountText":
                    textComponent.text = string.Format("コメント{0}件", Entry.CommentCount);
                    break;
            }
        }
    }

    /// <summary> コメント数のテキストを更新する </summary>
    public void UpdateCommentCount(int addCount)
    {
        // A positive addCount raises the count, for example 3 + 1 = 4. The count texts are then
        // redrawn from the updated Entry.
        Entry.CommentCount = Entry.CommentCount + addCount;
        SetResponseCountPanel();
    }
    #endregion
}
