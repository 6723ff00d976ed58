/*
 * Defines the JSON message bodies passed between players during a multiplayer quest. They cover
 * battle setup, attacks, burst chains, skills, turn and stage changes, gimmicks, stamps and
 * draw-chase outcomes. Each class is a plain serializable container whose properties carry short
 * JsonProperty keys, which keeps the Newtonsoft.Json payload small; a key only has to be unique
 * within its own class, which is why "d" or "p" recur across types. LoadBattleSceneParameter and
 * AttackCalculation also translate to and from the shared battle types, so a sender builds the
 * message from a shared object and a receiver calls ConvertToShared to get one back. A renamed key
 * is no longer read from payloads that still carry the old one.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.MultiQuest;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion
{
    /// <summary>
    ///  Battle作成する際に必要な情報を格納
    /// </summary>
    [Serializable]
    public class LoadBattleSceneParameter
    {
        /// <summary>
        /// Parameterless constructor lets Newtonsoft.Json create an empty instance and then fill
        /// the properties from the payload's short keys when deserializing.
        /// </summary>
        public LoadBattleSceneParameter(){}

        /// <summary>
        /// Copies the setup fields from a shared CreateBattleParameter so they can be serialized
        /// and sent; IsMultiQuest is not copied because ConvertToShared always sets it.
        /// </summary>
        public LoadBattleSceneParameter(CreateBattleParameter parameter)
        {
            BattleId = parameter.BattleId;
            QuestType = parameter.QuestType;
            StageId = parameter.StageId;
            AreaId = parameter.AreaId;
            EventNo = parameter.EventNo;
            // Dictionary assignment copies only the reference, so this object and the source
            // parameter share the same RoomUsers and EnemyDeckTypes dictionaries, and a change
            // made through either one shows up in the other.
            RoomUsers = parameter.RoomUsers;
            EnemyDeckTypes = parameter.EnemyDeckTypes;
        }

        /// <summary>バトルID</summary>
        [JsonProperty("bi")]
        public Int64 BattleId { get; set; }
        /// <summary>クエストタイプ</summary>
        [JsonProperty("qt")]
        public QuestType QuestType { get; set; }
        /// <summary>ステージID</summary>
        [JsonProperty("si")]
        public Int32 StageId { get; set; }
        /// <summary>エリアID</summary>
        [JsonProperty("ai")]
        public Int32 AreaId { get; set; }
        /// <summary>EventNo</summary>
        [JsonProperty("en")]
        public Int32 EventNo { get; set; }
        /// <summary>部屋Usersクラス</summary>
        [JsonProperty("ru")]
        public Dictionary<DeckPosition, RoomUserDto> RoomUsers { get; set; }
        /// <summary>EnemyDeckTypesクラス</summary>
        [JsonProperty("ed")]
        public Dictionary<int, BattleConstBase.EnemyDeckType> EnemyDeckTypes { get; set; }

        /// <summary> バトル作成パラメータ変換メソッド </summary>
        public CreateBattleParameter ConvertToShared()
        {
            // Builds a new CreateBattleParameter from the stored fields with IsMultiQuest forced
            // to true. For example, a parameter whose IsMultiQuest was false comes back as true
            // after passing through this class. The two dictionaries are handed over by reference,
            // not copied.
            return new CreateBattleParameter
            {
                BattleId = BattleId,
                QuestType = QuestType,
                StageId = StageId,
                AreaId = AreaId,
                EventNo = EventNo,
                IsMultiQuest = true,
                RoomUsers = RoomUsers,
                EnemyDeckTypes = EnemyDeckTypes,
            };
        }
    }
    
    /// <summary>
    /// 攻撃時の情報を格納
    /// </summary>
    [Serializable]
    public class AttackExecution
    {
        /// <summary>
        /// Holds the attacker slot, the target slot and the battle count of one attack; this empty
        /// constructor is what Newtonsoft.Json uses to build the object on receipt.
        /// </summary>
        public AttackExecution()
        {
        }

        /// <summary>攻撃者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }

        /// <summary> 対象者の位置</summary>
        [JsonProperty("t")]
        public DeckPosition TargetDeckPosition { get; set; }

        /// <summary>バトルカウント</summary>
        [JsonProperty("bc")]
        public int BattleCount { get; set; } 
    }

    /// <summary>
    /// 攻撃計算を格納
    /// </summary>
    [Serializable]
    public class AttackCalculation
    {
        /// <summary>
        /// Empty constructor used when deserializing; any key missing from the payload leaves its
        /// property at the default, which is 0, false or null.
        /// </summary>
        public AttackCalculation()
        {
        }

        /// <summary>
        /// Flattens a shared AttackResultDto into this serializable form field by field. The
        /// source's AttackerType lands in AttackType, the only property whose name differs between
        /// the two types. Keep this list and ConvertToShared in step when a field is added, or the
        /// new value is dropped on one side of the round trip.
        /// </summary>
        public AttackCalculation(AttackResultDto attackResult)
        {
            AttackType = attackResult.AttackerType;
            DamageEffectId = attackResult.DamageEffectId;
            EffectPoint = attackResult.EffectPoint;
            EffectedStatus = attackResult.EffectedStatus;
            DeckPosition = attackResult.DeckPosition;
            AttackCount = attackResult.AttackCount;
            CurrentHitCount = attackResult.CurrentHitCount;
            TargetDeckPosition = attackResult.TargetDeckPosition;
            Exp = attackResult.Exp;
            Gold = attackResult.Gold;
            DropHeartCount = attackResult.DropHeartCount;
            DropGoldCount = attackResult.DropGoldCount;
            ComboCount = attackResult.ComboCount;
            ElementAffinityType = attackResult.ElementAffinityType;
            ShieldBreakRate = attackResult.ShieldBreakRate;
            IsRanged = attackResult.IsRanged;
            IsCritical = attackResult.IsCritical;
            IsGuardShield = attackResult.IsGuardShield;
            IsShieldBreak = attackResult.IsShieldBreak;
            IsMiss = attackResult.IsMiss;
            IsOverKill = attackResult.IsOverKill;
            AttackFrameCount = attackResult.AttackFrameCount;
            // The array reference is shared with the source DTO rather than copied.
            WonPassiveSkillIds = attackResult.WonPassiveSkillIds;
            IsBurstAttack = attackResult.IsBurstAttack;
        }

        /// <summary>攻撃者のタイプ</summary>
        [JsonProperty("at")]
        public BattleConstBase.PlayerType AttackType { get; set; }

        /// <summary>ダメージエフェクトID</summary>
        [JsonProperty("de")]
        public int DamageEffectId { get; set; }

        /// <summary>効果ポイント</summary>
        [JsonProperty("ep")]
        public int EffectPoint { get; set; }

        /// <summary>効果ステータスタイプ</summary>
        [JsonProperty("es")]
        public BattleConstBase.StatusType EffectedStatus { get; set; }

        /// <summary>対象者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }

        /// <summary>攻撃回数</summary>
        [JsonProperty("ac")]
        public int AttackCount { get; set; }

        /// <summary>現在の攻撃回数</summary>
        [JsonProperty("chc")]
        public int CurrentHitCount { get; set; }

        /// <summary>対象者の位置</summary>
        [JsonProperty("td")]
        public DeckPosition TargetDeckPosition { get; set; }

        /// <summary>経験値</summary>
        [JsonProperty("e")]
        public int Exp { get; set; }

        /// <summary>金</summary>
        [JsonProperty("g")]
        public int Gold { get; set; }

        /// <summary>ドロップハート数</summary>
        [JsonProperty("dhc")]
        public int DropHeartCount { get; set; }

        /// <summary>ドロップ金数</summary>
        [JsonProperty("dgc")]
        public int DropGoldCount { get; set; }

        /// <summary>コンボ数</summary>
        [JsonProperty("cc")]
        public int ComboCount { get; set; }

        /// <summary>属性のタイプ</summary>
        [JsonProperty("eat")]
        public BattleConstBase.ElementAffinityType ElementAffinityType { get; set; }

        /// <summary>シールド破壊率</summary>
        [JsonProperty("sbr")]
        public int ShieldBreakRate { get; set; }

        /// <summary>遠くにいるのか</summary>
        [JsonProperty("ir")]
        public bool IsRanged { get; set; }

        /// <summary>クリティカルダメージか</summary>
        [JsonProperty("ic")]
        public bool IsCritical { get; set; }

        /// <summary>ミスか</summary>
        [JsonProperty("im")]
        public bool IsMiss { get; set; }

        /// <summary>盾にガードされたか</summary>
        [JsonProperty("igs")]
        public bool IsGuardShield { get; set; }

        /// <summary>盾破壊するか</summary>
        [JsonProperty("isb")]
        public bool IsShieldBreak { get; set; }

        /// <summary>オーバーキル</summary>
        [JsonProperty("io")]
        public bool IsOverKill { get; set; }

        /// <summary>攻撃フレーム数</summary>
        [JsonProperty("afc")]
        public int AttackFrameCount { get; set; }

        // 対象者のWINのパッシブ
        [JsonProperty("wps")]
        public int[] WonPassiveSkillIds { get; set; }

        /// <summary>
        /// Carries the source's IsBurstAttack flag under key "iba"; like every field in this class,
        /// it has to appear both in the copying constructor and in ConvertToShared.
        /// </summary>
        [JsonProperty("iba")]
        public bool IsBurstAttack { get; set; }


        /// <summary>
        /// Converts to shared.
        /// </summary>
        /// <returns>The to shared.</returns>
        public AttackResultDto ConvertToShared()
        {
            // Rebuilds an AttackResultDto. DeckPosition, AttackType, AttackCount and
            // CurrentHitCount go through the constructor, and the rest are assigned by the object
            // initializer after it runs. WonPassiveSkillIds is passed on as the same array
            // instance.
            return new AttackResultDto(DeckPosition, AttackType, AttackCount, CurrentHitCount)
            {
                DamageEffectId = DamageEffectId,
                EffectPoint = EffectPoint,
                EffectedStatus = EffectedStatus,
                TargetDeckPosition = TargetDeckPosition,
                Exp = Exp,
                Gold = Gold,
                DropHeartCount = DropHeartCount,
                DropGoldCount = DropGoldCount,
                ComboCount = ComboCount,
                ElementAffinityType = ElementAffinityType,
                ShieldBreakRate = ShieldBreakRate,
                IsRanged = IsRanged,
                IsCritical = IsCritical,
                IsGuardShield = IsGuardShield,
                IsShieldBreak = IsShieldBreak,
                IsMiss = IsMiss,
                IsOverKill = IsOverKill,
                AttackFrameCount = AttackFrameCount,
                WonPassiveSkillIds = WonPassiveSkillIds,
                IsBurstAttack = IsBurstAttack
            };
        }
    }

    /// <summary>
    /// バーストチェーン計算情報を格納するクラス
    /// </summary> 
    [Serializable]
    public class BurstChainCalculation
    {
        /// <summary>
        /// Result of a burst chain: how many times the burst was rolled and the per-hit results.
        /// The results are stored as AttackCalculation, so each entry uses the same short keys and
        /// can be turned back into an AttackResultDto with its own ConvertToShared.
        /// </summary>
        public BurstChainCalculation()
        {
        }

        /// <summary> バーストロールした回数 </summary>
        [JsonProperty("ro")]
        public int RollCount { get; set; }

        /// <summary> バーストチェーンの結果 </summary>
        [JsonProperty("re")]
        public AttackCalculation[] ResultDtos { get; set; }
    }

    /// <summary>
    /// バースト攻撃時の情報を格納
    /// </summary>
    [Serializable]
    public class BurstAttackExecution
    {
        /// <summary>
        /// Same attacker key "d" as AttackExecution, but the targets are an array of slots under
        /// "t" and there is no battle count.
        /// </summary>
        public BurstAttackExecution()
        {
        }

        /// <summary>攻撃者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }

        /// <summary> 対象者の位置</summary>
        [JsonProperty("t")]
        public DeckPosition[] TargetDeckPositions { get; set; }
    }

    /// <summary>
    /// スキル計算を格納
    /// </summary>
    [Serializable]
    public class SkillExecution
    {
        /// <summary>
        /// Holds the caster slot, the target slots, the side the targets belong to and a CanExecute
        /// flag; an empty TargetDeckPositions array and a null one are distinct values after
        /// deserialization.
        /// </summary>
        public SkillExecution()
        {
        }
        /// <summary>攻撃者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }

        /// <summary> 対象者の位置</summary>
        [JsonProperty("t")]
        public DeckPosition[] TargetDeckPositions { get; set; }

        /// <summary>対象者タイプ</summary>
        [JsonProperty("p")]
        public BattleConstBase.PlayerType TargetPlayerType { get; set; }

        /// <summary>スキル計算が可能か</summary>
        [JsonProperty("c")]
        public bool CanExecute { get; set; }
    }

    /// <summary>
    /// スキル計算を格納
    /// </summary>
    [Serializable]
    public class SkillCalculation
    {
        /// <summary>
        /// Pairs a slot with shared SkillResultDto entries serialized as they are, so the keys
        /// inside each entry come from SkillResultDto's own attributes rather than from this file.
        /// </summary>
        public SkillCalculation()
        {
        }

        /// <summary>対象者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }

        /// <summary>スキル計算</summary>
        [JsonProperty("s")]
        public SkillResultDto[] SkillResultDtos { get; set; }
    }


    /// <summary>
    /// スキル計算の内部に格納する攻撃結果
    /// </summary>
    [Serializable]
    public class SkillAttackCalculation
    {
        /// <summary>
        /// Pairs a slot with an attack result in AttackCalculation form, so the attack's short keys
        /// are nested inside the object under key "a".
        /// </summary>
        public SkillAttackCalculation()
        {
        }

        /// <summary>対象者の位置</summary>
        [JsonProperty("d")]
        public DeckPosition DeckPosition { get; set; }


        [JsonProperty("a")]
        public AttackCalculation AttackResult { get; set; }
    }

    /// <summary>
    /// 次のバトルに移動する情報
    /// </summary>
    [Serializable]
    public class NextBattleExecution
    {
        /// <summary>
        /// Carries the battle count the sender is on, a player's user id and an order number.
        /// </summary>
        public NextBattleExecution()
        {
        }

        /// <summary>現在のバトルカウント</summary>
        [JsonProperty("c")]
        public int CurrentBattleCount { get; set; }
        
        /// <summary> プレイヤーのUserId</summary>
        [JsonProperty("p")]
        public int PlayerUserId { get; set; }

        /// <summary>
        /// Uses the same key "o" as TurnChanging.OrderNumber; the two classes are deserialized
        /// separately, so the shared key does not collide.
        /// </summary>
        [JsonProperty("o")]
        public int OrderNumber { get; set; }
    }

    /// <summary>
    /// 攻守交替する情報を格納
    /// </summary>
    [Serializable]
    public class TurnChanging
    {

        /// <summary>
        /// Carries whether the player side is meant, plus the user id and order number that pick
        /// out one player.
        /// </summary>
        public TurnChanging()
        {
        }

        /// <summary>プレイヤーか</summary>
        [JsonProperty("i")]
        public bool IsPlayer { get; set; }

        /// <summary>プレイヤーのUserId</summary>
        [JsonProperty("p")]
        public int PlayerUid { get; set; }
        
        /// <summary> プレイヤーの順番 </summary>
        [JsonProperty("o")]
        public int OrderNumber { get; set; }
    }

    /// <summary>
    /// ステージギミックに関する情報を格納
    /// </summary>
    [Serializable]
    public class StageGimmickExecution
    {
        /// <summary>
        /// Carries the gimmick id, the side it belongs to, the affected slots as plain ints in
        /// MasterDeckPositions, and a single flag.
        /// </summary>
        public StageGimmickExecution()
        {
        }

        /// <summary>ステージギミックID</summary>
        [JsonProperty("s")]
        public int StageGimmickId { get; set; }

        /// <summary>プレイヤー 'or' 敵</summary>
        [JsonProperty("p")]
        public BattleConstBase.PlayerType PlayerType { get; set; }

        /// <summary>ステージギミックが影響する者</summary>
        [JsonProperty("m")]
        public int[] MasterDeckPositions { get; set; }

        /// <summary>フラグ</summary>
        [JsonProperty("i")]
        public bool IsFlag { get; set; }
    }

    /// <summary>
    /// オーラギミックに関する情報を格納
    /// </summary>
    [Serializable]
    public class AuraGimmickExecution
    {
        /// <summary>
        /// Holds one good and one bad aura gimmick in the same message, each as a category, an id
        /// and a target slot; the good half uses keys starting with "g" and the bad half keys
        /// starting with "b".
        /// </summary>
        public AuraGimmickExecution()
        {
        }

        /// <summary>オーラギミックのカテゴリー - Good</summary>
        [JsonProperty("gc")]
        public BattleConstBase.AuraGimmickCategory GoodAuraGimmickCategory { get; set; }

        /// <summary>オーラギミックID - Good</summary>
        [JsonProperty("gi")]
        public int GoodAuraGimmickId { get; set; }

        /// <summary>対象の位置 - Good</summary>
        [JsonProperty("gt")]
        public DeckPosition GoodTargetDeckPosition { get; set; }

        /// <summary>オーラギミックのカテゴリー - Bad</summary>
        [JsonProperty("bc")]
        public BattleConstBase.AuraGimmickCategory BadAuraGimmickCategory { get; set; }

        /// <summary>オーラギミックID - Bad</summary>
        [JsonProperty("bi")]
        public int BadAuraGimmickId { get; set; }

        /// <summary>対象の位置 - Bad</summary>
        [JsonProperty("bt")]
        public DeckPosition BadTargetDeckPosition { get; set; }
    }

    /// <summary>
    /// スタンプ用メッセージ
    /// </summary>
    [Serializable]
    public class StampMessage
    {
        /// <summary>
        /// Carries the sender's user id and display name together with the stamp's category and id.
        /// </summary>
        public StampMessage()
        {
        }

        /// <summary>userID(投げる人)</summary>
        [JsonProperty("u")]
        public int UserId { get; set; }

        /// <summary>user名(投げる人)</summary>
        [JsonProperty("n")]
        public string Name { get; set; }

        /// <summary>カテゴリ</summary>
        [JsonProperty("c")]
        public int Category { get; set; }

        /// <summary>スタンプのID</summary>
        [JsonProperty("i")]
        public int Id { get; set; }
    }

    /// <summary>
    /// ドローチェイスの結果
    /// </summary>
    [Serializable]
    public class DrawChaseAction
    {
        /// <summary>
        /// Records whether the follow-up attack was won and the deck position of the unit that
        /// triggered it, the position being carried as an int.
        /// </summary>
        public DrawChaseAction()
        { }

        /// <summary>追撃勝ったかどうか</summary>
        [JsonProperty("i")]
        public bool IsWon { get; set; }

        /// <summary>発生者のデッキポジション</summary>
        [JsonProperty("d")]
        public int DeckPosition { get; set; }
    }
}
