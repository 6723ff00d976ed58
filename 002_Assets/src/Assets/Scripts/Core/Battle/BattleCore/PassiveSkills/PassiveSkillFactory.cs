/*
 * Turns passive skill master records into behaviour objects. A null first record yields null. A
 * second record produces a PassiveSkillMultiply built from both records. Otherwise the first
 * record's Category picks one single-skill class. The trigger character is passed unchanged to
 * whichever constructor is called, and it defaults to null.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills {
    /// <summary>
    /// Holds no state; its only member is static, so no instance is needed.
    /// </summary>
    public class PassiveSkillFactory {
        /// <summary>
        /// Both optional parameters default to null. Skills that read Trigger.PlayerType in their
        /// effect, such as the element and burst-wall skills, need a non-null trigger here.
        /// </summary>
        public static AbstractPassiveSkill CreateInstance(PassiveSkillMasterDto passiveSkillMaster01, PassiveSkillMasterDto passiveSkillMaster02 = null, AbstractCharacterController trigger = null) {
            if (passiveSkillMaster01 == null) { //スキル01がnullならnull
                return null;
            }

            // This check comes before the category switch, so when two records are given, neither
            // record's Category is examined in this method.
            if (passiveSkillMaster02 != null) { //スキル02が指定されていたら複合
                return new PassiveSkillMultiply(passiveSkillMaster01, passiveSkillMaster02, trigger);
            }

            // Each listed category maps to exactly one class, and only the first record is passed
            // on.
            switch (passiveSkillMaster01.Category) {
                case PassiveSkillType.属性キラー: //特定属性攻撃力UP
                    return new PassiveSkillElementKiller(passiveSkillMaster01, trigger);
                case PassiveSkillType.属性耐性: //相手の特定属性攻撃力DOWN
                    return new PassiveSkillElementResistance(passiveSkillMaster01, trigger);
                case PassiveSkillType.バーストゲージアップ: //バーストゲージ上昇量UP
                    return new PassiveSkillBurstGaugeUp(passiveSkillMaster01, trigger);
                case PassiveSkillType.クリティカルアップ: //クリティカルダメージUP
                    return new PassiveSkillCriticalUp(passiveSkillMaster01, trigger);
                case PassiveSkillType.盾ブレイカー: //シールド破りダメージUP
                    return new PassiveSkillShieldBreaker(passiveSkillMaster01, trigger);
                case PassiveSkillType.リンク破壊: //エネミー連撃ダメージ無効
                    return new PassiveSkillEnemyLinkBreaker(passiveSkillMaster01, trigger);
                case PassiveSkillType.アンチ状態異常: //デバフ無効
                    return new PassiveSkillAntiAbnormalState(passiveSkillMaster01, trigger);
                case PassiveSkillType.オーラギミック: //オーラギミック無効
                    return new PassiveSkillAuraGimmick(passiveSkillMaster01, trigger);
                case PassiveSkillType.サークル無効: //範囲攻撃無効
                   return new PassiveSkillInvalidAreaEffect(passiveSkillMaster01, trigger);
                case PassiveSkillType.クリティカル状態異常付与: //クリティカル発動時デバフ
                    return new PassiveSkillAddAbnormalStateInCritical(passiveSkillMaster01, trigger);
                case PassiveSkillType.スフィア無効: //球ギミック無効
                    return new PassiveSkillInvalidSphere(passiveSkillMaster01, trigger);
                case PassiveSkillType.カウントダウン停止: //スタックダウン無効
                    return new PassiveSkillInvalidCountDown(passiveSkillMaster01, trigger);
                case PassiveSkillType.バースト防御: //相手のバースト攻撃対策
                    return new PassiveSkillBurstWall(passiveSkillMaster01, trigger);
                case PassiveSkillType.遠距離無効: //飛今の静寂
                    return new PassiveSkillInvalidRangeAttack(passiveSkillMaster01, trigger);
                case PassiveSkillType.防御貫通: //変動の静寂
                    return new PassiveSkillInvalidWall(passiveSkillMaster01, trigger);
                // Categories without a case here get no behaviour object and return null.
                default:
                    // Null is returned both here and for a null first record, so a caller sees
                    // null whenever there is no passive skill object.
                    return null;
            }
        }
    }
}
