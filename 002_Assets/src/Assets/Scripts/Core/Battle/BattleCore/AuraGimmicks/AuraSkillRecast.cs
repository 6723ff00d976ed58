/*
 * An aura gimmick that changes skill cast turns, with the hook it uses set by its category. Green
 * and Purple act on each attack result: each takes one turn off the attacker's or the target's
 * skill cast. Blue and Red act on defeat and reset the cast turn of every living player or enemy
 * that has a skill. Each category plays the aura presentation once per instance through
 * IsInvokedEffect. The defeat path also uses EffectResultDictionary, keyed by deck position, so
 * each character is reset only once.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
  /// <summary>
  /// オーラギミック「スキル再詠唱」クラス
  /// </summary>
  class AuraSkillRecast : AbstractAuraGimmick
  {
    public AuraSkillRecast(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
      : base(auraGimmickMaster, targetCharacterController)
    {
    }
    /// <summary>与ダメージ修正型か</summary>
    public override bool IsAttackCalculateEffectType { get { return false; } }
    /// <summary>被ダメージ修正型か</summary>
    public override bool IsAttackResultEffectType { get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Green || AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Purple; } }
    /// <summary>倒されたらかどうか</summary>
    public override bool IsDefeatEffectType { get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Blue || AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Red; } }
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
      // Categories with no case here return the result unchanged and show nothing.
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Green:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character);
          }
          // Green shortens the attacker's skill, and when the attacker has no skill the turn
          // change and spawned effect are both skipped.
          if (attacker.Skill != null)
          {
            // The decrement is forced and takes off one turn on each attack result, so several
            // hits can take off several turns.
            attacker.Skill.DecrementCastTurn(isForced: true, decrementCount: 1);

            // The per-character effect is spawned only after a skill was actually changed.
            SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, attacker);
          }
          break;
        case BattleConstBase.AuraGimmickCategory.Purple:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
          }
          // Purple works on the target instead of the attacker, with the same null-skill guard.
          if (target.Skill != null)
          {
            target.Skill.DecrementCastTurn(isForced: true, decrementCount: 1);

            SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
          }
          break;
      }
      return result;
    }
    /// <summary>
    /// 倒されたときの効果を実行する
    /// </summary>
    /// <param name="attacker">攻撃者</param>
    /// <param name="target">対象キャラクター</param>
    public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
    {
      // Only Blue and Red have defeat behaviour here, matching IsDefeatEffectType.
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Blue:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character);
          }
          {
            // The filter keeps only living players with a skill, so the loop can call
            // ResetCastTurn without a null check.
            var characters = BattleManager.Instance.Players.Where(x => x.Character.IsAlive.Value && x.Skill != null).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              // Reaching an already-marked player ends the whole call, so players after it in the
              // array are not reset in this call.
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              // The player is marked before the reset, so a later defeat stops at this player.
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              characters[i].Skill.ResetCastTurn();

              SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, characters[i]);
            }
          }
          break;
        case BattleConstBase.AuraGimmickCategory.Red:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
          }
          {
            // Red applies the same once-per-character reset and spawned effect to living enemies
            // that have a skill.
            var characters = BattleManager.Instance.Enemies.Where(x => x.Character.IsAlive.Value && x.Skill != null).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              characters[i].Skill.ResetCastTurn();

              SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, characters[i]);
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
