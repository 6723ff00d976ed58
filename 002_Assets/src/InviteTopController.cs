/*
 * Drives the invite top panel, with Set starting GetInformation. OnSuccess stores the
 * InviteGetResult on UIInviteManager, wires the review, LINE and Twitter buttons with a share
 * message built from the player's uid, nickname and store URL, and shows the uid. The campaign
 * list button is dimmed and disabled when there are no campaigns. Outside the campaign period it
 * shows a notice and image 0; otherwise it enables code entry if no code was entered yet, makes
 * the highest-Id campaign current, shows its start date, cap and image, then reveals the scene.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Invite;
using Prime31;
using UnityEngine;
using UnityEngine.UI;

public partial class InviteTopController : MonoBehaviour
{
	/// <summary>
	/// The escaped share message is appended directly after these prefixes.
	/// </summary>
	private const string LineUrl = "http://line.me/R/msg/text/?";
	private const string TwitterUrl = "http://twitter.com/intent/tweet?text=";

	public Text StartDateText;
	public Text MaxInviteCountText;
	public Text UidText;
	public Image Image;
	public Button LineButton;
	public Button TwitterButton;
	public Button ReviewButton;
	public Button InvitedListButton;
	public Button InputCodeButton;
	public GameObject LoadingImageSetterParent;

	private AssetBundleStruct _assetBundleStruct;

	public void Set()
	{
        GetInformation();
	}

	private IEnumerator OnSuccess(InviteGetResult result)
	{
		// Stored first because the campaign list and invited list panels read their campaigns from
		// UIInviteManager.InviteGetResult.
		SingletonMonoBehaviour<UIInviteManager>.Instance.InviteGetResult = result;

	    ReviewButton.OnClickResistOverlapAction(() =>
	    {
	        EtceteraAndroid.openReviewPageInPlayStore(false);
	    });

        var message = string.Join(System.Environment.NewLine, new[]
		{
			"【ワールドギミック】で一緒に遊ぼう！",
			string.Empty,
			string.Format("私のIDは{0}です。", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid),
			"フレンド検索で検索してね★",
			string.Empty,
			string.Format("ニックネームは「{0}」でやってます。", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Nickname),
			string.Empty,
			"アプリは下記のURLからダウンロードできます。",
			"【公式サイト】" + SingletonMonoBehaviour<GlobalObject>.Instance.StoreUrl,
		});
		LineButton.OnClickResistOverlapAction(() =>
		{
			// EscapeURL percent-encodes the multi-line message so it fits into one query string.
			Application.OpenURL(LineUrl + WWW.EscapeURL(message));
		});
		TwitterButton.OnClickResistOverlapAction(() =>
		{
			Application.OpenURL(TwitterUrl + WWW.EscapeURL(message));
		});

		UidText.text = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid.ToString();

		// フレンドへの招待リストボタンアクションセット.
        if (result.Campaigns.Any())
        {
            InvitedListButton.OnClickResistOverlapAction(() =>
            {
                UIInviteManager.Instance.SwitchToCampaignList();
            });
        }
        else
        {
            // Both the dimming and the disabling need a CanvasGroup on the same object as the
            // button.
            var canvasGroup = InvitedListButton.GetComponent<CanvasGroup>();
            canvasGroup.alpha = ClientConst.DisabledAlpha;
            InvitedListButton.enabled = false;
        }
        
		// 開催中か
		if (!result.IsOpen)
		{
			// CurrentCampaign is left unset on this path, so UIInviteManager skips filling the
			// code entry panel.
			StartDateText.text = "キャンペーン期間外です。";
			MaxInviteCountText.text = string.Empty;
			DisplayCampaignImage(0);

			// ShowScene is awaited on both paths, so the scene appears only after the panel is
			// filled.
			yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
			yield break;
		}

		// お招きしてくれた人の情報入力してるか
		if (!result.AlreadyInputed)
		{
			// Only when no code has been entered yet is the button made opaque, enabled and given
			// its handler.
			var canvasGroup = InputCodeButton.GetComponent<CanvasGroup>();
			canvasGroup.alpha = ClientConst.EnabledAlpha;
			InputCodeButton.enabled = true;

			InputCodeButton.OnClickResistOverlapAction(() =>
			{
				// 入力画面へ.
				UIInviteManager.Instance.SwitchToInputCode();
			});
		}

		// 現在実施中のキャンペーンをセット.
		SingletonMonoBehaviour<UIInviteManager>.Instance.CurrentCampaign = result.Campaigns.OrderByDescending(x => x.Id).First();

		// CurrentCampaign, set just above as the campaign with the largest Id (for example, Ids 1,
		// 2 and 3 pick 3), supplies the start date, cap and image.
		StartDateText.text = SingletonMonoBehaviour<UIInviteManager>.Instance.CurrentCampaign.StartDate.ToString("キャンペーン期間：yyyy年MM月dd日～");
		MaxInviteCountText.text = string.Format("招待可能人数は1人{0}人までとなります。",
			SingletonMonoBehaviour<UIInviteManager>.Instance.CurrentCampaign.MaxInviteCount);
		DisplayCampaignImage(SingletonMonoBehaviour<UIInviteManager>.Instance.CurrentCampaign.Id);

		yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
	}
}
