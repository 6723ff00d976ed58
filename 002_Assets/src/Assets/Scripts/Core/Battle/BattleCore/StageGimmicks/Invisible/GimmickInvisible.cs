/*
 * Runs a stage gimmick for the enemy side that is tied to the enemy deck positions marked as
 * stakeholders in the gimmick master. On each player turn, OnChangePalyerTurn records which
 * enemies are already dead. It then spawns a magic circle and, for the ダメージ無し effect type, an aura
 * on a stakeholder enemy. On the enemy turn, OnChangeEnemyTurn revives fallen enemies. Under
 * ダメージ無し, hits on a stakeholder are voided until some enemy dies after that turn's snapshot, and
 * such a death tears the aura and circle down. Under 復活, the gimmick goes extinct once every
 * stakeholder has died.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Invisible
{
    using Assets.Scripts.Components.Common;
    using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
    using Assets.Scripts.Core.Battle.BattleCore.Yielder;
    using Assets.Scripts.Core.EasingFunctions;
    using Assets.Scripts.Extensions;
    using static Burst.Shared.Common.AppCode;
    using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
    using Burst.Shared.Dto.Battle.Core;
    using System;
    using System.Collections;
    using System.Linq;
    using UniRx;
    using UnityEngine;

    public class GimmickInvisible : AbstractStageGimmick
    {
        /// <summary>
        /// True only when the master's category is インビジブル; IsActivating and CanExecute both require
        /// it.
        /// </summary>
        private readonly bool _isTargetStageGimmick;

        /// <summary>
        /// Deck positions whose member type is Stakeholder. Every "stakeholder" check in this class
        /// tests an enemy's deck position against this array.
        /// </summary>
        private readonly DeckPosition[] _stakeholders;

        /// <summary>
        /// The four effect ids below come from the effect masters with DetailId 1 to 4. Each stays
        /// 0 when no master carries that detail id.
        /// </summary>
        private readonly int _magicCircleEffectId;

        private readonly int _reviveEffectEffectId;

        private readonly int _invisibleEffectId;

        private readonly int _invisibleExitEffectId;

        /// <summary>
        /// The aura spawned on the stakeholder under ダメージ無し. Null means no aura is showing, and
        /// both Dead and OnChangePalyerTurn branch on that.
        /// </summary>
        private BattleParticleController _invisibleEffect;

        /// <summary>
        /// The spawned magic circle. OnHide sets it back to null, which lets a later player turn
        /// spawn a fresh one.
        /// </summary>
        private BattleParticleController _magicCircle;

        /// <summary>
        /// Deck positions of enemies that were dead when OnChangePalyerTurn last ran. Only its
        /// length is read, as the dead count that later deaths are compared against.
        /// </summary>
        private DeckPosition[] _diedDeckPositions;

        protected readonly BattleManager BattleManager;

        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// Reads all gimmick settings from the master once. For the ダメージ無し type it also installs
        /// the attack-result hook, which relies on _diedDeckPositions having been filled by
        /// OnChangePalyerTurn first.
        /// </summary>
        public GimmickInvisible(StageGimmickMasterDto stageGimmickMaster)
        {
            this.BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            this.StageGimmickMaster = stageGimmickMaster;

            this._isTargetStageGimmick = stageGimmickMaster.GimmickCategory == StageGimmickCategory.インビジブル;

            // Example: MemberTypes of {Position2: Stakeholder, Position3: other} yields a
            // one-element array holding Position2.
            this._stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();

            var magicCircleEffectMaster = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (magicCircleEffectMaster != null)
            {
                _magicCircleEffectId = magicCircleEffectMaster.EffectId;
            }

            var reviveEffectMasterDto = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (reviveEffectMasterDto != null)
            {
                _reviveEffectEffectId = reviveEffectMasterDto.EffectId;
            }

            var invisibleEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
            if (invisibleEffect != null)
            {
                _invisibleEffectId = invisibleEffect.EffectId;
            }

            var invisibleExitEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 4);
            if (invisibleExitEffect != null)
            {
                _invisibleExitEffectId = invisibleExitEffect.EffectId;
            }

            // Only ダメージ無し installs an AttackResultAction. For every other effect type that
            // property keeps its default value.
            switch (this.StageGimmickMaster.GimmickEffectType)
            {
                case StageGimmickEffectType.ダメージ無し:
                    this.AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
                    {
                        // Hits are only voided during the player's turn, so the result is left
                        // untouched on any other turn.
                        if (!this.BattleManager.Turn.IsPlayer.Value)
                        {
                            return;
                        }

                        if (this._stakeholders.Contains(attackResult.TargetDeckPosition))
                        {
                            // The hit is voided while no enemy has died since the turn snapshot.
                            // Example: two enemies dead at turn start and still two dead now gives
                            // 2 <= 2, so the hit is voided. Once a third dies, 3 > 2 and hits land
                            // normally.
                            if (SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Count(x => !x.Character.IsAlive.Value) <= this._diedDeckPositions.Length)
                            {
                                // Zeroes damage and heart drops and marks the attack as a miss
                                // without a shield break, crit or overkill.
                                attackResult.EffectPoint = 0;
                                attackResult.DropHeartCount = 0;
                                attackResult.ShieldBreakRate = 100;
                                attackResult.IsShieldBreak = false;
                                attackResult.IsOverKill = false;
                                attackResult.IsCritical = false;
                                attackResult.IsMiss = true;
                                attackResult.IsGuardShield = false;
                                attackResult.IsGuardShield = false;
                            }
                        }
                    };
                    break;
            }
        }

        public sealed override System.Action AttackStartAction { get; protected set; }

        public sealed override System.Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        public sealed override System.Action<AttackResultDto, bool, bool, CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

        public sealed override System.Action<AttackResultDto, bool, bool, CharacterAttackType> AttackResultAction { get; protected set; }

        /// <summary>
        /// This gimmick does no work at turn change on this path; the routine ends at once.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<UniRx.Unit> observer, UniRx.CancellationToken cancel, PlayerType playerType)
        {
            yield break;
        }

        public override bool IsActivating
        {
            get
            {
                // Active while the category matches, the gimmick is not extinct, and at least one
                // stakeholder enemy is still alive.
                return this._isTargetStageGimmick && !IsExtinct && this.BattleManager.Enemies.Where(x => this._stakeholders.Contains(x.Character.DeckPosition)).Any(x => x.Character.IsAlive.Value);
            }
        }

        public override bool CanExecuteForSkillAttackCalculation
        {
            get
            {
                return false;
            }
        }

        public override bool CanExecuteForSkillAttackResult
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reacts to a character's death, with behaviour that depends on the effect type. Player
        /// deaths are ignored in both branches.
        /// </summary>
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine)
        {
            switch (this.StageGimmickMaster.GimmickEffectType)
            {
                case StageGimmickEffectType.復活:
                    // Under 復活, only the death of an enemy stakeholder matters, and only while the
                    // gimmick is still live.
                    if (targetType == PlayerType.Player ||
                    !this._stakeholders.Contains(targetDeckPosition) ||
                    this.IsExtinct)
                    {
                        return;
                    }

                    // Extinction waits until the last stakeholder falls. With two stakeholders,
                    // the first death returns here and the second passes through.
                    if (this.BattleManager.Enemies.Where(x => this._stakeholders.Contains(x.Character.DeckPosition)).Any(x => x.Character.IsAlive.Value))
                    {
                        return;
                    }

                    // Set before the coroutines start, so IsActivating and both turn routines
                    // treat the gimmick as gone from this point on.
                    this.IsExtinct = true;

                    // The array holds the circle hide first, then a wait for end of frame followed
                    // by the extinction slice-in.
                    this.BattleManager.StartCoroutineContinue(
                        new IEnumerator[]
                        {
                            this.OnHide(),
                            this.BattleManager.WaitCoroutine(BattleYielders.WaitForEndOfFrame(), () => this.OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine))
                        },
                        null);
                    break;

                case StageGimmickEffectType.ダメージ無し:
                    // Under ダメージ無し, the branch below runs when an enemy that is not a stakeholder
                    // dies. This is the same kind of death that makes the dead count exceed the
                    // snapshot and lifts the hit voiding.
                    if (targetType == PlayerType.Player)
                    {
                        return;
                    }

                    if (!this._stakeholders.Contains(targetDeckPosition))
                    {
                        // No aura means it was already torn down, so a second such death in the
                        // same turn does nothing more.
                        if (this._invisibleEffect == null)
                        {
                            return;
                        }

                        var target = this.BattleManager.Enemies.FirstOrDefault(x => this._stakeholders.Contains(x.Character.DeckPosition));
                        if (target == null)
                        {
                            return;
                        }

                        // Plays the exit effect on the first stakeholder enemy, parented like the
                        // aura was.
                        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(
                            this._invisibleExitEffectId,
                            target,
                            Vector3.zero,
                            target.transform.parent);
                        
                        // Completes the aura, then clears the field so that the next player turn
                        // spawns a new one. IsExtinct is not set here.
                        this._invisibleEffect.CompleteAction.Invoke();
                        this._invisibleEffect = null;

                        this.BattleManager.StartCoroutineContinue(
                            new IEnumerator[]
                            {
                                this.OnHide(),
                                this.BattleManager.WaitCoroutine(BattleYielders.WaitForEndOfFrame(), () => this.OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine))
                            },
                            null);
                    }
                    break;
            }
        }

        /// <summary>
        /// True only for a stakeholder position while the category matches and some stakeholder
        /// enemy is still alive.
        /// </summary>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            if (!this._isTargetStageGimmick)
            {
                return false;
            }

            return this._stakeholders.Contains(deckPosition) && this.BattleManager.Enemies.Where(x => this._stakeholders.Contains(x.Character.DeckPosition)).Any(x => x.Character.IsAlive.Value);
        }

        /// <summary>
        /// Returns true for every effect type except ダメージ無し.
        /// </summary>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            if (this.StageGimmickMaster.GimmickEffectType != StageGimmickEffectType.ダメージ無し)
            {
                return true;
            }

            // Under ダメージ無し, returns false for a stakeholder target while the dead count has not
            // grown past the snapshot, which is the same condition AttackResultAction uses. Unlike
            // that hook, this check does not look at whose turn it is.
            return !(this._stakeholders.Contains(targetDeckPosition) && !(SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Count(x => !x.Character.IsAlive.Value) > this._diedDeckPositions.Length));
        }

        public override bool CanExecuteSucceess
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Battle start runs the same setup as a player turn. This is what gives _diedDeckPositions
        /// its first value.
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            return this.OnChangePalyerTurn(true, null);
        }

        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            // Taken before the early exits so the snapshot is refreshed every player turn, even
            // after the gimmick is gone.
            this._diedDeckPositions = SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => !x.Character.IsAlive.Value).Select(x => x.Character.DeckPosition).ToArray();

            // If no enemy holds a stakeholder position, All returns true and the routine exits.
            // Past this point a stakeholder enemy is guaranteed to exist.
            if (IsExtinct || BattleManager.Enemies.Where(x => this._stakeholders.Contains(x.Character.DeckPosition)).All(x => !x.Character.IsAlive.Value))
            {
                yield break;
            }

            // The first enemy at a stakeholder position anchors both effects, whether or not that
            // enemy is alive.
            var enemy = this.BattleManager.Enemies.FirstOrDefault(x => this._stakeholders.Contains(x.Character.DeckPosition));
            if (enemy == null)
            {
                yield break;
            }

            // The circle is spawned only when none exists, so it stays across turns until OnHide
            // clears it.
            if (this._magicCircle == null)
            {
                this._magicCircle = SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(
                    this._magicCircleEffectId,
                    enemy,
                    Vector3.zero);

                // Placed at the enemy-side Position5 slot rather than at the anchor enemy.
                this._magicCircle.transform.position = BattleConst.EnemySidePositions[DeckPosition.Position5];

                // During a burst attack the circle and all its children move to the disable layer,
                // and they return to the default layer afterward. The subscription ends once the
                // circle is disabled. The check below skips the child loop when the layer is
                // already right.
                this.BattleManager.BurstAttackState.IsExecuting
                    .TakeUntilDisable(this._magicCircle)
                    .Subscribe(isExecuting =>
                    {
                        var layer = isExecuting ? ClientConst.DisableLayer : ClientConst.DefaultLayer;
                        if (this._magicCircle.gameObject.layer == layer)
                        {
                            return;
                        }

                        this._magicCircle.gameObject.layer = layer;
                        foreach (var item in this._magicCircle.gameObject.GetChildren(true))
                        {
                            item.layer = layer;
                        }
                    }, (ex) => { });

                // Runs the fade-in on the circle's own MonoBehaviour and waits for it, then pauses
                // 0.5 seconds.
                yield return this._magicCircle.StartCoroutine(this.OnShow());

                yield return BattleYielders.WaitForSeconds(0.5f);
            }

            switch (this.StageGimmickMaster.GimmickEffectType)
            {
                case StageGimmickEffectType.ダメージ無し:
                    if (this._invisibleEffect == null)
                    {
                        // The aura is parented to the enemy's parent transform, so it follows the
                        // enemy's placement rather than being a child of the enemy.
                        this._invisibleEffect = SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(
                        this._invisibleEffectId,
                        enemy,
                        Vector3.zero,
                        enemy.transform.parent);

                        // Keeps the aura and its children on whatever layer the enemy is on, until
                        // the aura is disabled.
                        enemy.Layer
                            .TakeUntilDisable(this._invisibleEffect)
                            .Subscribe(layer =>
                            {
                                this._invisibleEffect.gameObject.layer = layer;
                                foreach (var item in this._invisibleEffect.gameObject.GetChildren(true))
                                {
                                    item.layer = layer;
                                }
                            }, (ex) => { });

                        // Outside the player's turn, a burst attack hides the aura on the disable
                        // layer, and its end restores the enemy's current layer. On the player's
                        // turn this handler leaves the layer alone.
                        this.BattleManager.BurstAttackState.IsExecuting
                            .TakeUntilDisable(this._invisibleEffect)
                            .Subscribe(isExecuting =>
                            {
                                if (this.BattleManager.Turn.IsPlayer.Value)
                                {
                                    return;
                                }

                                if (isExecuting)
                                {
                                    this._invisibleEffect.gameObject.layer = ClientConst.DisableLayer;

                                    foreach (var item in this._invisibleEffect.gameObject.GetChildren(true))
                                    {
                                        item.layer = ClientConst.DisableLayer;
                                    }
                                }
                                else
                                {
                                    this._invisibleEffect.gameObject.layer = enemy.Layer.Value;

                                    foreach (var item in this._invisibleEffect.gameObject.GetChildren(true))
                                    {
                                        item.layer = enemy.Layer.Value;
                                    }
                                }
                            }, (ex) => { });
                        yield return BattleYielders.WaitForSeconds(0.5f);
                    }
                    break;
            }

            // Yields one more frame before the routine finishes.
            yield return null;
        }

        /// <summary>
        /// Runs on the enemy turn while the gimmick is live and at least one stakeholder enemy is
        /// alive.
        /// </summary>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            if (IsExtinct || (BattleManager.Enemies.Where(x => this._stakeholders.Contains(x.Character.DeckPosition)).All(x => !x.Character.IsAlive.Value)))
            {
                yield break;
            }

            switch (this.StageGimmickMaster.GimmickEffectType)
            {
                case StageGimmickEffectType.復活:
                    this.OnExecutionGimmickSliceIn(PlayerType.Enemy, this.StageGimmickMaster.SliceTitle);
                    // Under 復活, every dead enemy comes back with a full max-hit-point heal and
                    // fresh attack count and queue, then the routine waits 3 seconds.
                    SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => !x.Character.IsAlive.Value).ForEach(x =>
                    {
                        x.Character.AddHitPoint(x.Character.MaxHitPoint.Get(), out var healedHitPoints);

                        x.OnRevive();
                        x.Attack.InitializeCount();
                        x.Attack.InitializeQueue();

                        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(this._reviveEffectEffectId, x, Vector3.zero);
                    });
                    yield return BattleYielders.WaitForSeconds(3);
                    break;
                case StageGimmickEffectType.ダメージ無し:
                    // Under ダメージ無し, revival happens only when every enemy outside the stakeholder
                    // positions is dead. If there are no such enemies, All is also true.
                    if (SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => !this._stakeholders.Contains(x.Character.DeckPosition)).All(x => !x.Character.IsAlive.Value))
                    {
                        // First cannot fail here, because the early exit already guaranteed that
                        // an enemy at a stakeholder position exists.
                        var stakeHolderCharacter = BattleManager.Enemies.First(x => this._stakeholders.Contains(x.Character.DeckPosition));

                        this.OnExecutionGimmickSliceIn(PlayerType.Enemy, this.StageGimmickMaster.SliceTitle, stakeHolderCharacter.Character.CharacterId, stakeHolderCharacter.Character.DeckPosition);

                        SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => !this._stakeholders.Contains(x.Character.DeckPosition) && !x.Character.IsAlive.Value).ForEach(x =>
                        {
                            // Revives at half of max hit points using integer math, so 1000 gives
                            // 500 and 999 gives 49950 / 100 = 499.
                            x.Character.AddHitPoint(x.Character.MaxHitPoint.Get() * 50 / 100, out var healedHitPoints);

                            x.OnRevive();
                            x.Attack.InitializeCount();
                            x.Attack.InitializeQueue();

                            SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(this._reviveEffectEffectId, x, Vector3.zero);
                        });
                        yield return BattleYielders.WaitForSeconds(1.5f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fades the circle in over 0.35 seconds. Alpha rises from 0 to 1 with EaseInQuad while the
        /// x and y scale grow from 0 to the spawned scale with EaseInOutQuadBack.
        /// </summary>
        private IEnumerator OnShow()
        {
            var baseScale = this._magicCircle.transform.localScale;

            var startTime = Time.time;
            var currentTime = Time.time;

            var alphaFunction = EasingFunctionFactory.Create(EaseType.EaseInQuad);
            var scaleFunction = EasingFunctionFactory.Create(EaseType.EaseInOutQuadBack);
            var renderers = this._magicCircle.GetComponentsInChildren<SpriteRenderer>();

            var duration = 0.35f;
            var endTime = startTime + duration;
            // Time advances by deltaTime each frame rather than by re-reading Time.time. Example:
            // 0.175 seconds in gives percentage 0.5.
            while (currentTime < endTime)
            {
                var percentage = (currentTime - startTime) / duration;
                var alpha = alphaFunction.Calculate(0, 1, percentage);
                renderers.ForEach(x => x.color = new Color(x.color.r, x.color.g, x.color.b, alpha));

                var scaleX = scaleFunction.Calculate(0, baseScale.x, percentage);
                var scaleY = scaleFunction.Calculate(0, baseScale.y, percentage);
                this._magicCircle.transform.localScale = new Vector3(scaleX, scaleY, this._magicCircle.transform.localScale.z);

                currentTime += Time.deltaTime;

                yield return null;
            }
            // Snaps alpha and scale to their exact end values, since the last frame's percentage
            // is below 1.
            renderers.ForEach(x => x.color = new Color(x.color.r, x.color.g, x.color.b, 1.0f));
            this._magicCircle.transform.localScale = baseScale;
        }

        /// <summary>
        /// Fades the circle out over 0.35 seconds and then releases it. If there is no circle, the
        /// routine does nothing.
        /// </summary>
        private IEnumerator OnHide()
        {
            if (this._magicCircle == null)
            {
                yield break;
            }

            var baseScale = this._magicCircle.transform.localScale;

            var startTime = Time.time;
            var currentTime = Time.time;

            var alphaFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);
            var scaleFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);
            var renderers = this._magicCircle.GetComponentsInChildren<SpriteRenderer>();

            var duration = 0.35f;
            var endTime = startTime + duration;
            while (currentTime < endTime)
            {
                var percentage = (currentTime - startTime) / duration;
                var alpha = alphaFunction.Calculate(1, 0, percentage);
                renderers.ForEach(x => x.color = new Color(x.color.r, x.color.g, x.color.b, alpha));

                // Scale eases from 1 to 0 in absolute terms, not from the stored base scale.
                var scale = scaleFunction.Calculate(1, 0, percentage);
                this._magicCircle.transform.localScale = new Vector3(scale, scale, this._magicCircle.transform.localScale.z);

                currentTime += Time.deltaTime;

                yield return null;
            }
            renderers.ForEach(x => x.color = new Color(x.color.r, x.color.g, x.color.b, 0.0f));
            // The base scale is put back before release, even though alpha stays at 0.
            this._magicCircle.transform.localScale = baseScale;

            // Completes the circle and clears the field, so OnChangePalyerTurn will spawn a new
            // circle if the gimmick is still live.
            this._magicCircle.CompleteAction.Invoke();
            this._magicCircle = null;
        }

        /// <summary>
        /// Marks the gimmick extinct and plays the player-side extinction slice-in directly,
        /// without hiding the circle or the aura.
        /// </summary>
        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            this.IsExtinct = true;
            this.OnExtinctionGimmickSliceIn(PlayerType.Player, this.StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }
    }
}
