/*
 * Drives one battle character's on-screen behaviour. It moves the parent transform for runs, chase
 * dashes, skills and shots. It applies damage results of several attack kinds and shows the guard,
 * shield-break, death, drop, damage-number and shake reactions that follow. It also spawns and
 * clears poison and paralysis effects. The constructor caches the controller, its Character, its
 * animation and its transform, and binds a GuardController found or created under ParentObject.
 * Run methods are frame-stepped: a caller, or the Skill coroutine, calls them once per frame. They
 * share _runStartPosition with CharacterAnimation.RunStartTime to ease from the point where the
 * run began. Each damage method applies AddHitPoint first, then updates gauges and the overkill
 * flag, and ends with the result's DamageAction callback.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// キャラクターのモーションを担当するクラス.
    /// </summary>
    public partial class CharacterMotion
    {
        protected const float RunForwardSpeed = 0.2f;

        /// <summary>
        /// Taken from the BattleManager singleton once, in the constructor, and reused for gauges,
        /// gimmicks, sorting layers and attacker lookups.
        /// </summary>
        protected readonly BattleManager BattleManager;
        protected readonly AbstractCharacterController CharacterController;
        protected readonly Character Character;
        protected readonly CharacterAnimation CharacterAnimation;

        /// <summary>
        /// Added to the parent position so the guard graphic appears 0.7 units above the
        /// character's anchor.
        /// </summary>
        private readonly Vector3 _guardOffset = new Vector3(0f, 0.7f);
        /// <summary>
        /// Added to BasePosition rather than to the current parent position, so the break text
        /// stays over the character's home slot.
        /// </summary>
        private readonly Vector3 _guardBreakTextOffset = new Vector3(0f, 1.2f);
        /// <summary>
        /// Chase hit particles appear 1.7 units right of and 0.5 units above the parent position.
        /// </summary>
        private readonly Vector3 _chaseParticleOffset = new Vector3(1.7f, 0.5f);

        /// <summary>
        /// The controller's own transform; every move in this class writes to its parent, not to
        /// this transform.
        /// </summary>
        private readonly Transform _transform;
        protected readonly GameObject CharacterObject;
        public readonly GuardController GuardController;
        private readonly GuardBreakTextController _shieldBreakTextController;
        private DamagePointTotalController _damagePointTotalController;
        /// <summary>
        /// Holds the single live poison effect instance; SpawnAbnormalEffect returns early while it
        /// is set, and DeleteAbnormalEffect destroys and clears it.
        /// </summary>
        private GameObject _poison;
        /// <summary>
        /// Same one-instance rule as _poison, for the paralysis effect.
        /// </summary>
        private GameObject _paralysis;

        /// <summary>
        /// Start point of the current run, captured only when CharacterAnimation.RunStartTime reads
        /// zero and reused as the easing origin on every later frame of that run.
        /// </summary>
        private Vector3 _runStartPosition;

        public CharacterMotion(AbstractCharacterController characterController, CharacterAnimation characterAnimation)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            this.CharacterController = characterController;
            Character = characterController.Character;
            CharacterAnimation = characterAnimation;
            _transform = characterController.transform;
            CharacterObject = characterController.gameObject;
            // Searches ParentObject's children, inactive ones included, and takes the first
            // GuardController; when none exists, a guard is instantiated below.
            GuardController = CharacterController.ParentObject.GetComponentsInChildren<GuardController>(true).FirstOrDefault();
            if (GuardController == null)
            {
                // The spawner's Guard prefab is created at the world origin and parented with its
                // world position kept, then deactivated until a guard is shown at a computed
                // position.
                GameObject guard = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GuardBreakSpawner>.Instance.Guard, Vector3.zero, Quaternion.identity);
                guard.transform.SetParent(CharacterController.ParentObject.transform);
                guard.SetActive(false);
                GuardController = guard.GetComponent<GuardController>();
            }
            // First() throws if ParentObject has no GuardBreakTextController anywhere below it, so
            // every character hierarchy must contain one.
            _shieldBreakTextController = CharacterController.ParentObject.GetComponentsInChildren<GuardBreakTextController>(true).First();
            // Both a found guard and a newly created one are bound to this controller and
            // initialized, so later ShowGuard calls know their character.
            GuardController.SetCharacterController(CharacterController);
            GuardController.Initialize();
        }

        /// <summary>
        /// HP0による死からの蘇生時に、スキル発動ターンを再セットするかどうか.
        /// 基本はfalse.ただし、プレイヤーキャラの場合はtrue.
        /// </summary>
        protected bool CanSkillRecastByRevive
        {
            // Read only by Revive, and only when isContinued is true: player characters get their
            // skill cast turn reset, enemies keep theirs.
            get { return Character.PlayerType == PlayerType.Player; }
        }

        /// <summary>
        /// HP0による死からの蘇生時に、バーストアタック発動ターンを再セットするかどうか.
        /// 基本はfalse.ただし、プレイヤーキャラの場合はtrue.
        /// </summary>
        protected bool CanBurstAttackRecastByRevive
        {
            // Same rule as the skill case; Revive resets the burst attack cast turn only for
            // players on a continue.
            get { return Character.PlayerType == PlayerType.Player; }
        }

        /// <summary>
        /// ブレイクテキスト表示中かどうか.
        /// </summary>
        public bool IsEnableShieldBreakText
        {
            get
            {
                // activeSelf reads the text object's own flag, so the text counts as shown even
                // while a parent is inactive, and the layer switching in
                // Visible/InvisibleShieldBreakText does not change this value.
                return _shieldBreakTextController.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// キャラがスキル位置にいるかどうか返す.
        /// </summary>
        protected virtual bool IsSkillPosition
        {
            // Unity's Vector3 equality uses a tiny tolerance, so this holds only once the parent
            // has essentially arrived; Skill keeps calling RunForward until it does.
            get { return CharacterController.transform.parent.position == CharacterController.SkillPosition; }
        }

        /// <summary>
        /// 合計ダメージポイントを出す位置を返す.
        /// プレイヤー、敵それぞれ逆の位置を表示する.
        /// </summary>
        protected virtual Vector3 DamagePointTotalPosition
        {
            get
            {
                // A fixed constant offset from the parent anchor, unlike DamagePointEachPosition,
                // which moves on every read.
                return CharacterController.transform.parent.position + BattleConst.DamagePointTotalAdjustedPosition;
            }
        }

        /// <summary>
        /// それぞれのダメージポイントを出す位置を返す.
        /// プレイヤー、敵それぞれ逆の位置を表示する.
        /// </summary>
        protected virtual Vector3 DamagePointEachPosition
        {
            get
            {
                // Each read draws a new random point, x within -0.6 to 0.6 and y within 0.3 to 0.8
                // of the anchor, so the numbers of successive hits land at different spots.
                float x = UnityEngine.Random.Range(-0.6f, 0.6f);
                float y = UnityEngine.Random.Range(0.3f, 0.8f);
                return CharacterController.transform.parent.position + new Vector3(x, y, 0f);
            }
        }

        protected virtual Vector3 ShieldPosition
        {
            get
            {
                return CharacterController.transform.parent.position + _guardOffset;
            }
        }

        protected virtual Vector3 ShiledBreakPosition
        {
            get
            {
                // The shield-break effect offset comes from the controller, so each controller
                // type can place it differently.
                return CharacterController.transform.parent.position + CharacterController.ShieldBreakOffset;
            }
        }

        protected virtual Vector3 GuardAttackPosition
        {
            get
            {
                // The guard-attack effect offset also comes from the controller, relative to the
                // current parent position.
                return CharacterController.transform.parent.position + CharacterController.GuardAttackOffset;
            }
        }

        protected virtual Vector3 GuardBreakTextPosition
        {
            get
            {
                // Anchored to BasePosition, so the text does not follow the character while it
                // runs to an attack or skill position.
                return CharacterController.BasePosition + _guardBreakTextOffset;
            }
        }

        protected virtual Vector3 ChaseParticlePosition
        {
            get
            {
                return CharacterController.transform.parent.position + _chaseParticleOffset;
            }
        }

        /// <summary>
        /// プレイヤーがアタックを仕掛けた時の座標を返す.
        /// </summary>
        public virtual Vector3 PlayerAttackPosition
        {
            get
            {
                // 遠距離攻撃の場合.
                if (CharacterController.Attack.Motion.IsRanged)
                {
                    // Only the first target decides the position; if TargetCharacters is empty,
                    // First() throws.
                    AbstractCharacterController target = CharacterController.Attack.Motion.TargetCharacters.First();
                    Vector3 playerOffset;

                    // ターゲットが中央と右列の位置の場合
                    if (target.Character.DeckPosition == DeckPosition.Position5 || target.Character.DeckPosition == DeckPosition.Position2)
                    {
                        playerOffset = new Vector3(-0.6f, -0.1f);
                    }
                    else
                    {
                        playerOffset = new Vector3(0.2f, -0.1f);
                    }

                    Vector3 playerRangedAttackPosition = BattleConst.PlayerSidePositions[DeckPosition.Position5];
                    // x comes from the player-side Position5 slot and y from the target's
                    // enemy-side slot. For a Position2 target this gives
                    // (PlayerSidePositions[Position5].x - 0.6, EnemySidePositions[Position2].y -
                    // 0.1).
                    return new Vector3(playerRangedAttackPosition.x, BattleConst.EnemySidePositions[CharacterController.Attack.Motion.TargetCharacters.First().Character.DeckPosition].y) + playerOffset;
                }

                // Melee: the target's enemy-side slot minus the attacker's own per-slot offset.
                // EnemyAttackPosition adds the same offset instead, mirroring the two sides.
                return BattleConst.EnemySidePositions[CharacterController.Attack.Motion.TargetCharacters.First().Character.DeckPosition] - BattleConst.MeleeAttackPositionOffset[Character.DeckPosition];
            }
        }

        /// <summary>
        /// 敵キャラがアタックを仕掛けた時の座標を返す.
        /// </summary>
        public virtual Vector3 EnemyAttackPosition
        {
            get
            {
                // 遠距離攻撃の場合.
                if (CharacterController.Attack.Motion.IsRanged)
                {
                    AbstractCharacterController target = CharacterController.Attack.Motion.TargetCharacters.First();
                    Vector3 enemyOffset;

                    // ターゲットが中央と右列の位置の場合
                    if (target.Character.DeckPosition == DeckPosition.Position5 || target.Character.DeckPosition == DeckPosition.Position2)
                    {
                        // Mirror of the player case: the x offsets are sign-flipped (0.6 and -0.2)
                        // because the enemy stands on the opposite side.
                        enemyOffset = new Vector3(0.6f, -0.1f);
                    }
                    else
                    {
                        enemyOffset = new Vector3(-0.2f, -0.1f);
                    }

                    Vector3 enemyRangedAttackPosition = BattleConst.EnemySidePositions[DeckPosition.Position5];
                    // x comes from the enemy-side Position5 slot and y from the target's
                    // player-side slot, plus the offset chosen above.
                    return new Vector3(enemyRangedAttackPosition.x, BattleConst.PlayerSidePositions[CharacterController.Attack.Motion.TargetCharacters.First().Character.DeckPosition].y) + enemyOffset;
                }

                // The target's player-side slot plus the attacker's per-slot melee offset, the
                // opposite sign of PlayerAttackPosition.
                return BattleConst.PlayerSidePositions[CharacterController.Attack.Motion.TargetCharacters.First().Character.DeckPosition] + BattleConst.MeleeAttackPositionOffset[Character.DeckPosition];
            }
        }

        /// <summary>
        /// 追撃アクションの移動する.
        /// 前進、後進は同じ動きなのでこの関数を使用する.
        /// </summary>
        public IEnumerator RunChaseActionForward(Vector3 targetPosition, AttackResultDto attackResult)
        {
            // The sound and the trail start at the beginning of the dash, before any frame moves
            // the character.
            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionRunSe();
            SingletonMonoBehaviour<ChaseActionSpawner>.Instance.SpawnTrail(CharacterController);

            var isPassedTarget = false;
            var startTime = Time.time;
            var currentTime = Time.time;

            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

            var startPosition = CharacterController.transform.parent.position;
            var direction = (targetPosition - CharacterController.transform.parent.position).normalized;
            // The end point lies 10 units past the target along the start-to-target direction, so
            // the dash overshoots. Start (0,0) and target (3,4) give direction (0.6,0.8) and end
            // (9,12).
            var endPosition = direction * 10f + targetPosition;

            // The dash lasts 0.6/4 = 0.15 s. Time advances by Time.deltaTime per frame rather than
            // being re-read, so percentage stays below 1 inside the loop.
            while (currentTime < startTime + 0.6f / 4)
            {
                var percentage = (currentTime - startTime) / (0.6f / 4);

                var positionX = easingFunction.Calculate(startPosition.x, endPosition.x, percentage);
                var positionY = easingFunction.Calculate(startPosition.y, endPosition.y, percentage);

                // The distance travelled from the start is measured each frame, so once it is at
                // least the distance from the start to the target, the character has crossed the
                // target point.
                var distance = Vector3.Distance(startPosition, targetPosition);
                // Read before this frame's move is written, so a crossing is detected on the frame
                // after the position passes the target.
                var currentDistance = Vector3.Distance(startPosition, CharacterController.transform.parent.position);
                if (!isPassedTarget && currentDistance >= distance)
                {
                    // isPassedTarget makes the result count exactly once, whether it is added here
                    // or after the loop.
                    BattleManager.ChaseAction.AddResult(attackResult);
                    isPassedTarget = true;
                }

                CharacterController.transform.parent.position = new Vector3(positionX, positionY);

                currentTime += Time.deltaTime;
                yield return null;
            }

            // Snap to the overshoot end point, because the loop exits on time and the last eased
            // frame can stop short of percentage 1; a dash whose few long frames never showed
            // the target crossed still adds its result here.
            CharacterController.transform.parent.position = new Vector3(endPosition.x, endPosition.y);
            if (!isPassedTarget)
            {
                BattleManager.ChaseAction.AddResult(attackResult);
            }
        }

        /// <summary>
        /// 追いかける.
        /// </summary>
        public IEnumerator RunChaseActionBasePosition()
        {
            var startTime = Time.time;
            var currentTime = Time.time;

            // EaseOutExpo on both axes makes the return fast at first, then it settles into place.
            var xFunction = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
            var yFunction = EasingFunctionFactory.Create(EaseType.EaseOutExpo);

            // Subtracting (-10,0) puts the start 10 units to the right of BasePosition; the
            // character then slides back to its home slot.
            var startPosition = CharacterController.BasePosition - new Vector3(-10f, 0f); ;
            var endPosition = CharacterController.BasePosition;

            // Same 0.15 s duration as the forward dash, stepped by deltaTime.
            while (currentTime < startTime + 0.6f / 4)
            {
                var percentage = (currentTime - startTime) / (0.6f / 4);

                var positionX = xFunction.Calculate(startPosition.x, endPosition.x, percentage);
                var positionY = yFunction.Calculate(startPosition.y, endPosition.y, percentage);

                CharacterController.transform.parent.position = new Vector3(positionX, positionY);

                currentTime += Time.deltaTime;
                yield return null;
            }

            // Snaps exactly onto BasePosition, because the last eased frame may stop short.
            CharacterController.transform.parent.position = new Vector3(endPosition.x, endPosition.y);
        }

        /// <summary>
        /// 前進する.
        /// </summary>
        public void RunForward(float x, float y)
        {
            // The target is rounded to two decimals, so 1.23456 becomes 1.23, and every frame
            // eases toward the same rounded point.
            var targetPosition = new Vector3((float)Math.Round(x, 2), (float)Math.Round(y, 2));

            if (Mathf.Approximately(CharacterAnimation.RunStartTime, 0f))
            {
                _runStartPosition = _transform.parent.position;
            }
            // RunStart is called on every frame of the run; the timing below measures from
            // RunStartTime, not from this call.
            CharacterAnimation.RunStart();

            var xFunction = EasingFunctionFactory.Create(EaseType.EaseInOutQuadBack);
            var yFunction = EasingFunctionFactory.Create(EaseType.Linear);

            // Measured from the captured start point, not from the current position, so the
            // duration stays fixed for the whole run.
            var distance = Vector3.Distance(targetPosition, _runStartPosition);

            // Zero distance snaps and returns before the sorting-layer flag is raised.
            if (Mathf.Approximately(distance, 0f))
            {
                _transform.parent.position = targetPosition;
                return;
            }

            // The duration is 0.06 s per unit, so a 5-unit run takes 0.3 s. Any non-positive value
            // is negated.
            var time = distance * 0.06f;
            time = time <= 0f ? time * -1f : time;

            // Progress is elapsed time since RunStartTime over the duration; at 1 or more the
            // character is placed exactly on the target.
            var percentage = (Time.time - CharacterAnimation.RunStartTime) / time;
            if (percentage >= 1f)
            {
                _transform.parent.position = targetPosition;
            }
            else
            {
                var positionX = xFunction.Calculate(_runStartPosition.x, targetPosition.x, percentage);
                // y uses only 90% of the progress, so at progress 0.5 the y easing receives 0.45;
                // the remaining gap closes with the snap when percentage reaches 1.
                var positionY = yFunction.Calculate(_runStartPosition.y, targetPosition.y, percentage * 90f / 100f);
                _transform.parent.position = new Vector3(positionX, positionY);
            }

            // Raised on every frame that moves. RunForward never calls RunEnd: Attack, SkillStart
            // and the end of RunBackward do.
            BattleManager.BattleSortingLayer.IsResetSortingLayer = true;
        }

        /// <summary>
        /// 後退する.
        /// </summary>
        public void RunBackward()
        {
            // The start point is captured the same way as in RunForward, so a backward run eases
            // from wherever the character was when its run began.
            if (Mathf.Approximately(CharacterAnimation.RunStartTime, 0f))
            {
                _runStartPosition = _transform.parent.position;
            }
            CharacterAnimation.RunStart();

            var xFunction = EasingFunctionFactory.Create(EaseType.EaseInOutSine);
            var yFunction = EasingFunctionFactory.Create(EaseType.EaseInOutSine);

            // The target is always BasePosition, the character's home slot.
            var distance = Vector3.Distance(CharacterController.BasePosition, _runStartPosition);

            if (Mathf.Approximately(distance, 0f))
            {
                _transform.parent.position = CharacterController.BasePosition;
                return;
            }

            // Slower than forward: 0.09 s per unit, so a 5-unit return takes 0.45 s.
            var time = distance * 0.09f;
            time = time <= 0f ? time * -1f : time;

            var percentage = (Time.time - CharacterAnimation.RunStartTime) / time;
            if (percentage >= 1f)
            {
                _transform.parent.position = CharacterController.BasePosition;
                // Unlike RunForward, finishing the return also ends the run animation.
                CharacterAnimation.RunEnd();
            }
            else
            {
                var positionX = xFunction.Calculate(_runStartPosition.x, CharacterController.BasePosition.x, percentage);
                // As in RunForward, y eases on 90% of the progress, while x and y both use
                // EaseInOutSine.
                var positionY = yFunction.Calculate(_runStartPosition.y, CharacterController.BasePosition.y, percentage * 90f / 100f);
                _transform.parent.position = new Vector3(positionX, positionY);
            }

            // A second stop check: once the controller reports being at base, the position is
            // snapped and the run ended, even before percentage reaches 1.
            if (CharacterController.IsBasePosition)
            {
                _transform.parent.position = CharacterController.BasePosition;
                CharacterAnimation.RunEnd();
            }

            BattleManager.BattleSortingLayer.IsResetSortingLayer = true;
        }

        public void Attack()
        {
            // Ends any run first, then starts an attack animation of AttackCount hits.
            CharacterAnimation.RunEnd();
            CharacterAnimation.AttackStart(CharacterController.Attack.Motion.AttackCount);

            // Controllers without a CommandController skip the gauge, and the gauge is reduced by
            // the same AttackCount the animation plays.
            if (CharacterController.CommandController != null)
            {
                CharacterController.CommandController.OnDecrementMotionGauge(CharacterController.Attack.Motion.AttackCount);
            }
        }

        public void BurstAttack()
        {
            // The burst attack's motion data is prepared before the animation starts.
            CharacterController.BurstAttack.PrepareMotion();

            CharacterAnimation.BurstAttackStart();
        }

        /// <summary>
        /// 遠距離の攻撃を行う.
        /// </summary>
        public IEnumerator Shot(AbstractCharacterController targetCharacterController, Transform shotTransform)
        {
            var basePosition = targetCharacterController.BasePosition;
            // x is the target's home slot plus its ShotOffsetX. y is the muzzle's current height,
            // so the shot flies horizontally at that height.
            var targetPosition = new Vector3(basePosition.x + targetCharacterController.ShotOffsetX, shotTransform.position.y);

            var shot = SingletonMonoBehaviour<ShotSpawner>.Instance.Spawn(CharacterController.Attack.Motion, shotTransform, CharacterController, targetCharacterController);
            // When the spawner returns null, the coroutine ends without moving or recycling
            // anything.
            if (shot == null)
            {
                yield break;
            }

            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

            // Read once up front and used as the pool key when the shot object is handed back
            // after impact.
            var shotEffectId = CharacterController.Attack.Motion.ShotEffectId;
            var shotSpeed = CharacterController.Attack.Motion.ShotSpeed;

            var startTime = Time.time;
            var currentTime = Time.time;
            var startPosition = shot.transform.position;

            // ShotSpeed is used as a duration in seconds: with 0.5 the flight takes 0.5 s whatever
            // the distance.
            while (currentTime < startTime + shotSpeed)
            {
                // キャラクターが表示範囲外であれば飛んでいるElementを見えないようにする
                if (CharacterController.IsVisible)
                {
                    var percentage = (currentTime - startTime) / shotSpeed;
                    var positionX = easingFunction.Calculate(startPosition.x, targetPosition.x, percentage);

                    // Only x is eased; the shot keeps its own z so its draw depth is not changed.
                    shot.transform.position = new Vector3(positionX, targetPosition.y, shot.transform.position.z);
                }

                currentTime += Time.deltaTime;
                yield return null;
            }

            // 着弾座標
            shot.transform.position = targetPosition;
            // The shot is placed at the impact point, then deactivated and returned to the
            // ShotSpawner pool under its effect id.
            shot.SetActive(false);

            SingletonMonoBehaviour<ShotSpawner>.Instance.AddUsedObject(shotEffectId, shot);

            yield return null;
        }

        public void SkillStart(AbstractSkillEffect[] skillEffects)
        {
            // Set before anything else, so Skill calls SkillStart only once while this flag stays
            // true.
            CharacterController.Skill.IsExecuteMotion = true;

            CharacterAnimation.RunEnd();
            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlaySkillTriggerSe();
            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerEffect(CharacterController, skillEffects);
        }

        public IEnumerator Skill(AbstractSkillEffect[] skillEffects)
        {
            // Loops as long as the skill reports executing. Away from the skill position each
            // iteration steps RunForward; at the position the skill start is triggered once.
            while (CharacterController.Skill.IsExecuting.Value)
            {
                if (IsSkillPosition)
                {
                    if (!CharacterController.Skill.IsExecuteMotion)
                    {
                        SkillStart(skillEffects);
                    }
                    // At the skill position an iteration yields twice, so it spans two frames.
                    yield return null;
                }
                else
                {
                    RunForward(CharacterController.SkillPosition.x, CharacterController.SkillPosition.y);
                }
                yield return null;
            }

            // Signals the return, waits 0.6 s, then steps RunBackward every frame until the
            // controller is at base, and finally clears the flag.
            CharacterController.Skill.IsGoBackBasePosition.Value = true;
            yield return BattleYielders.WaitForSeconds(0.6f);

            while (!CharacterController.IsBasePosition)
            {
                RunBackward();
                yield return null;
            }

            CharacterController.Skill.IsGoBackBasePosition.Value = false;
        }

        private void DropItem()
        {
            //魂・宝箱
            var charUserId = SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid;
            // Only the first matching branch runs, in this order: soul, rare soul, overkill
            // treasure or rare treasure, treasure, rare treasure.
            if (Character.IsDroppedCharacter)
            {
                // Items drop only while DeadCount is at most 1.
                if (Character.DeadCount <= 1)
                {
                    CharacterController.DropSoul(false);
                }
            }
            else if (Character.IsDroppedRareCharacter)
            {
                // A rare soul also requires the drop to be assigned to the local user.
                if (Character.DeadCount <= 1 && Character.DroppedRareCharacterUserId == charUserId)
                {
                    CharacterController.DropSoul(true);
                }
            }
            else if (Character.IsOverKilled)
            {
                if (Character.IsOverKillDroppedTreasure)
                {
                    if (Character.DeadCount <= 1)
                    {
                        CharacterController.DropTreasure(false);
                    }
                }
                else if (Character.IsOverKillDroppedRareTreasure &&
                         Character.DroppedOverKillRareTreasureUserId == charUserId)
                {
                    if (Character.DeadCount <= 1)
                    {
                        CharacterController.DropTreasure(true);
                    }

                    // The drop log is written whenever the overkill rare branch is taken, even
                    // when DeadCount blocks the treasure itself.
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogDrop(Character.CharacterName);
                }
            }
            else if (Character.IsDroppedTreasure)
            {
                if (Character.DeadCount <= 1)
                {
                    CharacterController.DropTreasure(false);
                }
            }
            else if (Character.IsDroppedRareTreasure)
            {
                if (Character.DeadCount <= 1 && Character.DroppedRareTreasureUserId == charUserId)
                {
                    CharacterController.DropTreasure(true);
                }

                // In this branch the log line is written whatever the user id or DeadCount.
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogDrop(Character.CharacterName);
            }

            //ゴールド
            var isDropGold = Character.DropGold > 0 && !(UnityEngine.Random.Range(0, 101) > Character.GoldDropRate);
            if (isDropGold)
            {
                CharacterController.DropGold(Character.DropGold);
            }
        }

        /// <summary>
        /// 倒れる：ドロップ、死亡エフェクトとログの後、死亡演出が終わると IsCompletedDead になる
        /// </summary>
        public virtual void Died(AbstractCharacterController attacker = null, CharacterAttackType attackType = CharacterAttackType.その他, bool isDropItem = false)
        {
            // Re-entry guard: a death already in progress or already animated is not processed
            // again.
            if (CharacterController.IsDeadAction || CharacterAnimation.IsDied)
            {
                return;
            }

            // Set first, so any nested Died call made from the steps below returns at the guard.
            CharacterController.IsDeadAction = true;
            HideShieldBreakText();
            // The stage gimmick hears of each fall (links, barriers, spheres and phase changes end or grow by it).
            BattleManager.Battle.StageGimmick.ExecuteDeadAction(attacker != null ? attacker.Character.CharacterId : (int?)null,
                attacker != null ? attacker.Character.DeckPosition : (DeckPosition?)null, Character.DeckPosition, Character.PlayerType, true);

            // An enemy defeated fills the burst gauge; a normal attack by an attacker whose passive
            // adds to the gauge fills it at that rate.
            if (Character.PlayerType == PlayerType.Enemy)
            {
                BattleManager.BurstAttackState.BurstGauge.IncrementKillBonus(
                    attacker != null &&
                    attackType == CharacterAttackType.通常攻撃 &&
                    attacker.Character.PassiveSkill != null &&
                    attacker.Character.PassiveSkill.ShouldAddOnBurstGauge
                        ? attacker.Character.PassiveSkill.GetBurstGaugeAddOnRate
                        : 0f);
            }

            // All the damage paths in this class pass true; the default leaves items undropped.
            if (isDropItem)
            {
                DropItem();
            }

            // Bosses get their own death sound.
            if (Character.IsBoss)
            {
                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayBossDeadSe();
            }
            else
            {
                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayDeadSe();
            }

            SpawnDeadParticle();
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogDead(Character.CharacterName, Character.PlayerType == PlayerType.Player);

            // DiedAsync runs as an observable, and OnDiedEnd runs when it emits a value or when it
            // fails, so IsDeadAction is cleared in both cases.
            Observable.FromCoroutine<Unit>((observer, cancel) => CharacterAnimation.DiedAsync(observer, cancel))
                .Subscribe(_ => OnDiedEnd(), ex => OnDiedEnd());
        }

        private void OnDiedEnd()
        {
            CharacterController.IsDeadAction = false;
            // A character revived during the death sequence (Immortal) is not counted as dead.
            CharacterController.IsCompletedDead = !Character.IsAlive.Value;
        }

        /// <summary>
        /// ターン開始時の状態異常の効果（毎ターン回復、毒、麻痺）を実行し、効果ターンを減らす
        /// </summary>
        public IEnumerator ExecuteAbnormalStateEffect(CharacterAbnormalState abnormalState, PlayerType turnSide)
        {
            // state is null when the character does not carry this abnormal state; the heal and
            // the poison steps are then skipped, but the turn decrement at the end still runs.
            var state = Character.GetAbnormalState(abnormalState);
            var isPlayer = Character.PlayerType == PlayerType.Player;
            var battleLog = SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog;
            switch (abnormalState)
            {
                case CharacterAbnormalState.毎ターン回復:
                    if (state != null)
                    {
                        bool isDied;
                        // EffectValue is a percent of max HP, e.g. 10 heals 100 of 1000.
                        var healPoint = Character.AddHitPoint(Character.MaxHitPoint.Get() * state.Value.EffectValue / 100, out isDied);
                        SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayHealSe();
                        // A synthetic result aimed at this character itself, so the heal appears
                        // through the same damage-number path.
                        ShowDamagePoint(new AttackResultDto(Character.DeckPosition, Character.PlayerType, 1, 1)
                        {
                            EffectPoint = healPoint,
                            EffectedStatus = StatusType.HitPoint
                        });
                    }
                    break;
                case CharacterAbnormalState.毒:
                    if (state != null)
                    {
                        // At least 1 damage: 5% of 10 max HP still takes 1.
                        var damage = Math.Max(1, Character.MaxHitPoint.Get() * state.Value.EffectValue / 100);
                        bool isDied;
                        // Damage is passed as a negative change; the log negates the returned
                        // value to show a positive amount.
                        var damagePoint = Character.AddHitPoint(-damage, out isDied);
                        battleLog.CreateLogPoisonDamege(Character.CharacterName, -damagePoint, isPlayer);
                        ShowDamagePoint(new AttackResultDto(Character.DeckPosition, Character.PlayerType, 1, 1)
                        {
                            EffectPoint = damagePoint,
                            EffectedStatus = StatusType.HitPoint
                        });
                        // A lethal tick marks the kill as abnormal-state and calls Died with no
                        // attacker and with drops. Otherwise the coroutine waits for the poison
                        // knock-back animation.
                        if (isDied)
                        {
                            Character.KilledType = CharacterAttackType.状態異常;
                            Died(null, CharacterAttackType.状態異常, true);
                        }
                        else
                        {
                            yield return CharacterController.StartCoroutine(CharacterAnimation.PoisonDamageBackward());
                        }
                    }
                    break;
                case CharacterAbnormalState.麻痺:
                    // Paralysis only writes its skip log here.
                    battleLog.CreateLogParalysisSkip(Character.CharacterName, isPlayer);
                    break;
            }

            // Runs for every state, after the effect and even after a death, counting the
            // remaining turns against the given turn side.
            Character.DecrementAbnormalStateEffect(abnormalState, turnSide);
            yield return null;
        }

        public virtual void SpawnDeadParticle()
        {
            SingletonMonoBehaviour<DamageEffectSpawner>.Instance.SpawnDeadParticle(CharacterController, SingletonMonoBehaviour<BattleResourceManager>.Instance.DeadParticle);
        }

        public void Revive(bool isContinued, UnityAction completeAction = null)
        {
            // Revive acts only while the character's parent object is inactive; an active parent
            // means there is nothing to revive.
            if (CharacterObject.transform.parent.gameObject.activeSelf)
            {
                return;
            }

            // Attack counters, results and queue are reset only before the turn's attack starts,
            // so a revive during an attack leaves the running attack data in place.
            if (!SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsAttackStart)
            {
                CharacterController.Attack.InitializeCount();
                CharacterController.Attack.Result.Clear();
                CharacterController.Attack.InitializeQueue();
            }

            Character.State.Value = CharacterState.通常;

            // A continue resets cast turns only when the controller has a skill and the side rule
            // allows it.
            if (isContinued && CharacterController.Skill != null && CanSkillRecastByRevive)
            {
                CharacterController.Skill.ResetCastTurn();
            }

            if (isContinued && CharacterController.BurstAttack != null && CanBurstAttackRecastByRevive)
            {
                CharacterController.BurstAttack.ResetCastTurn();
            }

            // Abnormal states, buffs and shield break are all cleared, the character is placed
            // back on its home slot, and RevivalCount is increased.
            Character.InitializeAbnormalState();
            Character.ResetBuff();
            CharacterController.OnHealShieldBreak();
            CharacterController.transform.parent.position = CharacterController.BasePosition;
            Character.RevivalCount += 1;

            // The coroutine is started on BattleManager because Unity cannot start a coroutine on
            // a MonoBehaviour whose GameObject is inactive, as the controller's still is here.
            BattleManager.StartCoroutine(CharacterAnimation.Revive(completeAction));
        }

        public virtual void Shield()
        {
            CharacterController.StartCoroutine(CharacterAnimation.Shield());
        }

        public void ShieldAttack(AttackResultDto attackResult, CharacterAttackType attackType)
        {
            if (attackResult.IsShieldBreak)
            {
                // The attacker controller is looked up by the result's deck position to decide the
                // burst gauge bonus.
                AbstractCharacterController attackCharacterController = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);
                ShieldBreak(attackCharacterController, attackType);
            }
            else
            {
                if (attackResult.IsGuardShield)
                {
                    // The guard graphic appears only when the result says it was guarded;
                    // OnShield, the sound and the guard-attack effect follow in either case.
                    GuardShield(attackResult.ShieldBreakRate);
                }

                CharacterController.OnShield(attackResult.DeckPosition, attackType);

                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayGuardAttackSe();
                SingletonMonoBehaviour<GuardBreakSpawner>.Instance.Spawn(CharacterController, GuardAttackPosition, GuardBreakSpawner.GuardBreakType.GuardAttack);
            }
        }

        public void GuardShield(int shieldBreakRate, bool isSmaller = false)
        {
            // With the default isSmaller false, ShowSmallerGuard receives the break rate; passing
            // true calls ShowGuard, which gets no rate.
            if (isSmaller)
            {
                GuardController.ShowGuard(ShieldPosition);
            }
            else
            {
                GuardController.ShowSmallerGuard(shieldBreakRate, ShieldPosition);
            }
        }

        public virtual void ShieldBreak(AbstractCharacterController attacker, CharacterAttackType attackType)
        {
            // Same rule as in Died: only a normal attack by an attacker whose passive adds to the
            // burst gauge gives a nonzero rate. The bonus is still applied with 0.
            float burstGaugeRate =
                attacker != null &&
                attackType == CharacterAttackType.通常攻撃 &&
                attacker.Character.PassiveSkill != null &&
                attacker.Character.PassiveSkill.ShouldAddOnBurstGauge
                    ? attacker.Character.PassiveSkill.GetBurstGaugeAddOnRate
                    : 0f;

            BattleManager.BurstAttackState.BurstGauge.IncrementShieldBreakBonus(burstGaugeRate);

            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayGuardBreakSe();

            SingletonMonoBehaviour<GuardBreakSpawner>.Instance.Spawn(CharacterController, ShiledBreakPosition, GuardBreakSpawner.GuardBreakType.GuardBreak);

            // Setting the flag makes Damage treat later guarded hits as plain damage instead of
            // shield attacks.
            CharacterController.Character.IsShieldBreak.Value = true;

            // Shake strength 3 is the strongest used here; overkill uses 2 and a critical hit uses
            // 1.
            CharacterController.OnVerticalHorizontalFixedShake(3);
        }

        public void Damage(AttackResultDto attackResult, CharacterAttackType attackType)
        {
            // The attacker is found by side and deck position; First() throws if no living list
            // entry matches.
            AbstractCharacterController attacker = attackResult.AttackerType == PlayerType.Player
                ? BattleManager.Players.First(x => x.Character.DeckPosition == attackResult.DeckPosition)
                : BattleManager.Enemies.First(x => x.Character.DeckPosition == attackResult.DeckPosition);

            // EffectPoint is negative for damage. damagePoint is negated wherever a positive
            // amount is needed, for the log, the limit gauge and the total damage.
            var damagePoint = CharacterController.Character.AddHitPoint(attackResult.EffectPoint, out var isDefeat);
            if (isDefeat)
            {
                CharacterController.Character.KilledType = attackType;
            }

            // ダメージを与えたという表示を出す
            if (attackType == CharacterAttackType.攻撃スキル)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAttack(
                    attacker.Character.CharacterName,
                    CharacterController.Character.CharacterName,
                    -damagePoint,
                    attacker.Character.PlayerType == PlayerType.Player
                );
            }

            BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(-damagePoint, this.Character.PlayerType, true);

            // 総与ダメ
            attacker.Character.IncrementTotalAddDamagePoint(-damagePoint);

            // Character.IsOverKilledは一回つけたら消さないようにしてる
            if (!CharacterController.Character.IsOverKilled)
            {
                CharacterController.Character.IsOverKilled = attackResult.IsOverKill;
            }

            // On a guarded hit, a shield that is already broken or a dead target only shows the
            // damage effect. Otherwise the shield reacts, and Died runs if the hit was lethal.
            // Outside this branch Damage never calls Died.
            if (attackResult.IsGuardShield)
            {
                if (CharacterController.Character.IsShieldBreak.Value || !Character.IsAlive.Value)
                {
                    SingletonMonoBehaviour<DamageEffectSpawner>.Instance.SpawnDamageEffect(attackResult, CharacterController);
                }
                else
                {
                    ShieldAttack(attackResult, attackType);

                    if (!Character.IsAlive.Value && !CharacterAnimation.IsDied &&
                        !CharacterController.IsDeadAction)
                    {
                        Died(attacker, attackType, true);
                    }
                }
            }

            ShowDamagePoint(attackResult);

            // Hearts drop for damage or zero effect, never for a positive heal.
            if (attackResult.EffectPoint <= 0)
            {
                CharacterController.DropHeart(attackResult.DropHeartCount);
            }

            // Defeat effects from the aura gimmick run before the caller's callback.
            if (isDefeat)
            {
                BattleManager.AuraGimmick.OnExeucteDefeatEffect(attacker, CharacterController);
            }

            // The result's callback runs last and receives whether this hit defeated the
            // character.
            if (attackResult.DamageAction != null)
            {
                attackResult.DamageAction(isDefeat);
            }
        }

        public void BurstDamage(AttackResultDto attackResult)
        {
            // The attacker comes from GetAttackCharacterController rather than from the Players
            // and Enemies lists used by Damage.
            AbstractCharacterController attacker = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);

            var damagePoint = CharacterController.Character.AddHitPoint(attackResult.EffectPoint, out var isDefeat);
            if (isDefeat)
            {
                CharacterController.Character.KilledType = CharacterAttackType.バーストアタック;
            }

            BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(-damagePoint, this.Character.PlayerType, true);

            // 総与ダメ
            attacker.Character.IncrementTotalAddDamagePoint(-damagePoint);

            // Character.IsOverKilledは一回つけたら消さないようにしてる
            if (!CharacterController.Character.IsOverKilled)
            {
                CharacterController.Character.IsOverKilled = attackResult.IsOverKill;
            }

            if (attackResult.IsGuardShield)
            {
                // Unlike Damage, a broken shield or a dead target shows no damage effect here.
                if (!CharacterController.Character.IsShieldBreak.Value && Character.IsAlive.Value)
                {
                    ShieldAttack(attackResult, CharacterAttackType.バーストアタック);

                    // Died also waits until ReserveTargetList is empty, so a target still reserved
                    // by other hits is not killed yet.
                    if (!Character.IsAlive.Value && !CharacterAnimation.IsDied &&
                        !CharacterController.ReserveTargetList.Any() &&
                        !CharacterController.IsDeadAction)
                    {
                        Died(attacker, CharacterAttackType.バーストアタック, true);
                    }
                }
            }

            ShowDamagePoint(attackResult);

            if (attackResult.EffectPoint <= 0)
            {
                CharacterController.DropHeart(attackResult.DropHeartCount);
            }

            if (isDefeat)
            {
                BattleManager.AuraGimmick.OnExeucteDefeatEffect(attacker, CharacterController);
            }

            if (attackResult.DamageAction != null)
            {
                attackResult.DamageAction(isDefeat);
            }
        }

        public void ChaseDamage(AttackResultDto attackResult)
        {
            // The chase path does not add to the attacker's total damage.
            var damagePoint = CharacterController.Character.AddHitPoint(attackResult.EffectPoint, out var isDefeat);
            if (isDefeat)
            {
                CharacterController.Character.KilledType = CharacterAttackType.チェイスアクション;
            }

            BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(-damagePoint, this.Character.PlayerType, true);

            if (!CharacterController.Character.IsOverKilled)
            {
                CharacterController.Character.IsOverKilled = attackResult.IsOverKill;
            }

            // 倒れたら死亡モーション、そうでなければダメージモーション
            if (!Character.IsAlive.Value && !CharacterAnimation.IsDied && !CharacterController.ReserveTargetList.Any())
            {
                if (!CharacterController.IsDeadAction)
                {
                    AbstractCharacterController attacker = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);
                    Died(attacker, CharacterAttackType.チェイスアクション, true);
                }
            }
            else
            {
                DamageBackward();
            }

            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionAttackSe();
            SingletonMonoBehaviour<ChaseActionSpawner>.Instance.SpawnParticle(CharacterController, ChaseParticlePosition);

            ShowDamagePoint(attackResult);
            if (attackResult.EffectPoint <= 0)
            {
                CharacterController.DropHeart(attackResult.DropHeartCount);
            }

            if (attackResult.DamageAction != null)
            {
                attackResult.DamageAction(isDefeat);
            }

            // ダメージを与えたという表示を出す
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogChaseAction(Character.CharacterName, -damagePoint);
        }

        public void BurstChainDamage(AttackResultDto attackResult)
        {
            // The lightest path: HP, killed type, limit gauge, overkill flag, numbers and callback
            // only. It has no shield reaction, death, hearts or log.
            var damagePoint = CharacterController.Character.AddHitPoint(attackResult.EffectPoint, out var isDefeat);
            if (isDefeat)
            {
                CharacterController.Character.KilledType = CharacterAttackType.バーストチェイン;
            }

            BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(-damagePoint, this.Character.PlayerType, true);

            if (!CharacterController.Character.IsOverKilled)
            {
                CharacterController.Character.IsOverKilled = attackResult.IsOverKill;
            }

            ShowDamagePoint(attackResult);
            if (attackResult.DamageAction != null)
            {
                attackResult.DamageAction(isDefeat);
            }
        }

        public void DamageBackward()
        {
            // An end time of zero means no knock-back is running, so a new one starts. Otherwise
            // the end time is pushed out: with an animation time of 0.3 and a hit at t=10.0 it
            // becomes 10.3, so repeated hits extend the knock-back instead of restarting it.
            if (Mathf.Approximately(CharacterAnimation.DamageBackwardEndTime, 0f))
                CharacterController.StartCoroutine(CharacterAnimation.DamageBackward());
            else
                CharacterAnimation.DamageBackwardEndTime = Time.time + CharacterAnimation.DamageBackwardAnimationTime;
        }

        public void DamageLongBackward()
        {
            // Same extend-or-start rule, for the long knock-back and its own timer.
            if (Mathf.Approximately(CharacterAnimation.DamageLongBackwardEndTime, 0f))
                CharacterController.StartCoroutine(CharacterAnimation.DamageLongBackward());
            else
                CharacterAnimation.DamageLongBackwardEndTime = Time.time + CharacterAnimation.DamageLongBackwardAnimationTime;
        }

        public void BurstChainDamageBackward()
        {
            // Same extend-or-start rule, for the burst chain knock-back.
            if (Mathf.Approximately(CharacterAnimation.BurstChainDamageBackwardEndTime, 0f))
                CharacterController.StartCoroutine(CharacterAnimation.BurstChainDamageBackward());
            else
                CharacterAnimation.BurstChainDamageBackwardEndTime = Time.time + CharacterAnimation.BurstChainDamageBackwardAnimationTime;
        }

        public void ShowDamagePoint(AttackResultDto attackResult)
        {
            // Misses are left out of the total, but still get an individual number below.
            if (!attackResult.IsMiss)
            {
                DamagePointTotalController.ShowDamagePoint(attackResult, DamagePointTotalPosition, CharacterController);
            }

            DamagePointEachController damagePointEachController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnPointEach(CharacterController, DamagePointEachPosition);
            damagePointEachController.DrawDamagePoint(attackResult.EffectPoint, attackResult.IsCritical, attackResult.IsMiss, attackResult.ElementAffinityType);

            // Overkill wins over critical when both are set, and the miss sound plays only when
            // neither is set.
            if (attackResult.IsOverKill)
            {
                CharacterController.OnVerticalHorizontalFixedShake(2);
            }
            else if (attackResult.IsCritical)
            {
                CharacterController.OnVerticalHorizontalFixedShake(1);
            }
            else if (attackResult.IsMiss)
            {
                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayAttackMissSe();
            }
        }

        public void SpawnAbnormalEffect(CharacterAbnormalState abnormalState)
        {
            int effectId;
            // Only poison and paralysis have effects. Any other state returns, and an existing
            // instance is never spawned twice.
            switch (abnormalState)
            {
                case CharacterAbnormalState.毒:
                    if (_poison != null) return;
                    effectId = BattleConst.PoisonCharacterEffectId;
                    break;
                case CharacterAbnormalState.麻痺:
                    if (_paralysis != null) return;
                    effectId = BattleConst.ParalysisCharacterEffectId;
                    break;
                default:
                    return;
            }

            GameObject effect;
            // If the asset is missing, nothing is spawned and the field stays null, so a later
            // call tries again.
            if (SingletonMonoBehaviour<BattleEffectLoader>.Instance.TryGetEffectAsset(effectId, out effect))
            {
                //状態異常エフェクトの表示
                var instance = UnityEngine.Object.Instantiate(effect, Vector3.zero, Quaternion.identity);
                // Parented without keeping world position, so the effect sits at the local origin
                // of the character's parent and follows it.
                instance.transform.SetParent(CharacterController.transform.parent, false);

                var renderers = instance.GetComponentsInChildren<Renderer>();

                // The sorting layer is copied once from the character's current value, only to
                // renderers the sorting helper allows.
                renderers.Where(x => BattleManager.BattleSortingLayer.CanResetSortingLayer(x))
                         .ForEach(x => BattleManager.BattleSortingLayer.SetSortingLayerName(x, CharacterController.SortingLayerName.Value));

                // Keeps the instance and all its children, inactive ones included, on the
                // character's layer until the instance is destroyed; errors are ignored.
                CharacterController.Layer
                         .TakeUntilDestroy(instance)
                         .Subscribe(layer =>
                         {
                             instance.gameObject.layer = layer;
                             foreach (GameObject G in instance.gameObject.GetChildren(true))
                             {
                                 G.layer = layer;
                             }
                         },
                         ex =>
                         {
                         });

                // When a burst attack starts executing, the effect is hidden; it is shown again
                // the next time IsExecuting becomes false.
                BattleManager.BurstAttackState.IsExecuting
                             .Where(x => x == true)
                             .TakeUntilDisable(instance)
                             .Subscribe(executing =>
                             {
                                 instance.gameObject.SetActive(false);
                                 BattleManager.BurstAttackState.IsExecuting
                                              .Where(x => x == false)
                                              .TakeUntilDestroy(instance)
                                              .FirstOrDefault()
                                              .Subscribe(x =>
                                              {
                                                  instance.gameObject.SetActive(true);
                                              },
                                              ex =>
                                              {
                                              });
                             },
                             ex =>
                             {
                             });

                //保持しておく.
                if (abnormalState == CharacterAbnormalState.毒)
                {
                    _poison = instance;
                }
                else
                {
                    _paralysis = instance;
                }
            }
        }

        public void DeleteAbnormalEffect(CharacterAbnormalState abnormalState)
        {
            switch (abnormalState)
            {
                case CharacterAbnormalState.毒:
                    if (_poison == null) return;
                    // The instance is destroyed and the field cleared, so the next
                    // SpawnAbnormalEffect creates a fresh one; other states are ignored.
                    UnityEngine.Object.Destroy(_poison);
                    _poison = null;
                    break;
                case CharacterAbnormalState.麻痺:
                    if (_paralysis == null) return;
                    UnityEngine.Object.Destroy(_paralysis);
                    _paralysis = null;
                    break;
            }
        }

        public void ShowShieldBreakText(bool isJustBreak = false)
        {
            // The text is shown only while the character is alive and during the opposing side's
            // turn.
            if (CharacterController.IsDied || BattleManager.Instance.Turn.TurnSide.Value == CharacterController.PlayerType)
            {
                return;
            }

            _shieldBreakTextController.OnShow(GuardBreakTextPosition, isJustBreak);
        }

        public void HideShieldBreakText()
        {
            _shieldBreakTextController.OnHide();
        }

        public void VisibleShieldBreakText()
        {
            // Moves the text and all its children onto the default layer instead of toggling
            // active state, so IsEnableShieldBreakText keeps its value.
            _shieldBreakTextController.gameObject.layer = ClientConst.DefaultLayer;
            foreach (var g in _shieldBreakTextController.gameObject.GetChildren(true))
            {
                g.layer = ClientConst.DefaultLayer;
            }
        }

        public void InvisibleShieldBreakText()
        {
            // Moving to the disable layer hides the text without deactivating it;
            // VisibleShieldBreakText restores it.
            _shieldBreakTextController.gameObject.layer = ClientConst.DisableLayer;
            foreach (var g in _shieldBreakTextController.gameObject.GetChildren(true))
            {
                g.layer = ClientConst.DisableLayer;
            }
        }

        public virtual void DropHeart(int heartCount)
        {
            // A heartCount of zero or less drops nothing. CanDrop is re-read before each heart, so
            // a run can stop partway, and every heart spawns at the home slot.
            for (var i = 0; i < heartCount; i++)
            {
                if (BattleManager.Instance.Heart.CanDrop)
                {
                    SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnHeart(CharacterController, CharacterController.BasePosition);
                }
            }
        }
    }
}
