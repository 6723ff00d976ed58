/*
 * An aura gimmick that works only when a character is defeated. It calls OnHealShieldBreak on the
 * living characters of one side: Blue targets the Players list and Red targets the Enemies list.
 * On its first run it shows the aura effect and the slice-in once, and IsInvokedEffect records
 * that this has happened. EffectResultDictionary is keyed by deck position and marks each
 * character it has affected, so a later defeat does not apply the effect to that character again.
 * Its flags leave the attack-calculation, attack-result and burst-point hooks switched off.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
  /// <summary>
  /// オーラギミック「回復破壊」クラス
  /// </summary>
  class AuraHealShieldBreak : AbstractAuraGimmick
  {
    /// <summary>コンストラクタ</summary>
    /// <param name="auraGimmickMaster">オーラギミックマスターDTO</param>
    /// <param name="targetCharacterController">効果対象キャラクター</param>
    public AuraHealShieldBreak(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
      : base(auraGimmickMaster, targetCharacterController)
    {
    }
    /// <summary>与ダメージ修正型か</summary>
    public override bool IsAttackCalculateEffectType { get { return false; } }
    /// <summary>被ダメージ修正型か</summary>
    public override bool IsAttackResultEffectType { get { return false; } }
    /// <summary>倒されたらかどうか</summary>
    public override bool IsDefeatEffectType { get { return true; } }
    /// <summary>バーストポイントを増減する効果か</summary>
    public override bool IsAddBurstPoint { get { return false; } }
    /// <summary>攻撃計算時の効果を実行する</summary>
    /// <param name="parameter">パラメータ</param>
    /// <returns>効果が反映されたパラメータ</returns>
    public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
    {
      throw new NotImplementedException();
    }
    /// <summary>攻撃結果に対する効果を実行する</summary>
    /// <param name="attacker">攻撃者</param>
    /// <param name="target">攻撃対象</param>
    /// <param name="result">攻撃結果</param>
    /// <param name="isLastHit">最終攻撃か</param>
    /// <returns>効果が反映された攻撃結果</returns>
    public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
    {
      throw new NotImplementedException();
    }
    /// <summary>
    /// 倒されたときの効果を実行する
    /// </summary>
    /// <param name="attacker">攻撃者</param>
    /// <param name="target">対象キャラクター</param>
    public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
    {
      // Only Blue and Red are handled, so for any other category a defeat does nothing here.
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Blue:
          // IsInvokedEffect belongs to this instance, so the effect and slice-in play only on the
          // first defeat, while the character loop below still runs on every call.
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character);
          }
          {
            // The living players are copied to an array before the loop, so a character who dies
            // during OnHealShieldBreak does not change which characters are visited.
            var characters = BattleManager.Instance.Players.Where(x => x.Character.IsAlive.Value).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              // The method returns at the first living character that is already marked. For
              // example, if the second of three is marked, the third is not visited in this call,
              // even if it is unmarked.
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              // The mark is set before the effect call, so any later defeat that reaches this
              // character stops at it instead of breaking its heal shield again.
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              characters[i].OnHealShieldBreak();
            }
          }
          break;
        case BattleConstBase.AuraGimmickCategory.Red:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            // The Red slice-in differs from the Blue one only by the trailing false argument.
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
          }
          {
            // Red follows the Blue steps but works on the living enemies instead of the players.
            var characters = BattleManager.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              characters[i].OnHealShieldBreak();
            }
          }
          break;
      }
    }
    /// <summary>
    /// バーストポイントを増減させる
    /// </summary>
    /// <param name="burstPoint">バーストポイント</param>
    /// <returns>効果適用後のバーストポイント</returns>
    public override float AddBurstPoint(float burstPoint)
    {
      throw new NotImplementedException();
    }
  }
}
