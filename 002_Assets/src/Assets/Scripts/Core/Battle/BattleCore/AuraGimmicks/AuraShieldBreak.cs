/*
 * An aura gimmick that works only on defeat and forces a shield break through each living
 * character's motion. Here Blue acts on the Enemies list and Red acts on the Players list, which
 * is the reverse of the sides in the heal-shield-break gimmick. The first call plays the aura
 * effect and slice-in once, tracked by IsInvokedEffect. EffectResultDictionary, keyed by deck
 * position, marks every character already broken, so repeated defeats do not break the same shield
 * twice. The attack-calculation, attack-result and burst-point hooks are flagged off.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
  /// <summary>
  /// オーラギミック「シールドブレイク」クラス
  /// </summary>
  class AuraShieldBreak : AbstractAuraGimmick
  {
    /// <summary>コンストラクタ</summary>
    /// <param name="auraGimmickMaster">オーラギミックマスターDTO</param>
    /// <param name="targetCharacterController">効果対象キャラクター</param>
    public AuraShieldBreak(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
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
      // Categories other than Blue and Red fall through the switch without any effect or slice-in.
      switch (AuraGimmickMaster.Category)
      {
        case BattleConstBase.AuraGimmickCategory.Blue:
          // The presentation is guarded per instance, so it shows once, but the break loop still
          // runs on each defeat.
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character);
          }
          {
            // Blue takes a snapshot of the living enemies, so deaths caused by the breaks do not
            // shift the array being walked.
            var characters = BattleManager.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              // The whole method returns at the first living enemy already marked, so characters
              // after it in the array are not visited in this call.
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              // The break is requested with a null first argument and the その他 attack type, so no
              // attacking character is passed to ShieldBreak.
              characters[i].CharacterMotion.ShieldBreak(null, BattleConstBase.CharacterAttackType.その他);
            }
          }
          break;
        case BattleConstBase.AuraGimmickCategory.Red:
          if (!IsInvokedEffect)
          {
            IsInvokedEffect = true;
            ShowAuraEffect();
            // Red passes an extra false to CreateSliceIn; otherwise the presentation matches Blue.
            CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
          }
          {
            // Red runs the same marked-once loop over the living players instead of the enemies.
            var characters = BattleManager.Instance.Players.Where(x => x.Character.IsAlive.Value).ToArray();
            for (int i = 0; i < characters.Length; i++)
            {
              if (EffectResultDictionary[characters[i].Character.DeckPosition])
              {
                return;
              }
              // The mark is set before ShieldBreak runs, so this player is skipped on every later
              // defeat.
              EffectResultDictionary[characters[i].Character.DeckPosition] = true;
              characters[i].CharacterMotion.ShieldBreak(null, BattleConstBase.CharacterAttackType.その他);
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
