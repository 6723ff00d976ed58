/*
 * Changes burst-attack cast turns when the aura triggers, choosing the effect by the master data's
 * Category. Green and Purple act on each attack result: Green shortens the attacker's cast turn
 * and Purple resets the target's. Blue and Red act on defeats, resetting the cast turn of every
 * living player or every living enemy. Each path first plays the aura effect and a slice-in once
 * per aura instance through the shared IsInvokedEffect flag, then spawns the master's effect on
 * each character whose BurstAttack it changed. The defeat paths also use EffectResultDictionary so
 * that a deck position is reset only once.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
	/// <summary>
	/// バーストリキャストのオーラ
	/// </summary>
	class AuraBurstRecast : AbstractAuraGimmick
	{
	    public AuraBurstRecast(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            :base(auraGimmickMaster, targetCharacterController)
        {
        }

        #region IAuraGimmick

	    /// <summary>
	    /// Stays false because this aura has no attack-calculation step; its
	    /// ExeucteAttackCalculateEffect only throws.
	    /// </summary>
	    public override bool IsAttackCalculateEffectType
	    {
	        get { return false; }
	    }

	    /// <summary>
	    /// True for exactly the two categories that ExeucteAttackResultEffect handles;
	    /// IsDefeatEffectType below covers the other two, Blue and Red.
	    /// </summary>
	    public override bool IsAttackResultEffectType
	    {
	        get { return AuraGimmickMaster.Category == AuraGimmickCategory.Green || AuraGimmickMaster.Category == AuraGimmickCategory.Purple; }
	    }

	    public override bool IsDefeatEffectType
	    {
	        get { return AuraGimmickMaster.Category == AuraGimmickCategory.Blue || AuraGimmickMaster.Category == AuraGimmickCategory.Red; }
	    }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }

	    public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
	    {
	        throw new System.NotImplementedException();
	    }

	    /// <summary>
	    /// On every hit, Green takes one cast turn off the attacker's BurstAttack and Purple calls
	    /// ResetCastTurn on the target's. A character without a BurstAttack still triggers the
	    /// slice-in but gets no change and no spawned effect. The result is returned untouched.
	    /// </summary>
	    public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
	    {
	        switch (AuraGimmickMaster.Category)
	        {
                case AuraGimmickCategory.Green:

                    // IsInvokedEffect is base-class state, so the aura effect and slice-in play on
                    // the first trigger only, however many hits follow.
                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }
	                if (attacker.BurstAttack != null)
	                {
                        attacker.BurstAttack.DecrementCastTurn(true, 1);
	                    AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, attacker);
	                }
                    break;

                case AuraGimmickCategory.Purple:

                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }

	                if (target.BurstAttack != null)
	                {
	                    target.BurstAttack.ResetCastTurn();
	                    AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
	                }
                    break;
	        }
	        return result;
	    }

	    /// <summary>
	    /// Blue resets every living player and Red every living enemy. Each deck position is
	    /// handled at most once for the life of this aura, because EffectResultDictionary keeps its
	    /// marks across later defeats. For example, with three living players the first Blue defeat
	    /// resets all three, and later defeats reset no one.
	    /// </summary>
	    public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
	    {
	        switch (AuraGimmickMaster.Category)
	        {
	            case AuraGimmickCategory.Blue:

	                if (!IsInvokedEffect)
	                {
	                    IsInvokedEffect = true;
	                    ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
	                }

	                var players = BattleManager.Instance.Players.Where(x => x.Character.IsAlive.Value).ToArray();
	                for (var i = 0; i < players.Length; i++)
	                {
	                    // The dictionary indexer needs every deck position present as a key. A
	                    // position already marked is skipped, and the members after it are still
	                    // processed.
	                    if (EffectResultDictionary[players[i].Character.DeckPosition]) continue;
	                    // The mark is set before the null check, so a member with no BurstAttack
	                    // also counts as done and is not tried again on a later defeat.
	                    EffectResultDictionary[players[i].Character.DeckPosition] = true;
                        if (players[i].BurstAttack != null)
                        {
                            players[i].BurstAttack.ResetCastTurn();
                            AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, players[i]);
                        }
	                }
	                break;

                case AuraGimmickCategory.Red:

                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }

	                // Works like the Blue case but over BattleManager's enemies, using the same
	                // dictionary keyed only by deck position.
	                var enemies = BattleManager.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();
                    for (var i = 0; i < enemies.Length; i++)
	                {
                        if (EffectResultDictionary[enemies[i].Character.DeckPosition]) continue;
                        EffectResultDictionary[enemies[i].Character.DeckPosition] = true;
                        if (enemies[i].BurstAttack != null)
                        {
                            enemies[i].BurstAttack.ResetCastTurn();
                            AuraGimmickSpawner.Instance.SpawnEffect(AuraGimmickMaster.EffectId, enemies[i]);
                        }
	                }
	                break;
	        }
	    }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new System.NotImplementedException();
        }

        #endregion
	}
}
