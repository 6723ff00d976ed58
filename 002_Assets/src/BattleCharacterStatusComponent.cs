/*
 * Shows a battle character's status as public fields on a MonoBehaviour, which the Unity inspector
 * displays. On Start it takes the first AbstractCharacterController found among this object and
 * its children, reads that controller's Character, and copies the values once into the fields. If
 * the controller or its Character is missing, only ErrorMessage is set and every other field keeps
 * its previous value. Later changes to the character do not show up here unless
 * ResetCharacterStatus runs again.
 */
using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
// ReSharper disable once CheckNamespace
public class BattleCharacterStatusComponent : MonoBehaviour
{
    /// <summary>
    /// Empty after a successful copy; otherwise it holds the reason the copy was skipped.
    /// </summary>
    public string ErrorMessage;
    public BattleConstBase.PlayerType PlayerType;
    public int CharacterId;
    public bool IsLeader;
    public int BurstAttackId;
    public string CharacterName;
    public Burst.Shared.Common.AppCode.Rarity Rarity;
    public Burst.Shared.Common.AppCode.DeckPosition DeckPosition;
    public Burst.Shared.Common.AppCode.ElementType ElementType;
    public Burst.Shared.Common.AppCode.WeaponType WeaponType;
    public BattleConstBase.CharacterState State;
    public bool IsAlive;
    /// <summary>
    /// Ailment names as enum strings; after a reset this array has at least one entry.
    /// </summary>
    public string[] AbnormalStates;
    public bool IsShieldBreak;
    public int BaseShieldBreakRate;
    public int ShieldBreakRate;
    public int BaseMaxHitPoint;
    public int MaxHitPoint;
    public int HitPoint;
    public int BaseAttackPower;
    public int AttackPower;
    public int BaseDefense;
    public int Defense;
    public double AttackPowerBuff;
    public double DefenseBuff;
    public double BurstAttackBuff;
    public double SkillAttackBuff;
    public double CriticalRangeFrame;
    public int SkillCastTurn;
    public int BurstAttackCastTurn;
    /// <summary>
    /// The source of every copied value. It is taken from CharacterController in Start.
    /// </summary>
    private Assets.Scripts.Core.Battle.BattleCore.Character SelfCharacter { get; set; }
    private AbstractCharacterController CharacterController { get; set; }
    private void Start()
    {
        // Passing true also searches inactive children. FirstOrDefault returns null when none is
        // found, which the next check handles.
        this.CharacterController = this.GetComponentsInChildren<AbstractCharacterController>(true).FirstOrDefault();
        if (this.CharacterController == null)
        {
            ErrorMessage = "Global_CTRLのGameObjectまたはその親オブジェクトにアタッチして下さい";
            return;
        }
        this.SelfCharacter = this.CharacterController.Character;
        this.ResetCharacterStatus();
    }

    /// <summary>
    /// Overwrites the fields from SelfCharacter. It also dereferences CharacterController, so it
    /// must run after Start has found the controller.
    /// </summary>
    private void ResetCharacterStatus()
    {
        if (this.SelfCharacter == null)
        {
            ErrorMessage = "Characterの情報が取得出来ませんでした";
            return;
        }

        // Clearing the message here stops an earlier error from staying beside fresh values.
        ErrorMessage = string.Empty;
        PlayerType = this.SelfCharacter.PlayerType;
        CharacterId = this.SelfCharacter.CharacterId;
        BurstAttackId = this.SelfCharacter.BurstAttackId;
        CharacterName = this.SelfCharacter.CharacterName;
        Rarity = this.SelfCharacter.Rarity;
        DeckPosition = this.SelfCharacter.DeckPosition;
        ElementType = this.SelfCharacter.ElementType;
        WeaponType = this.SelfCharacter.WeaponType;
        // Reads the current value at this moment; the field does not update when the source
        // changes.
        State = this.SelfCharacter.State.Value;
        IsAlive = this.SelfCharacter.IsAlive.Value;
        BattleConstBase.CharacterAbnormalState[] abnormalStates = this.SelfCharacter.GetAbnormalStates();
        // An empty ailment list is shown as a single 通常 entry, so the array always has at least
        // one item.
        AbnormalStates = abnormalStates.Any()
            ? abnormalStates.Select(x => x.ToString()).ToArray()
            : new[] { BattleConstBase.CharacterAbnormalState.通常.ToString() };
        IsShieldBreak = this.SelfCharacter.IsShieldBreak.Value;
        BaseShieldBreakRate = this.SelfCharacter.BaseShieldBreakRate;
        ShieldBreakRate = this.SelfCharacter.ShieldBreakRate;
        // Base and current stats are copied as pairs, so a maintainer can compare them and see the
        // effect of modifiers.
        BaseMaxHitPoint = this.SelfCharacter.BaseMaxHitPoint.Get();
        MaxHitPoint = this.SelfCharacter.MaxHitPoint.Get();
        HitPoint = this.SelfCharacter.HitPoint;
        BaseAttackPower = this.SelfCharacter.BaseAttackPower.Get();
        AttackPower = this.SelfCharacter.AttackPower.Get();
        BaseDefense = this.SelfCharacter.BaseDefense.Get();
        Defense = this.SelfCharacter.Defense.Get();
        AttackPowerBuff = this.SelfCharacter.AttackPowerBuff;
        DefenseBuff = this.SelfCharacter.DefenseBuff;
        BurstAttackBuff = this.SelfCharacter.BurstAttackBuff;
        SkillAttackBuff = this.SelfCharacter.SkillAttackBuff;
        CriticalRangeFrame = this.SelfCharacter.CriticalRangeFrame;
        // A controller without a skill shows 0 here, and the same applies to the burst attack
        // below.
        SkillCastTurn = this.CharacterController.Skill != null
            ? this.CharacterController.Skill.CastTurn.Value
            : 0;
        BurstAttackCastTurn = this.CharacterController.BurstAttack != null
            ? this.CharacterController.BurstAttack.CastTurn.Value
            : 0;
    }
}
