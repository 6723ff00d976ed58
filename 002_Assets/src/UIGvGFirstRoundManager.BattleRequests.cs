/*
 * Sends the GvG first-round battle requests: creating or joining a battle, and returning to one
 * already in progress. Both start the loading indicator, then run the Photon lobby connection and
 * then the API call through StartCoroutineContinue. They pass the result, with values captured
 * beforehand, to OnSuccessCreate or OnSuccessRestart. On failure they end the loading indicator
 * and let ApiUtil.OnFail retry the whole method.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.GvG;
using UniRx;

public partial class UIGvGFirstRoundManager
{
	/// <summary>
	/// 予選バトルを作る（ホスト）か、CurrentBattleDto のバトルに乱入する。ロビーに入ってからAPIを呼ぶ
	/// </summary>
	private void LoadCreateBattle()
	{
		// A join sets CurrentBattleDto (and clears the selected master); a new battle has none.
		var isHost = CurrentBattleDto == null;
		// Deck and helper are read once here, so the success handler gets the same values the
		// request was built with even if the selection changes meanwhile.
		var deckId = SelectedDeckId;
		var helper = SelectedHelperDto;
		// As host the room id is 0, and the stage, area and host come from the selected master and
		// this user; a join copies them from CurrentBattleDto.
		var parameter = new CreateGvGFirstRoundBattleParameter
		{
			RoomId = isHost ? 0 : CurrentBattleDto.FirstBattleId,
			HostUserId = isHost ? SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid : CurrentBattleDto.HostUid,
			GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
			StageId = isHost ? SelectedMasterDto.StageId : CurrentBattleDto.StageId,
			AreaId = isHost ? SelectedMasterDto.AreaId : CurrentBattleDto.AreaId,
			DeckId = deckId,
			Helper = helper
		};

		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
		this.StartCoroutineContinue(
			ConnectPhotonLobby(),
			ObservableAPI.PostApiAsync<CreateGvGFirstRoundBattleParameter, BattleApiModel>("api/GvGFirstRoundBattleApi/Create", parameter)
				.StartAsCoroutine(
					response => OnSuccessCreate(response, isHost, deckId, helper),
					ex =>
					{
						SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
						ApiUtil.OnFail(ex, LoadCreateBattle);
					}));
	}

	/// <summary>
	/// CurrentBattleDto の戦闘中のバトルへ戻る。isContinued ならダイヤを使って回復してから戻る
	/// </summary>
	public void OnClickBattleRestart(bool isContinued)
	{
		// The battle is captured for the success handler; First below throws if this user is not
		// among its members.
		var battleDto = CurrentBattleDto;
		// The deck that joined this battle is the one the battle is loaded with.
		var deckId = battleDto.BattleMemberDtos.First(x => x.JoinUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid).DeckId;
		var parameter = new RestartGvGFirstRoundBattleParameter
		{
			GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
			FirstBattleId = battleDto.FirstBattleId,
			StageId = battleDto.StageId,
			AreaId = battleDto.AreaId,
			IsContinued = isContinued
		};

		SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
		this.StartCoroutineContinue(
			ConnectPhotonLobby(),
			ObservableAPI.PostApiAsync<RestartGvGFirstRoundBattleParameter, BattleApiModel>("api/GvGFirstRoundBattleApi/Restart", parameter)
				.StartAsCoroutine(
					response => OnSuccessRestart(response, battleDto, deckId),
					ex =>
					{
						SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
						ApiUtil.OnFail(ex, () => OnClickBattleRestart(isContinued));
					}));
	}
}
