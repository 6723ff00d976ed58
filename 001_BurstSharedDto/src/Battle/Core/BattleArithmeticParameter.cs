using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// バトルの計算用パラメーターモデル
    /// </summary>
    public class BattleArithmeticParameter
    {
        /// <summary>
        /// 攻撃側のプレイヤー種別。
        /// PlayerかEnemyの2種類。
        /// </summary>
        public BattleConstBase.PlayerType AttackerType { get; set; }

        /// <summary>
        /// 親側のデッキ上のポジション。
        /// 一番左のカードが1。一番右が5。
        /// </summary>
        public DeckPosition DeckPosition { get; set; }

        /// <summary>
        /// 属性。
        /// 火、水、木、光、闇、の5個。
        /// </summary>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// 武器種別。
        /// ナイフ、チャクラム、ボマー、大剣、の4個。
        /// </summary>
        public WeaponType WeaponType { get; set; }

        /// <summary>
        /// 攻撃モーション種別
        /// </summary>
        public AttackMotionBase AttackMotion { get; set; }

        /// <summary>
        /// バーストモーション種別
        /// </summary>
        public BurstAttackMotionBase BurstAttackMotion { get; set; }

        /// <summary>
        /// アタックポイント
        /// </summary>
        public int AttackPower { get; set; }

        /// <summary>
        /// 現在のターンの攻撃を含めでのヒット数。
        /// </summary>
        public int CurrentHitCount { get; set; }

        /// <summary>
        /// バーストアタックかどうか。
        /// </summary>
        public bool IsBurstAttack { get; set; }

        /// <summary>
        /// 抽出アタックポイント割合補正値。
        /// 前のターンのダメージ割合から判定される。
        /// </summary>
        public float DamagePercentage { get; set; }

        /// <summary>
        /// クリティカルアタックかどうか。
        /// </summary>
        public bool IsCritical { get; set; }

        /// <summary>
        /// シールドブレイク確率
        /// </summary>
        public int ShieldBreakRate { get; set; }

        /// <summary>
        /// 攻撃パワーのバフ量
        /// </summary>
        public double AttackPowerBuff { get; set; }

        /// <summary>
        /// バーストアタックのバフ量
        /// </summary>
        public double BurstAttackBuff { get; set; }

        /// <summary>
        /// 攻撃への到達フレーム
        /// </summary>
        public int AttackFrameCount { get; set; }

        /// <summary>
        /// バッファダメージのステータスへのバフ量
        /// </summary>
        public double DamageStatusBuff { get; set; }

        /// <summary>
        /// ターゲットキャラクターの親側のデッキ上のポジション。
        /// 一番左のカードが1。一番右が5。
        /// </summary>
        public DeckPosition TargetDeckPosition { get; set; }

        /// <summary>
        /// ターゲットキャラクターの属性
        /// </summary>
        public ElementType TargetElementType { get; set; }

        /// <summary>
        /// ターゲットキャラクターの合計ダメージ
        /// </summary>
        public int TargetCurrentTotalDamage { get; set; }

        /// <summary>
        /// ターゲットキャラクターのDefense
        /// </summary>
        public int TargetDefense { get; set; }

        /// <summary>
        /// ターゲットキャラクターの最大HP
        /// </summary>
        public int TargetMaxHitPoint { get; set; }

        /// <summary>
        /// 対象キャラクターが死亡したか
        /// </summary>
        public bool IsTargetDied { get; set; }

        /// <summary>
        /// 対象キャラクターの防御バフ量
        /// </summary>
        /// <remarks>
        /// 対象が一人の時は単体の防御状態バフ
        /// 対象が複数の時は全体の防御力の平均値
        /// </remarks>
        public double DefenseBuff { get; set; }

        /// <summary>
        /// 対象キャラクターのシールドを破壊したか
        /// </summary>
        public bool IsTargetShieldBreak { get; set; }

        /// <summary>
        /// ガードしているかどうか
        /// キャラクターバースト時のダメージ計算に参児する
        /// </summary>
        public bool IsGuard { get; set; }

        /// <summary>
        /// キャラクターバースト時の平均防御力
        /// </summary>
        public int BurstTotalAverageDefense { get; set; }

        /// <summary>
        /// キャラクターバーストの対象キャラクターの数
        /// </summary>
        public int BurstTargetCount { get; set; }

        /// <summary>
        /// 何コンボ目か
        /// </summary>
        public int ComboCount { get; set; }

        /// <summary>
        /// プレイヤーかどうか
        /// </summary>
        public bool IsPlayerTurn { get; set; }
    }
}
