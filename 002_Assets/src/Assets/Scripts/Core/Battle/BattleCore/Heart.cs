/*
 * Collects dropped heart controllers up to a per-cycle cap and later has them absorbed by living
 * players. AddHeart records each heart and counts it against the cap that CanDrop checks. The
 * OnAbsorbeHeart coroutine gives each heart a random living player as its target and runs all
 * absorb animations in parallel. It then adds up the heal per player, shows one heal popup each,
 * plays the heal sound and clears the hearts. Reset hides and drops any hearts left over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UniRx;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class Heart
    {
        /// <summary>
        /// Caps how many hearts can be counted before CanDrop turns false. The count is zeroed only
        /// by Reset or at the end of an absorption.
        /// </summary>
        private const int MaxDroppedCount = 50;

        protected readonly BattleManager BattleManager;
        /// <summary>
        /// Counts hearts added since the last clear and is zeroed together with Hearts; CanDrop
        /// compares it against MaxDroppedCount.
        /// </summary>
        protected int CurrentDroppedCount;
        public readonly List<HeartController> Hearts = new List<HeartController>();

        public Heart()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public virtual bool CanDrop
        {
            // Example: after 50 AddHeart calls the count is 50, so CanDrop stays false until the
            // count is zeroed.
            get { return CurrentDroppedCount < MaxDroppedCount; }
        }

        public void AddHeart(HeartController controller)
        {
            Hearts.Add(controller);
            CurrentDroppedCount++;
        }

        /// <summary>
        /// Picks one random living player per heart, with repeats allowed, and returns a list
        /// matched to Hearts by index; null means no player is alive.
        /// </summary>
        protected List<AbstractCharacterController> DrawHeartTarget()
        {
            var players = BattleManager.Players.Where(x => x.Character.IsAlive.Value).ToArray();
            if (!players.Any())
            {
                return null;
            }
            var targets = new List<AbstractCharacterController>();
            for (int i = 0; i < Hearts.Count; i++)
            {
                // Random.Range with int arguments excludes the upper bound, so with 3 living
                // players the index is 0, 1 or 2.
                var index = UnityEngine.Random.Range(0, players.Count());
                targets.Add(players[index]);
            }
            return targets;
        }

        public virtual IEnumerator OnAbsorbeHeart()
        {
            if (Hearts.Any())
            {
                var targets = DrawHeartTarget();
                // With no living player the hearts have no target, so Reset hides and drops them
                // and the coroutine ends without healing.
                if (targets == null)
                {
                    Reset();
                    yield break;
                }
                for (int i = 0; i < Hearts.Count; i++)
                {
                    Hearts[i].SetTarget(targets[i]);
                }
                // Starts every heart's absorb coroutine on BattleManager and waits until all of
                // them finish before any heal is summed.
                yield return Hearts.Select((t, i) => t.OnAbsorbed()).ToArray().StartCoroutineParallel(BattleManager);
                // Sums the heal per deck position so each player gets a single popup; for example,
                // two hearts healing 10 and 15 on one player show 25.
                var targetHealPoints = new Dictionary<DeckPosition, int>();
                for (int i = 0; i < Hearts.Count; i++)
                {
                    if (targetHealPoints.ContainsKey(Hearts[i].Target.Character.DeckPosition))
                    {
                        targetHealPoints[Hearts[i].Target.Character.DeckPosition] += Hearts[i].HealHitPoint();
                    }
                    else
                    {
                        targetHealPoints.Add(Hearts[i].Target.Character.DeckPosition, Hearts[i].HealHitPoint());
                    }
                }
                targetHealPoints.ForEach(x =>
                {
                    var player = BattleManager.Players.First(p => p.Character.DeckPosition == x.Key);
                    var healPointController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnHealPoint(player);
                    // The OnNext handler ignores values; on error HideCompleteAction is still
                    // invoked when set, so the popup's completion step runs anyway.
                    healPointController.ShowHideAsync(x.Value)
                        .Subscribe(_ => { }, ex =>
                        {
                            if (healPointController.HideCompleteAction != null)
                                healPointController.HideCompleteAction();
                        });
                });
                // The heal sound plays 0.2 seconds after the popups start, then the coroutine
                // waits one more second before clearing.
                yield return BattleYielders.WaitForSeconds(0.2f);
                SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayHealSe();
                yield return BattleYielders.WaitForSeconds(1);
                // Clearing both the list and the counter makes CanDrop true again for the next
                // cycle.
                Hearts.Clear();
                CurrentDroppedCount = 0;
            }
        }

        /// <summary>
        /// Hides every remaining heart before clearing the list so none stay visible;
        /// OnAbsorbeHeart also calls this when no player is alive.
        /// </summary>
        public void Reset()
        {
            // Field上限がstaticなので、消えずに残っているHeartは回収して消す
            for (int i = 0; i < Hearts.Count; i++)
            {
                Hearts[i].OnHide();
            }
            Hearts.Clear();
            CurrentDroppedCount = 0;
        }

        public virtual bool IsPreparingReady { get; set; }

        public virtual void SendReadySelfAbsorbeHeart()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadySelfAbsorbeHeart(int readyUserId)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadySelfAbsorbeHeart()
        {
            throw new NotImplementedException();
        }

        public virtual void SendReadyAllAbsorbeHeart(DeckPosition[] targets)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyAllAbsorbeHeart(DeckPosition[] targets)
        {
            throw new NotImplementedException();
        }
    }
}
