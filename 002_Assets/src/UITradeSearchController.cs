/*
 * Runs the trade search screen. Pressing the button asks the trade manager's Photon lobby for
 * rooms, keeps each room's host as a trade user, and refreshes the shown user slots. If there is
 * no lobby, it shows an error telling the player to restart from the trade top. The title back
 * button always reloads the trade scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;

public partial class UITradeSearchController : UITradeAbstractController
{
	private const int MaxShowCount = 3;

	public TradeUserPrefabController[] TradeUserPrefabControllers;
	public Button Button;

	private TradePhotonPlayerProperties[] _tradeUsers;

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
			return "トレード（検索）";
		}
	}

	public override UnityEngine.Events.UnityAction TitleBackButtonAction
	{
		get
		{
			// Unlike the recruit screen, going back here needs no room handling and simply reloads
			// the trade scene.
			return () => { SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TradeScene"); };
		}
	}

	void Start()
	{
		Button.OnClickResistOverlapAction(Search);
	}

    void Search()
	{
		// If there is no lobby, no search is attempted and nothing already shown is changed.
		if (SingletonMonoBehaviour<UITradeManager>.Instance.TradePhotonLobby == null)
		{
			NoticeManager.Instance.Error(string.Join(System.Environment.NewLine, new[]
			{
				"ロビーが見つかりませんでした。",
				"トレードTOPからやり直してください。",
			}));
			return;
		}
		var data = SingletonMonoBehaviour<UITradeManager>.Instance.TradePhotonLobby.SearchRooms();
		OnSuccessSearchUser(data);
	}

	void OnSuccessSearchUser(IEnumerable<TradePhotonRoomProperties> data)
	{
		// Only each room's host is kept. The array is rebuilt on every search, so earlier results
		// are replaced rather than merged.
		_tradeUsers = data.Select(x => x.Host).ToArray();
		SetTradeUserPrefab();
	}
}
