/*
 * Base type for aura gimmicks bound to one target character. Subclasses report through four flags
 * which hooks they answer (damage calculation, attack result, defeat, burst point) and implement
 * the matching method. Two pieces of state are shared with subclasses. IsInvokedEffect is set by
 * subclasses on the first trigger and makes IsTarget match any deck position from then on.
 * EffectResultDictionary is a per-position flag table seeded for five positions. Show,
 * ShowAuraEffect and CreateSliceIn drive the aura visuals, the per-category effect count in
 * BattleManager, and the slice-in with its battle log entry.
 */
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    public abstract class AbstractAuraGimmick
    {
        //技の当たり情報
        protected readonly Dictionary<Burst.Shared.Common.AppCode.DeckPosition, bool> EffectResultDictionary;

        /// <summary>
        /// オーラギミックマスタ情報
        /// </summary>
        public readonly AuraGimmickMasterDto AuraGimmickMaster;

        /// <summary>
        /// 対象キャラクター
        /// </summary>
        public readonly AbstractCharacterController TargetCharacterController;


        /// <summary>
        /// ダメージ計算エフェクト対象か
        /// </summary>
        public abstract bool IsAttackCalculateEffectType { get; }

        /// <summary>
        /// 攻撃結果挿入エフェクト対象か
        /// </summary>
        public abstract bool IsAttackResultEffectType { get; }

        /// <summary>
        /// 撃破時エフェクト対象か
        /// </summary>
        public abstract bool IsDefeatEffectType { get; }

        /// <summary>
        /// バーストポイント変更か
        /// </summary>
        public abstract bool IsAddBurstPoint { get; }

        /// <summary>
        /// ダメージ計算エフェクトを実行する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public abstract BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter);
        
        /// <summary>
        /// 攻撃結果エフェクトを実行する
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="result"></param>
        /// <param name="isLastHit"></param>
        /// <returns></returns>
        public abstract AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit);

        /// <summary>
        /// 撃破時エフェクトを実行する
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        public abstract void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target);

        /// <summary>
        /// バーストポイント追加エフェクトを実行する
        /// </summary>
        /// <param name="burstPoint"></param>
        /// <returns></returns>
        public abstract float AddBurstPoint(float burstPoint);

        /// <summary>
        /// Seeds Position1 to Position5 with false so subclasses can index the dictionary for those
        /// positions without a missing-key exception; a lookup on any other position would still
        /// throw.
        /// </summary>
        protected AbstractAuraGimmick(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
        {
            AuraGimmickMaster = auraGimmickMaster;
            TargetCharacterController = targetCharacterController;
            EffectResultDictionary = new Dictionary<DeckPosition, bool>();
            EffectResultDictionary.Add(DeckPosition.Position1,false);
            EffectResultDictionary.Add(DeckPosition.Position2,false);
            EffectResultDictionary.Add(DeckPosition.Position3,false);
            EffectResultDictionary.Add(DeckPosition.Position4,false);
            EffectResultDictionary.Add(DeckPosition.Position5,false);
        }

        /// <summary>
        /// 対象キャラクターかどうか
        /// </summary>
        /// <param name="targetDeckPosition"></param>
        /// <returns></returns>
        public bool IsTarget(DeckPosition targetDeckPosition)
        {
            // Once the effect has fired, the aura counts as targeting every position, not only its
            // own character.
            if (IsInvokedEffect)
            {
                return true;
            }
            return TargetCharacterController.Character.DeckPosition == targetDeckPosition;
        }

        /// <summary>
        /// 発動しているか
        /// </summary>
        public bool IsInvokedEffect { get; protected set; }

        /// <summary>
        /// 効果を実行したフレーム数
        /// </summary>
        public int ExecutionEffectFrameCount { get; set; }
        
        /// <summary>
        /// 消滅しているか
        /// </summary>
        public bool IsExtinct { get; set; }

        /// <summary>
        /// Spawns the aura's visual for its category on the target character; it changes no state
        /// here.
        /// </summary>
        public void Show()
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnAura(AuraGimmickMaster.Category, TargetCharacterController);
        }

        /// <summary>
        /// Besides spawning the effect, this bumps BattleManager's effect count for the category,
        /// so each call counts once more; the subclasses guard it with IsInvokedEffect.
        /// </summary>
        protected void ShowAuraEffect()
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnAuraEffect(AuraGimmickMaster.Category, TargetCharacterController);
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.AuraGimmick.IncrementEffectCount(AuraGimmickMaster.Category);
        }

        /// <summary>
        /// スライドインを生成する
        /// </summary>
        /// <param name="category"></param>
        /// <param name="playerType"></param>
        /// <param name="effectText"></param>
        /// <param name="character"></param>
        /// <param name="positive"></param>
        protected void CreateSliceIn(BattleConstBase.AuraGimmickCategory category, BattleConstBase.PlayerType playerType, string effectText, Character character, bool positive = true)
        {
            // Categories outside the four cases keep an empty title.
            string title = string.Empty;
            switch (category)
            {
                case BattleConstBase.AuraGimmickCategory.Blue:
                    title = "オーラブルー発動";
                    break;
                case BattleConstBase.AuraGimmickCategory.Green:
                    title = "オーラグリーン発動";
                    break;
                case BattleConstBase.AuraGimmickCategory.Purple:
                    title = "オーラパープル発動";
                    break;
                case BattleConstBase.AuraGimmickCategory.Red:
                    title = "オーラレッド発動";
                    break;
            }

            // The same effect text goes to the slice-in UI and to the battle log. The log's last
            // flag is true only when playerType is Player.
            UIRootManager.Instance.UiSliceInController.CreateSliceIn(playerType, title, effectText, character.CharacterId,
                                                                character.DeckPosition, positive, true, true);
            UIRootManager.Instance.BattleLog.CreateLogAuraGimmick(character.CharacterName, category, effectText, playerType == BattleConstBase.PlayerType.Player);
        }
    }
}
