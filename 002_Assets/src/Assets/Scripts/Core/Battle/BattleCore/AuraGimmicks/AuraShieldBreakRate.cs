/*
 * An aura gimmick that lowers the shield-break rate for Green and Purple categories while an
 * attack is being calculated. It also plays its presentation when an attack result comes in. The
 * calculation hook changes the passed parameter and returns that same object, and the result hook
 * hands the result back unchanged. Only the attack-calculation and attack-result flags are true,
 * so defeat and burst-point handling do not apply to it.
 */
using System;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
  /// <summary>
  /// オーラギミック「シールドブレイク確率」クラス
  /// </summary>
  class AuraShieldBreakRate : AbstractAuraGimmick
  {
    /// <summary>コンストラクタ</summary>
    /// <param name="auraGimmickMaster">オーラギミックマスターDTO</param>
    /// <param name="targetCharacterController">効果対象キャラクター</param>
    public AuraShieldBreakRate(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
      : base(auraGimmickMaster, targetCharacterController)
    {
    }
    /// <summary>与ダメージ修正型か</summary>
    public override bool IsAttackCalculateEffectType { get { return true; } }
    /// <summary>被ダメージ修正型か</summary>
    public override bool IsAttackResultEffectType { get { return true; } }
    /// <summary>倒されたらかどうか</summary>
    public override bool IsDefeatEffectType { get { return false; } }
    /// <summary>バーストポイントを増減する効果か</summary>
    public override bool IsAddBurstPoint { get { return false; } }
    /// <summary>攻撃計算時の効果を実行する</summary>
    /// <param name="parameter">パラメータ</param>
    /// <returns>効果が反映されたパラメータ</returns>
    public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
    {
      // Other categories return the parameter with its rate unchanged.
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Green:
          // The reduction is a percentage of the target's base rate, rounded up. For example, base
          // 30 and EffectValue 25 give 30*25/100 = 7.5, which rounds up to 8, so 8 is subtracted.
          // A negative EffectValue of -25 gives -7.5, which rounds up to -7, so the rate is raised
          // by 7. Nothing here stops the result from going below zero.
          parameter.ShieldBreakRate -= (int)Math.Ceiling((double)TargetCharacterController.Character.BaseShieldBreakRate * AuraGimmickMaster.EffectValue / 100d);
          break;
        case BattleConstBase.AuraGimmickCategory.Purple:
          // Purple subtracts exactly the same amount as Green; the two categories differ only in
          // the slice-in call in the result hook.
          parameter.ShieldBreakRate -= (int)Math.Ceiling((double)TargetCharacterController.Character.BaseShieldBreakRate * AuraGimmickMaster.EffectValue / 100d);
          break;
      }
      return parameter;
    }
    /// <summary>攻撃結果に対する効果を実行する</summary>
    /// <param name="attacker">攻撃者</param>
    /// <param name="target">攻撃対象</param>
    /// <param name="result">攻撃結果</param>
    /// <param name="isLastHit">最終攻撃か</param>
    /// <returns>効果が反映された攻撃結果</returns>
    public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
    {
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Green:
          // IsInvokedEffect makes the presentation play only on the first attack result this
          // instance sees.
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character);
          }
          break;
        case BattleConstBase.AuraGimmickCategory.Purple:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            // Purple adds the trailing false argument to CreateSliceIn.
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
          }
          break;
      }
      // The attack result is returned as received, because the rate change has already been
      // applied during calculation.
      return result;
    }
    /// <summary>
    /// 倒されたときの効果を実行する
    /// </summary>
    /// <param name="attacker">攻撃者</param>
    /// <param name="target">対象キャラクター</param>
    public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
    {
      throw new NotImplementedException();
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
