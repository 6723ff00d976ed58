/*
 * Synchronizes heart absorption across a multiplayer room. Each client reports ready, and the host
 * collects the reports by uid. When every current player has reported, the host draws the targets
 * once and broadcasts their deck positions. Receiving that broadcast stores the targets and
 * releases the wait in OnAbsorbeHeart, which then plays AbsorbedHeart and resets for the next
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.MultiQuest;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiHeart : Heart
    {
        /// <summary>
        /// Ready reports keyed by user id, kept on the host. Only the presence of a key matters,
        /// and the dictionary is cleared when every player has reported.
        /// </summary>
        private readonly Dictionary<int, bool> _readyDictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Deck positions broadcast by the host as heart targets. The field is null until the
        /// broadcast arrives and is set back to null after each absorption.
        /// </summary>
        private DeckPosition[] _heartTargets;

        public MultiHeart() { }

        private bool IsReady { get; set; }

        private bool IsHost
        {
            get
            {
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;
            }
        }

        public override bool IsPreparingReady { get; set; }

        public override IEnumerator OnAbsorbeHeart()
        {
            // ----------------------------------------
            // 自身の回復ハート吸収処理通知
            // ----------------------------------------
            this.SendReadySelfAbsorbeHeart();

            yield return null;

            // Polls every 0.5 seconds until ReceiveReadyAllAbsorbeHeart sets IsReady. The
            // absorption plays only when the received target list is non-empty.
            while (this.IsReady == false)
            {
                yield return BattleYielders.WaitForSeconds(0.5f);
            }

            if (this._heartTargets != null && this._heartTargets.Any())
            {
                yield return this.BattleManager.StartCoroutine(this.AbsorbedHeart());
            }

            this.IsReady = false;
            this._heartTargets = null;
        }

        private IEnumerator AbsorbedHeart()
        {
            // 対象者決定
            var players = this._heartTargets
                .Select(x => this.BattleManager.Players.First(player => player.Character.DeckPosition == x))
                .ToArray();

            if (!players.Any())
            {
                this.Reset();
                yield break;
            }

            // Heart i goes to player i, so the target list must hold at least as many entries as
            // Hearts.
            for (var i = 0; i < this.Hearts.Count; i++)
            {
                this.Hearts[i].SetTarget(players[i]);
            }

            // 全ハートが吸収し終えるまで待機
            yield return this.BattleManager.StartCoroutineParallel(this.Hearts.Select(t => t.OnAbsorbed())
                .ToArray());

            // HP回復 回復量を減らす
            var healValue = new Dictionary<DeckPosition, int>();
            // Sums the heal per deck position. For example, two hearts on one player that heal 30
            // and 20 give a single entry of 50, so one popup shows the total.
            for (var i = 0; i < this.Hearts.Count; i++)
            {
                if (healValue.ContainsKey(this.Hearts[i].Target.Character.DeckPosition))
                {
                    healValue[this.Hearts[i].Target.Character.DeckPosition] += this.Hearts[i].HealHitPoint();
                }
                else
                {
                    healValue.Add(this.Hearts[i].Target.Character.DeckPosition, this.Hearts[i].HealHitPoint());
                }
            }

            healValue.ForEach(a =>
            {
                var player = this.BattleManager.Players.First(x => x.Character.DeckPosition == a.Key);

                // HPバー更新
                var healPointController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnHealPoint(player);

                // HP回復処理を終えるまで待機
                healPointController.ShowHideAsync(a.Value)
                    .Subscribe(
                        a1 => { },
                        ex =>
                        {
                            if (healPointController.HideCompleteAction != null)
                            {
                                healPointController.HideCompleteAction();
                            }
                        });
            });

            yield return BattleYielders.WaitForSeconds(0.2f);

            SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayHealSe();

            yield return BattleYielders.WaitForSeconds(1f);

            // Clearing the hearts and the dropped count prepares for the next drop.
            this.Hearts.Clear();
            this.CurrentDroppedCount = 0;
        }

        // ----------------------------------------
        // 回復ハート吸収イベント送信
        // 自身の吸収する対象を決定
        // ---------------------------------------- 
        public override void SendReadySelfAbsorbeHeart()
        {
            // 自身の準備完了通知
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendReadyHeartAbsorbed();
        }

        // ----------------------------------------
        // 自身の回復オブジェクト吸収自体の受信
        // すべての完了状態ができたかどうかを判断
        // ホストのみ実効
        // ---------------------------------------- 
        public override void ReceiveReadySelfAbsorbeHeart(int readyUserId)
        {
            if (!this.IsHost)
            {
                return;
            }

            this.IsPreparingReady = true;
            // Indexer assignment adds a new user or overwrites a repeat, so a duplicate report
            // counts once.
            this._readyDictionary[readyUserId] = true;

            this.ReceiveReadySelfAbsorbeHeart();
        }

        public override void ReceiveReadySelfAbsorbeHeart()
        {
            var uids = SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.GetPlayerList().Select(x => x.Uid).ToArray();

            // When every current uid has reported, the host clears the flags, draws the targets
            // once and broadcasts their deck positions. All clients then use the host's draw.
            if (uids.All(uid => this._readyDictionary.ContainsKey(uid)))
            {
                this._readyDictionary.Clear();
                this.IsPreparingReady = false;

                var targets = this.DrawHeartTarget().Select(x => x.Character.DeckPosition).ToArray();
                this.SendReadyAllAbsorbeHeart(targets);
            }
        }

        // ----------------------------------------
        // 回復オブジェクト吸収対象者決定情報を転送(個別演出用)
        // 自身の開放中の演出を終了
        // ---------------------------------------- 
        public override void SendReadyAllAbsorbeHeart(DeckPosition[] targets)
        {
            // 準備完了送信
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendHeartAbsorbed(targets);
        }

        // ----------------------------------------
        // 個別演出再生
        // 情報は受けて、ホスト以外にも情報を同期させる
        // ---------------------------------------- 
        public override void ReceiveReadyAllAbsorbeHeart(DeckPosition[] targets)
        {
            // Stores the host's targets and releases the wait in OnAbsorbeHeart.
            this._heartTargets = targets;
            this.IsReady = true;
        }
    }
}
