/*
 * Runs the trade screen shown while hosting a recruitment. It shows the user who joined, or the
 * empty waiting state, in a single user slot. The button sends an eject event through the trade
 * manager. The title back button leaves the Photon room only when nobody else is in it and always
 * sends a cancel event.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Photon;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;

public class UITradeRecruitController : UITradeAbstractController
{
	public GameObject StatusText;
	public TradeUserPrefabController TradeUserPrefabController;
    public Button Button;


    public override UITradeAbstractController CurrentController
	{
		get
		{
			return this;
		}
	}

	public override UITradeAbstractController PreviousController
	{
		get
		{
			return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSelectTypeController;
		}
	}

	public override UITradeAbstractController NextController
	{
		get
		{
			return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSelectItemTypeController;
		}
	}

	public override string Title
	{
		get
		{
			return "トレード（募集）";
		}
	}

	public override UnityEngine.Events.UnityAction TitleBackButtonAction
	{
		get
		{
			return BackAction;
		}
	}

	void OnEnable()
	{
		Init();
	}

	void Start()
    {
        Button.OnClickResistOverlapAction(() =>
        {
            // The button clears the manager's cache using the EjectUser event.
            SingletonMonoBehaviour<UITradeManager>.Instance.ClearCache(TradePhotonEvents.EjectUser);
        });
    }

	/// <summary>
	/// 参加してきたユーザーを表示する（null で募集中の空き表示に戻す）
	/// </summary>
	public void SetTradeUserPrefab(TradePhotonPlayerProperties data)
	{
		StartCoroutine(TradeUserPrefabController.Set(data));
		// The status text is shown only while a user is set; passing null hides it again.
		StatusText.SetActive(data != null);
	}

    private static void BackAction()
	{
		// Only when this player is alone in the room does going back also leave the room and
		// reload the trade scene.
		if (PhotonNetwork.room.playerCount == 1)
		{
			PhotonNetwork.LeaveRoom();
			SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene");
		}
		// The cancel event is sent in both cases, whether or not the room was left.
		TradePhotonEvents.Cancel();
	}
}
