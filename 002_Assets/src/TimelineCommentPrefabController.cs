/*
 * Fills one comment row from a TimelineCommentDto and its parent entry controller, and handles
 * deleting it. Set tints the row for activity entries and adds a half-size character icon and an
 * attachment view, both built from the parent's prefabs. It also shows or hides the delete and
 * nickname buttons by comparing the comment's Uid with the current user's. Deleting runs
 * ClickDelete, then a confirm dialog, then ExecuteDelete, which posts to the team or normal
 * endpoint. On success, SuccessDelete decrements the entry's count, removes the matching row under
 * the parent's CommentParent, tells the enclosing list through DeleteComment and destroys this
 * row.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Timeline;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 投稿の管理コントローラー
/// </summary>
public class TimelineCommentPrefabController : MonoBehaviour
{
    // キャラクターのICON表示場所
    public GameObject CharacterIconPanel;
    
    // name
    public Text NicknameText;
    
    // post time
    public Text AddTimeText;

    // 投稿内容
    public Text CommentText;

    // 削除ボタン
    public Button DeleteButton;

    // ニックネームボタン
    public Button NicknameButton;

    // 添付ファイル
    public GameObject AttachPanel;

    // 背景画像
    public Image BackgroundImage;

    // 活動中に対する背景色
    private readonly Color32 _activityBackgroundColor = new Color32(180, 180, 180, 255);

    // コメント
    private TimelineCommentDto _comment;

    // 親のエントリーコントローラー
    private TimelineEntryPrefabController _parentController;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="data">情報取得用データ</param>
    /// <param name="parentController">親のエントリーコントローラー</param>
    public void Set(TimelineCommentDto data, TimelineEntryPrefabController parentController)
    {
        _comment = data;
        _parentController = parentController;

        // 活動の場合は背景色を変更
        if (parentController.Entry.EntryCategory == TimelineEntryCategory.アクティビティ)
        {
            // Only activity entries get the grey background; other rows keep the colour set in the
            // prefab.
            BackgroundImage.color = _activityBackgroundColor;
        }
        
        // キャラクターのICONを作る
        var character =　Instantiate(_parentController.CharacterIconPrefab);
        // Passing false keeps the icon's local position, rotation and scale relative to the panel,
        // instead of preserving its world placement.
        character.transform.SetParent(CharacterIconPanel.transform, false);
        // localScaleが1だと大きすぎるので直す
        character.transform.localScale = new Vector3(character.transform.localScale.x * 0.5f, 
            character.transform.localScale.y * 0.5f, character.transform.localScale.z * 0.5f);
        // Each axis is halved before this point, so a prefab scale of 1 becomes 0.5.
        var controller = character.GetComponent<CharacterIconController>();
        controller.Set(data.LeaderCharacterId);
        
        NicknameText.text = data.Nickname;
        CommentText.text = data.Comment;
        // Shows year, month and day with Japanese unit characters and a 24-hour time.
        AddTimeText.text = data.AddTime.ToString("yyyy年MM月dd日 HH:mm");
        
        // 自分のコメントによる設定変更
        if (_comment.Uid != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
        {
            // 他人のコメントはニックネームから該当プロフィールに飛ぶ
            NicknameButton.enabled = true;
            
            // 削除ボタンは無効
            DeleteButton.enabled = false;
            // For other users' comments the delete button is hidden; for the user's own comments
            // it keeps its prefab state.
            DeleteButton.gameObject.SetActive(false);
        }
        else
        {
            // 自分のコメントはニックネームボタンを無効とする
            NicknameButton.enabled = false;
        }
        
        // Without an attachment, AttachPanel keeps whatever active state the prefab gives it.
        if (_comment.AttachmentCategory ==  TimelineAttachmentCategory.なし)
        {
            // 添付ファイルが無ければ終わり
            return;
        }
        
        // 添付ファイルの取り扱い
        AttachPanel.SetActive(true);
        var attachment =　Instantiate(_parentController.AttachmentPrefab);
        attachment.transform.SetParent(AttachPanel.transform, false);
        var attachmentController = attachment.GetComponent<TimelineAttachmentPrefabController>();
        // The attachment view receives the category, the payload and the entry controller to build
        // its detail panel.
        attachmentController.SetDetailPanel(_comment.AttachmentCategory, _comment.Attachment, parentController);
    }
    
    /// <summary>
    /// 削除アクション
    /// </summary>
    private void ExecuteDelete()
    {
        // APIの発行
        var deleteParameter = new DeleteTimelineParameter
        {
            Id = _comment.Id
        };

        // IsTeam on the parent entry chooses between the team endpoint and the normal endpoint.
        var apiString = _parentController.IsTeam ? "api/TimelineApi/DeleteTeamComment" : "api/TimelineApi/DeleteComment";
        // Requests that take longer than 10 seconds fail with a timeout; any failure goes to
        // ApiUtil.OnFail together with ExecuteDelete as its retry action.
        ObservableAPI.PostApiAsync(apiString, deleteParameter)
            .Timeout(new TimeSpan(0, 0, 10))
            .Subscribe(_ =>
            {
                // データ削除成功
                SuccessDelete();
            }, ex =>
            {
                // 失敗
                ApiUtil.OnFail(ex, ExecuteDelete);
            });
    }
    
    /// <summary>
    /// 成功後のアクション
    /// </summary>
    private void SuccessDelete()
    {
        // Any exception during this cleanup is caught and discarded, so the steps after the
        // throwing one are skipped without notice.
        try
        {
            // コメント数を一つ少なくする
            _parentController.UpdateCommentCount(-1);
            
            // 削除されたコメントを取り除く
            var parentList = gameObject.GetComponentInParent<TimelineCommentListPrefabController>();
            // Row removal and the list update happen only when this row sits under a
            // TimelineCommentListPrefabController.
            if (parentList != null)
            {
                // The search includes inactive children and matches rows by comment Id.
                var comments =  _parentController.CommentParent.GetComponentsInChildren<TimelineCommentPrefabController>(true);
                if (comments.Any())
                {
                    var targetObj = comments.FirstOrDefault(x => x._comment.Id == _comment.Id);
                    if (targetObj != null)
                    {
                        Destroy(targetObj.gameObject);
                    }
                }
                // Updates the list's page cache after the matching row has been removed.
                parentList.DeleteComment(_comment.Id);
            }
            // Destroy takes effect at the end of the frame, so the code above still runs on this
            // row.
            Destroy(gameObject);
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// 削除時のアクション
    /// </summary>
    private void ClickDelete(Unit _)
    {
        // 他人のコメントである場合
        if (_comment.Uid != SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
        {
            // Guards against deleting another user's comment, in addition to the button being
            // hidden for those rows in Set.
            NoticeManager.Instance.Error("他人のコメントは削除できません。", null, "閉じる");
            return;
        }

        // 削除の確認
        NoticeManager.Instance.CreateNoticeShort("コメント削除",
            string.Join(Environment.NewLine, new[] { "コメントを削除します。", "よろしいですか？" }),
            "OK", ExecuteDelete, "キャンセル");
    }

    /// <summary>
    /// Opens the commenter's profile through the first UITimelineSwitchPanelController in the
    /// scene; if there is none, the click does nothing.
    /// </summary>
    private void OnNickNameClick(Unit _)
    {
        // プロフィールページに飛ぶ
        var controller = FindObjectOfType<UITimelineSwitchPanelController>();
        if (controller != null)
        {
            controller.SwitchPanel(UITimelineSwitchPanelController.Panel.Profile, null, _comment.Uid, _comment.Nickname);
        }
    }
}
