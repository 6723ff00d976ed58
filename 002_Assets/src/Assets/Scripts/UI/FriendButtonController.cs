/*
 * Drives the action button on a friend row. Set stores the friend's data and pushes its status and
 * favourite flag into reactive properties, and each status change runs GetFriendStatus, which
 * picks the icon, its colour and the handler a tap will run. The handlers open confirmation
 * dialogs through NoticeManager whose confirm button calls an Execute method; that method posts
 * the target Uid to a FriendApi endpoint and, on the main thread, hands success to an OnSuccess
 * method and failure to ApiUtil.OnFail along with itself. Each friend-status success sets the new
 * status, asks UIFriendManager to refresh, copies the status to the row with the same Uid under
 * UIFriendSearchManager and shows a completion dialog.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.UI;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Friend;
using System.Linq;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
namespace Assets.Scripts.UI
{
    public class FriendButtonController : MonoBehaviour
    {
        /// <summary>
        /// Tells UIFriendManager.RefreshViewData which action succeeded; numbering starts at 1, so
        /// the five members are 1 to 5 in declaration order.
        /// </summary>
        public enum FriendActionType
        {
            フレンド申請=1,
            フレンド承認,
            フレンド削除,
            フレンド申請取り下げ,
            フレンド承認拒否
        }

        /// <summary>
        /// フレンドタグに表示するボタン
        /// </summary>
        public Button Button;
        /// <summary>
        /// 申請とかフレンドアイコン表示場所
        /// </summary>
        public Image ActionIcon;

        public Sprite IconFriendApply;
        public Sprite IconFriendProfile;
        public Sprite IconFavorite;

        /// <summary>
        /// 申請可能時とかの色
        /// </summary>
        public Color NormalColor;
        /// <summary>
        /// アクション実行時のアイコンカラー
        /// </summary>
        public Color ActionColor;

        /// <summary>
        /// フレンドリストかどうか
        /// </summary>
        public bool IsFriendList;
        /// <summary>
        /// フレンド状態
        /// </summary>
        public ReactiveProperty<FriendStatus> FriendStatus = new ReactiveProperty<FriendStatus>();
        /// <summary>
        /// お気に入りかどうか
        /// </summary>
        public ReactiveProperty<bool> IsFavorite = new ReactiveProperty<bool>();

        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; private set; }

        /// <summary>
        /// フレンドユーザー情報
        /// </summary>
        private FriendUserDto _friendUserDto;
        /// <summary>
        /// アクションする時に実行するやつ
        /// </summary>
        private UnityEngine.Events.UnityAction _onClick;

        /// <summary>
        /// A UniRx ReactiveProperty sends its current value on subscribe, so GetFriendStatus
        /// already runs here with the default status, before Set is called.
        /// </summary>
        private void Awake()
        {
            // The icon and the click handler follow the status; a tap runs the handler of the
            // current status.
            FriendStatus.Subscribe(GetFriendStatus).AddTo(this);
            // The lambda reads _onClick at tap time, so reassigning it in GetFriendStatus changes
            // the action without registering again; until a status sets it, a tap does nothing.
            Button.OnClickResistOverlapAction(() => _onClick?.Invoke(), 0.5f);
        }

        /// <summary>
        /// TabDataを設定
        /// </summary>
        /// <param name="data"></param>
        public void Set(FriendUserDto data)
        {
            // Stored before the status is assigned because that assignment can run
            // GetFriendStatus, whose friend-list branch reads this DTO's IsFavorite.
            this._friendUserDto = data;

            // Uid is the key the OnSuccess methods use to find the matching row under
            // UIFriendSearchManager.
            this.Uid = this._friendUserDto.Uid;
            // ReactiveProperty skips a value equal to the current one, so GetFriendStatus re-runs
            // only when the status differs from what the row last showed.
            this.FriendStatus.Value = data.FriendStatus;
            // Nothing in this class subscribes to IsFavorite, so this alone does not change the
            // icon.
            this.IsFavorite.Value = data.IsFavorite;
        }

        /// <summary>
        /// Reached through _onClick while the status is 申請可能; confirming the dialog calls
        /// ExecuteApply.
        /// </summary>
        public void OnClickApply()
        {
            NoticeManager.Instance.CreateNoticeShort("フレンド申請", string.Join(Environment.NewLine, $"<color=yellow>{_friendUserDto.NickName}</color>さんに", "フレンド申請を送りますか？"), "申請する",ExecuteApply,"キャンセル");
        }

        /// <summary>
        /// Example: with IsFavorite true, confirming leads to Confirmed and its second dialog
        /// before ExecuteDelete; with false, confirming runs ExecuteDelete directly.
        /// GetFriendStatus never assigns this method to _onClick.
        /// </summary>
        public void OnClickDelete()
        {
            UnityEngine.Events.UnityAction action;

            // The flag is read from the DTO, not from IsFavorite.Value. The favourite success
            // handlers update both the reactive value and the DTO.
            if (this._friendUserDto.IsFavorite)
            {
                action = Confirmed;
            }
            else
            {
                action = ExecuteDelete;
            }
            NoticeManager.Instance.CreateNoticeShort("フレンド解除", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんと", "現在フレンドです。", "このフレンドとのトーク履歴は削除されます。", string.Empty, "フレンド解除しますか？"), "解除する", action, "キャンセル");
        }

        /// <summary>
        /// Shown only for favourite friends; only its confirm button starts ExecuteDelete.
        /// </summary>
        private void Confirmed()
        {
            NoticeManager.Instance.CreateNoticeShort("フレンド解除", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんは", "現在お気に入り設定中です。", string.Empty, "本当にフレンド解除してよろしいですか？"), "解除する", ExecuteDelete, "キャンセル");
        }

        public void OnClickAdd()
        {
            // Three buttons: 承認 runs ExecuteAdd, 保留 passes a null action and 拒否 runs
            // ExecuteReject.
            NoticeManager.Instance.CreateNoticeShort("フレンド承認待ち", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんから", "フレンド申請が来ています。", string.Empty, "承認しますか？"), "承認", ExecuteAdd, "保留", null, "拒否", ExecuteReject);
        }

        /// <summary>
        /// Like OnClickDelete, this is never assigned to _onClick, so it runs only when called from
        /// outside this class.
        /// </summary>
        public void OnClickFavorite()
        {
            // The dialog choice follows the DTO flag, which OnSuccessAddFavorite and
            // OnSuccesDeleteFavorite keep up to date.
            if (this._friendUserDto.IsFavorite)
            {
                NoticeManager.Instance.CreateNoticeShort("お気に入り解除", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんを", $"お気に入り解除します。"), "解除する", ExecuteDeleteFavorite, "キャンセル");
            }
            else
            {
                NoticeManager.Instance.CreateNoticeShort("お気に入り設定", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんを", $"お気に入りに設定します。"), "設定する", ExecuteAddFavorite, "キャンセル");
            }
        }

        /// <summary>
        /// Reached through _onClick while the status is 申請中; confirming runs ExecuteCancel.
        /// </summary>
        public void OnClickCancel()
        {
            NoticeManager.Instance.CreateNoticeShort("フレンド申請中です", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんに", $"フレンド申請をしています",string.Empty,$"取り下げますか？"), "取り下げる", ExecuteCancel, "取り下げない");
        }

        /// <summary>
        /// フレンド申請実行成功時
        /// </summary>
        private void OnSuccessApply()
        {
            // Setting the status re-runs GetFriendStatus, so this row switches to ActionColor and
            // taps now open the withdraw dialog.
            this.FriendStatus.Value = Burst.Shared.Common.AppCode.FriendStatus.申請中;

            // Each manager is used only when its instance exists, so this works with either, both
            // or neither present.
            if (SingletonMonoBehaviour<UIFriendManager>.Instance != null)
            {
                // The coroutine is started on this component, so Unity stops it if this GameObject
                // is disabled or destroyed.
                StartCoroutine(SingletonMonoBehaviour<UIFriendManager>.Instance.RefreshViewData(this._friendUserDto.Uid, this.gameObject, FriendActionType.フレンド申請));
            }

            if (SingletonMonoBehaviour<UIFriendSearchManager>.Instance != null)
            {
                // Inactive rows are searched too, and the first one with the same Uid is taken;
                // that may be this row, in which case the copy changes nothing.
                var friend = SingletonMonoBehaviour<UIFriendSearchManager>.Instance.GetComponentsInChildren<FriendButtonController>(true).FirstOrDefault(x => x.Uid == this.Uid);
                if (friend != null)
                {
                    friend.FriendStatus.Value = this.FriendStatus.Value;
                }
            }

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("フレンド申請完了", $"{this._friendUserDto.NickName}にフレンド申請しました。", "OK");
            }

            // The returned subscription from the voice playback is not stored.
            this.gameObject.PlayVoiceAsync(new Voice[] { Voice.フレンド申請を送りました, Voice.相手の方に承認されるとフレンドとなります }).Subscribe();
        }

        /// <summary>
        /// フレンド解除実行成功時
        /// </summary>
        private void OnSuccesDelete()
        {
            // Deleting returns the row to 申請可能, so the apply icon and the apply dialog come back.
            this.FriendStatus.Value = Burst.Shared.Common.AppCode.FriendStatus.申請可能;

            if (SingletonMonoBehaviour<UIFriendManager>.Instance != null)
            {
                StartCoroutine(SingletonMonoBehaviour<UIFriendManager>.Instance.RefreshViewData(this._friendUserDto.Uid, this.gameObject, FriendActionType.フレンド削除));
            }

            if (SingletonMonoBehaviour<UIFriendSearchManager>.Instance != null)
            {
                var friend = SingletonMonoBehaviour<UIFriendSearchManager>.Instance.GetComponentsInChildren<FriendButtonController>(true).FirstOrDefault(x => x.Uid == this.Uid);
                if (friend != null)
                {
                    friend.FriendStatus.Value = this.FriendStatus.Value;
                }
            }

            // The nearest UIFriendCountController above this row, if any, goes down by one; only
            // delete (-1) and approve (+1) change the count, while withdraw and reject leave it.
            var friendCount = this.gameObject.GetComponentInParent<UIFriendCountController>();
            if (friendCount != null)
            {
                friendCount.AddCount(-1);
            }

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("フレンド解除完了", $"<color=yellow>{this._friendUserDto.NickName}</color>さんを"+Environment.NewLine+ "フレンド解除しました。", "OK");
            }

            this.gameObject.PlayVoiceAsync(Voice.フレンドを解除しました).Subscribe();
        }

        /// <summary>
        /// フレンド取り下げ成功時
        /// </summary>
        private void OnSuccessCancel()
        {
            this.FriendStatus.Value = Burst.Shared.Common.AppCode.FriendStatus.申請可能;

            if (SingletonMonoBehaviour<UIFriendManager>.Instance != null)
            {
                StartCoroutine(SingletonMonoBehaviour<UIFriendManager>.Instance.RefreshViewData(this._friendUserDto.Uid, this.gameObject, FriendActionType.フレンド申請取り下げ));
            }

            if (SingletonMonoBehaviour<UIFriendSearchManager>.Instance != null)
            {
                var friend = SingletonMonoBehaviour<UIFriendSearchManager>.Instance.GetComponentsInChildren<FriendButtonController>(true).FirstOrDefault(x => x.Uid == this.Uid);
                if (friend != null)
                {
                    friend.FriendStatus.Value = this.FriendStatus.Value;
                }
            }

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("取り下げ完了", string.Join(Environment.NewLine,$"<color=yellow>{this._friendUserDto.NickName}</color>さんへの", "フレンド申請を<color=yellow>取り下げ</color>ました。"), "OK");
            }

            this.gameObject.PlayVoiceAsync(Voice.フレンド申請を取り下げました).Subscribe();
        }

        /// <summary>
        /// フレンド拒否実行成功時
        /// </summary>
        private void OnSuccessReject()
        {
            // Unlike the other friend-status successes, reject plays no voice line.
            this.FriendStatus.Value = Burst.Shared.Common.AppCode.FriendStatus.申請可能;

            if (SingletonMonoBehaviour<UIFriendManager>.Instance != null)
            {
                StartCoroutine(SingletonMonoBehaviour<UIFriendManager>.Instance.RefreshViewData(this._friendUserDto.Uid, this.gameObject, FriendActionType.フレンド承認拒否));
            }

            if (SingletonMonoBehaviour<UIFriendSearchManager>.Instance != null)
            {
                var friend = SingletonMonoBehaviour<UIFriendSearchManager>.Instance.GetComponentsInChildren<FriendButtonController>(true).FirstOrDefault(x => x.Uid == this.Uid);
                if (friend != null)
                {
                    friend.FriendStatus.Value = this.FriendStatus.Value;
                }
            }

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("拒否完了", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんからの", "フレンド申請を<color=yellow>拒否</color>しました。"), "OK");
            }
        }

        /// <summary>
        /// フレンド承認実行成功時
        /// </summary>
        private void OnSuccessAdd()
        {
            // Becoming a friend disables the Button in GetFriendStatus; on a friend list the icon
            // then follows the DTO's favourite flag.
            this.FriendStatus.Value = Burst.Shared.Common.AppCode.FriendStatus.フレンド;

            if (SingletonMonoBehaviour<UIFriendManager>.Instance != null)
            {
                StartCoroutine(SingletonMonoBehaviour<UIFriendManager>.Instance.RefreshViewData(this._friendUserDto.Uid, this.gameObject, FriendActionType.フレンド承認));
            }

            if (SingletonMonoBehaviour<UIFriendSearchManager>.Instance != null)
            {
                var friend = SingletonMonoBehaviour<UIFriendSearchManager>.Instance.GetComponentsInChildren<FriendButtonController>(true).FirstOrDefault(x => x.Uid == this.Uid);
                if (friend != null)
                {
                    friend.FriendStatus.Value = this.FriendStatus.Value;
                }
            }

            var friendCount = this.gameObject.GetComponentInParent<UIFriendCountController>();
            if (friendCount != null)
            {
                friendCount.AddCount(1);
            }

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("承認完了", string.Join(Environment.NewLine, $"<color=yellow>{this._friendUserDto.NickName}</color>さんからの", "フレンド申請を<color=yellow>承認</color>しました。"), "OK");
            }

            this.gameObject.PlayVoiceAsync(Voice.フレンド申請を承認しました).Subscribe();
        }

        /// <summary>
        /// お気に入り設定実行成功時
        /// </summary>
        private void OnSuccessAddFavorite()
        {
            // Both the reactive value and _friendUserDto.IsFavorite change here. The DTO field is
            // the one that OnClickDelete, OnClickFavorite and the friend-list icon read.
            this._friendUserDto.IsFavorite = true;
            this.IsFavorite.Value = true;

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("お気に入り設定完了", $"<color=yellow>{this._friendUserDto.NickName}</color>さんを"+Environment.NewLine+ "お気に入り設定しました。", "OK");
            }
        }

        /// <summary>
        /// お気に入り解除実行成功時
        /// </summary>
        private void OnSuccesDeleteFavorite()
        {
            // Cleared in the DTO as well, so a later OnClickDelete skips the extra favourite
            // confirmation.
            this._friendUserDto.IsFavorite = false;
            this.IsFavorite.Value = false;

            if (NoticeManager.Instance != null)
            {
                NoticeManager.Instance.CreateNoticeShort("お気に入り解除完了", $"<color=yellow>{this._friendUserDto.NickName}</color>さんを" + Environment.NewLine + "お気に入り解除しました。", "OK");
            }
        }

        /// <summary>
        /// フレンド表示状態を切り替え
        /// </summary>
        /// <param name="status"></param>
        public void GetFriendStatus(FriendStatus status)
        {
            // Enabled first because only the フレンド case turns it off; a status matching no case
            // leaves the icon, colour and _onClick as they were, with the button on.
            Button.enabled = true;

            switch (status)
            {
                case Burst.Shared.Common.AppCode.FriendStatus.申請可能:
                    ActionIcon.sprite = IconFriendApply;
                    ActionIcon.color = this.NormalColor;
                    this._onClick = this.OnClickApply;
                    break;
                case Burst.Shared.Common.AppCode.FriendStatus.フレンド:
                    // _onClick is not replaced in this case; the Button component is disabled
                    // instead.
                    Button.enabled = false;
                    ActionIcon.color = this.NormalColor;
                    if (IsFriendList)
                    {
                        // Example: a friend-list row with IsFavorite true shows IconFavorite,
                        // false shows IconFriendProfile; the flag is read only when the status
                        // changes, not when favourites change.
                        ActionIcon.sprite = _friendUserDto.IsFavorite ? IconFavorite : IconFriendProfile;
                    }
                    else
                    {
                        // Outside the friend list a friend shows the apply sprite in NormalColor,
                        // the same look as 申請可能 except that the button is off.
                        ActionIcon.sprite = IconFriendApply;
                    }
                    break;
                // The two pending states share sprite and ActionColor and differ only in the
                // handler: a sent request can be withdrawn, a received one approved or rejected.
                case Burst.Shared.Common.AppCode.FriendStatus.申請中:
                    ActionIcon.sprite = IconFriendApply;
                    ActionIcon.color = this.ActionColor;
                    this._onClick = this.OnClickCancel;
                    break;
                case Burst.Shared.Common.AppCode.FriendStatus.承認待ち:
                    ActionIcon.sprite = IconFriendApply;
                    ActionIcon.color = this.ActionColor;
                    this._onClick =this. OnClickAdd;
                    break;
            }
        }

        #region rx
        /// <summary>
        /// Every Execute method has this shape: post the target Uid, move to the main thread for UI
        /// work, and pass itself to ApiUtil.OnFail on error. AddTo(this.gameObject) disposes the
        /// subscription when the GameObject is destroyed, so no success handler runs after that.
        /// </summary>
        public void ExecuteApply()
        {
            // フレンド申請
            ObservableAPI.PostApiAsync("api/FriendApi/ApplyFriend", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid }).ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccessApply(), ex => ApiUtil.OnFail(ex, this.ExecuteApply, false, false, null, null)).AddTo(this.gameObject);
        }

        private void ExecuteDelete()
        {
            // フレンド削除
            ObservableAPI.PostApiAsync("api/FriendApi/DeleteFriend", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid }).ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccesDelete(), ex => ApiUtil.OnFail(ex, this.ExecuteDelete, false, false, null, null)).AddTo(this.gameObject);
        }

        /// <summary>
        /// Approval, like every action here, posts the target's Uid to its own FriendApi path.
        /// </summary>
        private void ExecuteAdd()
        {
            // フレンド承認
            ObservableAPI.PostApiAsync("api/FriendApi/ApproveFriend", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid }).ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccessAdd(), ex => ApiUtil.OnFail(ex, this.ExecuteAdd, false, false, null, null)).AddTo(this.gameObject); 
        }

        /// <summary>
        /// フレンド拒否
        /// </summary>
        private void ExecuteReject()
        {
            // フレンド拒否
            ObservableAPI.PostApiAsync("api/FriendApi/RejectFriend", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid })
                .ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccessReject(), ex => ApiUtil.OnFail(ex, this.ExecuteReject, false, false, null, null)).AddTo(this.gameObject);
        }

        /// <summary>
        /// フレンド申請取り下げ
        /// </summary>
        private void ExecuteCancel()
        {
            // フレンド取り下げ通信
            ObservableAPI.PostApiAsync("api/FriendApi/CancelFriend", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid })
                .ObserveOnMainThread()
                .Subscribe(_ => OnSuccessCancel(), ex => ApiUtil.OnFail(ex, this.ExecuteCancel, false, false, null, null))
                .AddTo(gameObject);
        }

        /// <summary>
        /// Favourites take the target's Uid as the friend actions do.
        /// </summary>
        private void ExecuteAddFavorite()
        {
            // お気に入り設定通信
            ObservableAPI.PostApiAsync("api/FriendApi/AddFavorite", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid }).ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccessAddFavorite(), ex => ApiUtil.OnFail(ex, this.ExecuteAddFavorite, false, false, null, null)).AddTo(this.gameObject);
        }

        /// <summary>
        /// Its success handler clears the favourite flag in both places and leaves the friend
        /// status as it is.
        /// </summary>
        private void ExecuteDeleteFavorite()
        {
            // お気に入り解除通信
            ObservableAPI.PostApiAsync("api/FriendApi/DeleteFavorite", new FriendStatusChangeParameter { TargetUid = this._friendUserDto.Uid }).ObserveOnMainThread()
                .Subscribe(_ => this.OnSuccesDeleteFavorite(), ex => ApiUtil.OnFail(ex, this.ExecuteDeleteFavorite, false, false, null, null)).AddTo(this.gameObject);
        }
        #endregion
    }
}
