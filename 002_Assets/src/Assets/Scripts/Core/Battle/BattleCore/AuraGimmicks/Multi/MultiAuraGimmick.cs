/*
 * Keeps the aura gimmick turn step in step across a multiplayer room. At each player turn change,
 * the host may draw good and bad gimmicks and sends them. Each client stores what it receives and
 * sends READY. When the room's player list is all READY, the host sends COMPLETE, and every peer
 * then sets IsReady. The coroutine polls IsReady before it shows anything. A non-host then builds
 * its own instances from the stored masters and deck positions. All of these dictionaries and
 * flags are cleared at the end of each turn change for the next round.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks.Multi
{
  /// <summary>
  /// オーラギミッククラス
  /// </summary>
  public class MultiAuraGimmick : AuraGimmick
  {
    /// <summary>
    /// READY marks per user id, filled only on the host.
    /// </summary>
    private readonly Dictionary<int, bool> _readyDictionary = new Dictionary<int, bool>();
    /// <summary>
    /// Received masters, with true for the good gimmick and false for the bad one.
    /// </summary>
    private readonly Dictionary<bool, AuraGimmickMasterDto> _auraMasters = new Dictionary<bool, AuraGimmickMasterDto>();
    /// <summary>
    /// Target deck positions for each gimmick, keyed the same way as the masters.
    /// </summary>
    private readonly Dictionary<bool, DeckPosition> _auraTargets = new Dictionary<bool, DeckPosition>();

    private bool IsReady { get; set; }

    /// <summary>
    /// Set while the host is gathering READY messages, and cleared once every player has answered.
    /// </summary>
    public override bool IsPreparingReady { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="currentCastTurn">詠唱残りターン数</param>
    /// <param name="effectCounts">オーラギミック発生回数辞書</param>
    public MultiAuraGimmick(int currentCastTurn, Dictionary<BattleConstBase.AuraGimmickCategory, int> effectCounts) : base(currentCastTurn, effectCounts) { }

    /// <summary>プレイヤーのターンチェンジ時に実行する処理</summary>
    public override IEnumerator ExecutePlayerTurnChangeRoutine()
    {
      // Both branches decrement the cast turn, but an active gimmick is first passed to
      // Initialize(3).
      if (IsActivating)
      {
        Initialize(3);

        DecrementCastTurn();
      }
      else
      {
        DecrementCastTurn();
      }

      // Only the host draws and sends, so every client uses the host's choice instead of drawing
      // its own.
      if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
      {
        // A draw is tried only if some attacking character does not have the 麻痺 state.
        var existNormalStateCharacter = BattleManager.GetAttackCharacterController(x => !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺)).Any();

        if (existNormalStateCharacter)
        {
          TryDrawAuraGimmick();
        }
        // The host sends even when nothing was drawn, so clients still answer READY and the
        // COMPLETE step can finish.
        SendExecuteAuraGimmick();
      }

      // READY情報の受信まで待機
      while (!IsReady)
      {
        // The check runs every 0.5 seconds and has no timeout, so it waits until COMPLETE sets
        // IsReady.
        yield return BattleYielders.WaitForSeconds(0.5f);
      }

      // A client builds instances only if both dictionaries were filled by a valid message.
      if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost && _auraMasters.Any() && _auraTargets.Any())
      {
        // Both targets are looked up among the enemies by deck position, and FirstOrDefault gives
        // null if none matches.
        var goodTarget = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == _auraTargets[true]);
        var badTarget = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == _auraTargets[false]);

        GoodAuraGimmick = CreateAuraGimmickInstance(_auraMasters[true], goodTarget);
        BadAuraGimmick = CreateAuraGimmickInstance(_auraMasters[false], badTarget);

        IsActivating = true;
      }

      // The host uses whatever activation state its draw left, and a client uses the one set just
      // above.
      if (IsActivating)
      {
        OnShow();

        yield return BattleYielders.WaitForSeconds(1f);
      }

      // The flag and dictionaries are reset here, so each turn change needs a new COMPLETE.
      IsReady = false;
      _auraMasters.Clear();
      _auraTargets.Clear();
    }

    /// <summary>オーラギミック実行情報を送信する</summary>
    public override void SendExecuteAuraGimmick()
    {
      if (IsActivating)
      {
        SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteAuraGimmick(GoodAuraGimmick.AuraGimmickMaster, GoodAuraGimmick.TargetCharacterController.Character.DeckPosition, BadAuraGimmick.AuraGimmickMaster, BadAuraGimmick.TargetCharacterController.Character.DeckPosition);
      }
      else
      {
        SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteAuraGimmick(null, null, null, null);
      }
    }

    /// <summary>オーラギミック実行情報を受信する</summary>
    public override void ReceiveExecuteAuraGimmick(AuraGimmickExecution auraGimmickExecution)
    {
      // The host never stores these values, because its own instances already exist from the draw.
      if (auraGimmickExecution != null && !SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
      {
        var good = BattleManager.QuestMaster.AuraGimmickMasters.FirstOrDefault(x => x.Category == auraGimmickExecution.GoodAuraGimmickCategory && x.Id == auraGimmickExecution.GoodAuraGimmickId);
        var bad = BattleManager.QuestMaster.AuraGimmickMasters.FirstOrDefault(x => x.Category == auraGimmickExecution.BadAuraGimmickCategory && x.Id == auraGimmickExecution.BadAuraGimmickId);
        // If either master is not found among the quest masters, nothing is stored but READY is
        // still sent, so the host is not left waiting.
        if (good == null || bad == null)
        {
          SendReadyAuraGimmick();
          return;
        }
        _auraMasters[true] = good;
        _auraMasters[false] = bad;
        _auraTargets[true] = auraGimmickExecution.GoodTargetDeckPosition;
        _auraTargets[false] = auraGimmickExecution.BadTargetDeckPosition;
      }

      // READY送信
      SendReadyAuraGimmick();
    }

    /// <summary>オーラギミック演出完了情報を送信する</summary>
    public override void SendReadyAuraGimmick()
    {
      SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyAuraGimmick();
    }

    /// <summary>オーラギミック演出完了情報を受信する</summary>
    /// <param name="readyUserId">READYを送ったユーザーのuid</param>
    public override void ReceiveReadyAuraGimmick(int readyUserId)
    {
      // Only the host counts READY messages, and a client ignores them.
      if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
      {
        return;
      }

      IsPreparingReady = true;

      // Each user counts once, however many READY messages that user sends.
      _readyDictionary[readyUserId] = true;

      // COMPLETE処理へ
      ReceiveReadyAuraGimmick();
    }

    /// <summary>オーラギミック演出完了情報を受信する</summary>
    public override void ReceiveReadyAuraGimmick()
    {
      var uidArray = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();

      // COMPLETE waits until every uid in the current room player list is marked, and marks for
      // users no longer in the room are ignored.
      if (!uidArray.All(uid => _readyDictionary.ContainsKey(uid)))
      {
        return;
      }

      IsPreparingReady = false;

      // The marks are cleared before COMPLETE is sent, so the next round starts empty.
      _readyDictionary.Clear();

      // COMPLETE送信
      SendCompleteAuraGimmick();
    }

    /// <summary>オーラギミック演出完了情報を送信する</summary>
    public override void SendCompleteAuraGimmick()
    {
      SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendCompleteAuraGimmick();
    }

    /// <summary>オーラギミック演出完了情報を受信する</summary>
    public override void ReceiveCompleteAuraGimmick()
    {
      // This releases the waiting loop in ExecutePlayerTurnChangeRoutine on this peer.
      IsReady = true;
    }
  }
}
