/*
 * Supplies the enemy side's positions, offsets, parents and facing to the shared character
 * controller. It tags its objects as enemies, runs the attacker logic each frame once the battle
 * is ready, and hands drops of souls, treasure and gold to ItemSpawnerController.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using UnityEngine;
using Assets.Scripts.Components.Common;

public class EnemyController : AbstractCharacterController {

    #region BaseProperty

	#region Public Member

    public override Vector3 ShieldBreakOffset
    {
        get { return new Vector3(0.2f, 1); }
    }

    public override Vector3 GuardAttackOffset
    {
        get
        {
            return new Vector3(0, 0.7f);
        }
    }

    public override GameObject ParentObject
    {
        get
        {
            // DeckPosition counts from 1, so position 1 maps to EnemyParentObjects[0].
            return BattleManager.EnemyParentObjects[(int)Character.DeckPosition - 1];
        }
    }

    public override Transform DamagePointTotalParent
    {
        get { return BattleManager.DamagePointTotalEnemyParentObject.transform; }
    }

    public override Transform DamagePointEachParent
    {
        get { return BattleManager.DamagePointEachEnemyParentObject.transform; }
    }

    public override float ShotOffsetX
    {
        get
        {
            return 0.4f;
        }
    }

    public override float Direction
    {
        get
        {
            // Turns the character around; GuardBreakSpawner rotates guard attack effects by this
            // many degrees about y.
            return 180;
        }
    }

    public override Vector3 AttackPosition
    {
        get { return CharacterMotion.EnemyAttackPosition; }
    }

    public override Vector3 SkillPosition
    {
        get { return BasePosition + BattleConst.SkillPositionOffset; }
    }

	#endregion

    #endregion

    #region MonoBehaviour Method

    protected void Start () {

	    Init();
        
        // Tags every object GetChildren returns under the grandparent of this transform, so the
        // whole enemy hierarchy carries the tag.
        foreach (var o in base.transform.parent.parent.gameObject.GetChildren(true))
        {
            o.tag = "Enemy";
        }
	}
	
	protected void Update ()
	{
	    try
	    {
	        // 戦闘の準備が出来ていない間は動き始めない
	        if (!SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
	        {
	            return;
	        }

	        // Runs every frame after the ready check; any exception from it is swallowed below.
	        AttackerMain();
	    }
        // シーン切り替え時にTurnListの中がクリアされてから走ってエラーになることがあるのでここで回避
	    catch (Exception) { }
	}

    #endregion

    #region Implements

    public override void OnBurstChainStart(BurstChainState burstChainState)
    {
        // An enemy in a burst chain plays its damage animation when the chain starts and calls
        // OnBurstChainDamage when it ends.
        CharacterAnimation.DamageStart();
    }

    public override void OnBurstChainEnd(BurstChainState burstChainState)
    {
        OnBurstChainDamage();
    }

    public override void DropSoul(bool isRare)
    {
        SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnSoul(this, isRare);
    }

    public override void DropTreasure(bool isRare)
    {
        SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnTreasure(this, isRare);
    }

    public override void DropGold(int coin)
    {
        SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnGold(this, coin);
    }

    public override void DropHeart(int heartCount)
    {
        // Zero or negative counts drop nothing.
        if (heartCount <= 0)
        {
            return;
        }
        CharacterMotion.DropHeart(heartCount);
    }

    #endregion
}
