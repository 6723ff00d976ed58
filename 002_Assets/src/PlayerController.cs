/*
 * Player-side character: supplies the player's offsets, parent objects and positions to
 * AbstractCharacterController and tags its hierarchy as Player on start. Each frame it runs
 * AttackerMain once the battle is ready. During a burst chain it shuttles the character forward
 * and back until the chain stops rolling.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using UnityEngine;

public class PlayerController : AbstractCharacterController
{
    public override Vector3 ShieldBreakOffset
    {
        get
        {
            return new Vector3(-0.2f, 1.0f);
        }
    }

    // 暫定的に、Playerからオフセット位置を記載する
    public override Vector3 GuardAttackOffset
    {
        get
        {
            return new Vector3(0.0f, 0.7f);
        }
    }

    public override GameObject ParentObject
    {
        // DeckPosition counts from 1, so deck position 1 uses PlayerParentObjects[0].
        get { return BattleManager.PlayerParentObjects[(int)Character.DeckPosition - 1]; }
    }

    public override Transform DamagePointTotalParent
    {
        get
        {
            return BattleManager.DamagePointTotalPlayerParentObject.transform;
        }
    }

    public override Transform DamagePointEachParent
    {
        get
        {
            return BattleManager.DamagePointEachPlayerParentObject.transform;
        }
    }

    public override float ShotOffsetX
    {
        get
        {
            return -0.4f;
        }
    }

    public override float Direction
    {
        get { return 0; }
    }

    public override Vector3 AttackPosition
    {
        get { return CharacterMotion.PlayerAttackPosition; }
    }

    public override Vector3 SkillPosition
    {
        get { return BasePosition - BattleConst.SkillPositionOffset; }
    }

    void Start()
    {
        // 初期化
        Init();

        // playerにTagをつける
        foreach (var child in transform.parent.parent.gameObject.GetChildren(true))
        {
            // Tags every object GetChildren returns for this transform's grandparent, not only
            // this object's own children.
            child.tag = "Player";
        }
    }

    void Update()
    {
        // Any exception from the readiness check or AttackerMain is caught and discarded for that
        // frame.
        try
        {
            if (!BattleManager.Instance.IsReady)
            {
                return;
            }

            AttackerMain();
        }
        catch (System.Exception)
        {
        }
    }

    public override void OnBurstChainStart(BurstChainState burstChainState)
    {
        StartCoroutine(BurstChainRunForward(burstChainState));
    }

    public override void OnBurstChainEnd(BurstChainState burstChainState)
    {
        StartCoroutine(BurstChainRunBackward());
    }

    IEnumerator BurstChainRunForward(BurstChainState burstChainState)
    {
        // 少しの間、前進準備を待つ
        var rnd = UnityEngine.Random.Range(0.1f, 0.3f);
        // Waits a random 0.1 to 0.3 s before the run starts.
        yield return BattleYielders.WaitForSeconds(rnd);

        CharacterAnimation.RunStart();

        // Each pass either runs from the base position to x = -1 or returns from wherever the
        // character is to the base. It keeps shuttling until IsRolling turns false, and both inner
        // loops also stop as soon as it does.
        while (burstChainState.IsRolling.Value)
        {
            if (IsBasePosition)
            {
                var startTime = Time.time;
                var start = BasePosition;
                // The target keeps the base y and moves x to -1.
                var to = new Vector3(-1, BasePosition.y);

                // 開始
                while (burstChainState.IsRolling.Value && transform.parent.position != to)
                {
                    // Once the 0.2 s move time has passed, every frame the loop still runs plays
                    // the smoke sound and starts the chain's target-start coroutine.
                    if (Time.time - startTime > 0.2f)
                    {
                        BattleSoundEffectManager.Instance.PlaySmokeSe();
                        BattleManager.BurstChainCountDown.StartCoroutine(BattleManager.BurstChain.OnBurstChainTargetStartAnimationEvent());
                    }

                    // Moves the parent, not this transform, from the base with EaseInCubic over
                    // 0.2 s.
                    transform.parent.EaseInCublicMoveTowards(startTime, 0.2f, start, to);
                    yield return null;
                }
            }
            else
            {
                var startTime = Time.time;
                var start = transform.parent.position;
                var to = BasePosition;

                while (burstChainState.IsRolling.Value && transform.parent.position != to)
                {
                    // The return trip eases over 0.8 s from the position where this pass began.
                    transform.parent.EaseOutQuadMoveTowards(startTime, 0.8f, start, BasePosition);
                    yield return null;
                }
            }
        }
    }

    IEnumerator BurstChainRunBackward()
    {
        // Steps RunBackward each frame until the base position is reached, then switches to idle.
        while (!IsBasePosition)
        {
            CharacterMotion.RunBackward();
            yield return null;
        }
        CharacterAnimation.Idle();
    }
}
