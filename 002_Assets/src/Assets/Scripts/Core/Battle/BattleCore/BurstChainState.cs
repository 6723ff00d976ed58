/*
 * Holds the state of one burst chain along with the chain statistics for the whole battle. At the
 * start of a chain BurstChain sets the rolling time and the participants; a countdown then lowers
 * the time each frame, and RollCount grows only while rolling is on. Reset clears the per-chain
 * values but not MaxRollCount, TotalCount or TotalFullChainCount, which start from the
 * constructor's arguments and carry through the battle.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// 旧：ChainBurstState
    /// </summary>
    public class BurstChainState
    {
        /// <summary>
        /// Rolling seconds per chain count; a chain of 3 gets 3.0 seconds.
        /// </summary>
        private const float BurstChainRestTimeRate = 1.0f; // 仮で1秒 

        protected readonly BattleManager BattleManager;
        /// <summary>
        /// DrawRestRollingTime uses this without a null check, so the target object needs a
        /// BurstChainCountDownController.
        /// </summary>
        private readonly BurstChainCountDownController _chainCountDownController;


        /// <summary>実行されているか</summary>
        public readonly IReactiveProperty<bool> IsExecuting;

        /// <summary>回っているか。</summary>
        private readonly IReactiveProperty<bool> _isRolling;

        /// <summary>回っているか。</summary>
        public readonly IReadOnlyReactiveProperty<bool> IsRolling;

        /// <summary>回転できるか。</summary>
        public readonly IReadOnlyReactiveProperty<bool> CanExecute;

        /// <summary>
        /// 回った数。
        /// </summary>
        private int _rollCount;

        /// <summary>
        /// BurstChainを実行しているキャラクター。
        /// </summary>
        public Character[] BurstChainExecuteCharacters { get; private set; }

        /// <summary>
        /// 残り時間。
        /// </summary>
        public float RestRollingTime { get; private set; }

        /// <summary>
        /// 回った数。
        /// </summary>
        public int RollCount
        {
            get
            {
                return _rollCount;
            }
            protected set
            {
                // Each write also raises MaxRollCount when the new value is higher, so the record
                // never goes down.
                _rollCount = value;
                if (MaxRollCount < _rollCount)
                {
                    MaxRollCount = _rollCount;
                }
            }
        }

        //ソウルコネクトが絡んでくるバーストチェインの実装が動作するか怪しいどころか動かないので
        //一時的に戦闘中に復活した際にバーストチェインの回数カウントが消えてしまう問題を修正する為に
        //実運用するのはこれで
        /// <summary>
        /// １戦闘の記録中最大回転数
        /// </summary>
        public int MaxRollCount { get; private set; }

        /// <summary>
        /// １戦闘の中でのバーストチェインの発動数
        /// </summary>
        public int TotalCount { get; private set; }

        /// <summary>
        /// １戦闘の中で5hitしたバーストチェインの発動数
        /// </summary>
        public int TotalFullChainCount { get; set; }

        /// <param name="target">カウントダウン表示（BurstChainCountDownController）</param>
        /// <param name="maxRollCount">これまでの最大回転数</param>
        /// <param name="totalCount">これまでの発動数</param>
        /// <param name="totalFullChainCount">これまでの5チェインの発動数</param>
        public BurstChainState(GameObject target, int maxRollCount, int totalCount, int totalFullChainCount)
        {
            // BattleManager must already exist as a singleton when this is constructed.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _chainCountDownController = target.GetComponent<BurstChainCountDownController>();
            IsExecuting = new ReactiveProperty<bool>(false);
            _isRolling = new ReactiveProperty<bool>(false);
            // Outside code can watch IsRolling, but only SetIsRolling changes it.
            IsRolling = _isRolling.ToReadOnlyReactiveProperty();
            // A chain in progress keeps the turn from changing until it ends.
            CanExecute = IsExecuting.ToReadOnlyReactiveProperty();
            MaxRollCount = maxRollCount;
            TotalCount = totalCount;
            TotalFullChainCount = totalFullChainCount;
        }

        /// <summary>
        /// 次に進めるか？
        /// </summary>
        public bool CanTurnChange => CanExecute.Value == false;

        public void SetBurstChainExecuteCharacters(Character[] characters)
        {
            BurstChainExecuteCharacters = characters;
        }

        /// <summary>
        /// 残り時間の描画
        /// </summary>
        public void DrawRestRollingTime()
        {
            // Nothing is drawn while no chain runs; during a chain the display object is switched
            // on before every draw.
            if (IsExecuting.Value)
            {
                // たまにoffになることがあるので一旦ここでonにしている
                _chainCountDownController.gameObject.SetActive(true);
                // 残り時間などを描画する処理
                _chainCountDownController.OnDrawRestRollingTime(RestRollingTime);
            }
        }

        /// <summary>
        /// 残り時間のセット
        /// </summary>
        /// <param name="chainCount">チェイン数</param>
        public void SetRestRollingTime(int chainCount)
        {
            // Called once per chain start, so TotalCount counts chains; a chain count of exactly 5
            // also counts as full.
            TotalCount++;

            if (chainCount == 5) TotalFullChainCount++;

            // Example: a chain count of 4 gives 4 × 1.0 = 4.0 seconds.
            RestRollingTime = chainCount * BurstChainRestTimeRate;



        }

        /// <summary>
        /// ロールカウント
        /// </summary>
        public void IncrementRollCount()
        {
            // 回っているなら、カウントする。
            if (IsRolling.Value)
            {
                // カウントする。
                RollCount++;
            }
        }

        /// <summary>
        /// 回っているのかをセットする。
        /// </summary>
        /// <param name="isRolling">回っているか</param>
        public void SetIsRolling(bool isRolling)
        {
            _isRolling.Value = isRolling;
        }

        /// <summary>
        /// 残り時間をデクリメントする。
        /// </summary>
        public void DecrementRestChainTime()
        {
            // Subtracts the frame time, so the value usually ends slightly below zero rather than
            // exactly at it.
            RestRollingTime -= Time.deltaTime;
        }

        /// <summary>
        /// リセットする。
        /// </summary>
        public void Reset()
        {
            // Goes through the RollCount setter; because 0 never exceeds MaxRollCount, the record
            // is kept.
            RollCount = 0;
            RestRollingTime = 0;
            BurstChainExecuteCharacters = null;
        }

        public virtual void SetRollCount(int rollCount)
        {
            throw new System.NotImplementedException();
        }
    }
}
