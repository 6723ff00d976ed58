/*
 * Fills one user row on the quest result screen from a FriendUserDto. The row shows a leader
 * character icon whose long tap runs the caller's action, the nickname, the rank, and a status
 * icon chosen by friend status. Only users who can still be applied to get an enabled button.
 * Pressing it posts ApplyFriend with a 10-second timeout behind the global loading overlay. On
 * success a notice appears and the row switches to the grey pending look. Existing friends show a
 * bonus bar in place of the rank when a multi-bonus result is passed.
 */
using Assets.Scripts;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Quest;
using Environment = System.Environment;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestResultFriendApplyPrefabController : MonoBehaviour {
	public Text UserName;
	public Text UserRank;
    public Image FriendStatusIcon;

    public Sprite IconFriendApply;
    public Sprite IconFriend;
    public Button SelfButton;
	public FriendMultiBonusBarController FriendMultiBonusBarController;

	public GameObject CharacterIconPrefab;
	public Transform ParenCharacterIcon;

    private FriendMultiBonusResultDto _multiBonusResult = null;

    public void SetData(FriendUserDto userDto, UnityAction longTapAction, FriendMultiBonusResultDto multiBonusResult = null)
    {
	    _multiBonusResult = multiBonusResult;

        var obj = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(ParenCharacterIcon, false);
		var characterIcon = obj.GetComponent<CharacterIconController>();
		// longTapAction is wrapped in a new lambda, so it is only invoked, and needs to be
		// non-null, when the long tap actually fires.
		characterIcon.SetData(userDto.LeaderCharacter.CharacterMasterDto.Id, userDto.LeaderCharacter.CharacterMasterDto.Element, true, () => longTapAction());

        UserName.text = userDto.NickName;
        // Uses a rich-text colour tag so that only the number is drawn in white.
        UserRank.text = $"Rank<color=White>{userDto.Rank}</color>";

        // A status not listed here leaves the icon and the button as the prefab set them.
        switch (userDto.FriendStatus)
        {
            case FriendStatus.申請可能:
                FriendStatusIcon.sprite = IconFriendApply;
                FriendStatusIcon.color = Color.white;

                SelfButton.enabled = true;

                SelfButton.OnClickResistOverlapAction(() =>
                {
                    ExecuteApply(userDto);
                });
                break;

            case FriendStatus.フレンド:

                // For a friend with a bonus result, the rank label and the status icon's container
                // are hidden, and the bar shows BeforeFriendMaxBonusCount.
                if (_multiBonusResult != null)
                {
	                UserRank.gameObject.SetActive(false);
	                FriendStatusIcon.transform.parent.gameObject.SetActive(false);
	                FriendMultiBonusBarController.transform.parent.gameObject.SetActive(true);
	                FriendMultiBonusBarController.Set(_multiBonusResult.BeforeFriendMaxBonusCount);
                }
                else
                {
	                FriendStatusIcon.sprite = IconFriend;
	                FriendStatusIcon.color = Color.gray;
                }
                            
                // Friends, and users with a pending request in either direction, get a disabled
                // button, so no second request can be sent.
                SelfButton.enabled = false;
                break;

            case FriendStatus.申請中:
            case FriendStatus.承認待ち:
                FriendStatusIcon.sprite = IconFriendApply;
                FriendStatusIcon.color = Color.gray;

                SelfButton.enabled = false;
                break;
        }
    }

    void ExecuteApply(FriendUserDto userDto)
    {
        var param = new FriendStatusChangeParameter { TargetUid = userDto.Uid };
        
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        // EndLoading runs from the completion callback, which follows a successful post. On error,
        // ApiUtil.OnFail is given a callback that repeats ExecuteApply, and that repeat starts the
        // loading overlay again.
        ObservableAPI.PostApiAsync("api/FriendApi/ApplyFriend", param)
                .Timeout(System.TimeSpan.FromSeconds(10))
                .Subscribe(_ => OnSuccessApply(userDto), ex => ApiUtil.OnFail(ex, () => { ExecuteApply(userDto); }), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading());
    }

    void OnSuccessApply(FriendUserDto userDto)
    {
        NoticeManager.Instance.CreateNotice("申請完了", $"<color=yellow>{userDto.NickName}</color>さんに{Environment.NewLine}フレンド申請を送りました。", "OK", null);
        // Switches the row to the same grey look used for pending requests and disables the
        // button.
        FriendStatusIcon.sprite = IconFriendApply;
        FriendStatusIcon.color = Color.gray;
        SelfButton.enabled = false;
    }
}
