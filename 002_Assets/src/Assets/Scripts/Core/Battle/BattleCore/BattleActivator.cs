/*
 * Builds every mode-specific battle object from one place. The six flags passed to the constructor
 * decide which variant of each class is made. CreateInstance takes an InstanceType and positional
 * args, reads the args by index, then tests the flags in a fixed order per case and returns the
 * first matching variant, falling back to the plain class. Callers get back object and cast it
 * themselves, as BattleMaster does with Character. The flags are readonly, but a few cases also
 * read GlobalObject.Instance.IsTutorial, so those results can differ from what the flags alone
 * would pick.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.BattleScene.UIControllers;
using Assets.Scripts.Core.Battle.BattleCore.Arena;
using Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks.Multi;
using Assets.Scripts.Core.Battle.BattleCore.GvGFirst;
using Assets.Scripts.Core.Battle.BattleCore.GvGFirst.LimitGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.GvGSecond;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Multi;
using Assets.Scripts.Core.Battle.BattleCore.Multi.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Raid;
using Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Core.Battle.BattleCore.Skills.MultiConcretes;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial.AuraGimmick;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial.StageGimmick;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// Holds no state besides the six mode flags. Nothing stops more than one from being true; when
    /// several are, the order of checks inside each case decides. For example, with multi and raid
    /// both true, Turn gives MultiTurn and Quest gives MultiQuest.
    /// </summary>
    public class BattleActivator
    {
        /// <summary>
        /// Whenever _isMulti is checked it is checked first, so it overrides every other flag in
        /// every case that looks at it.
        /// </summary>
        private readonly bool _isMulti;
        private readonly bool _isRaid;
        private readonly bool _isTutorial;
        private readonly bool _isArena;
        private readonly bool _isGvGFirst;
        private readonly bool _isGvGSecond;

        /// <summary>
        /// The parameter order is multi, raid, arena, GvGFirst, GvGSecond, tutorial, which differs
        /// from the field order. Positional callers must follow this signature, because swapping
        /// two bools still compiles.
        /// </summary>
        public BattleActivator(bool isMulti, bool isRaid, bool isArena, bool isGvGFirst, bool isGvGSecond, bool isTutorial)
        {
            _isMulti = isMulti;
            _isRaid = isRaid;
            _isArena = isArena;
            _isTutorial = isTutorial;
            _isGvGFirst = isGvGFirst;
            _isGvGSecond = isGvGSecond;
        }

        /// <summary>
        /// There is one member per kind of object the factory can build, and each has its own case
        /// in CreateInstance.
        /// </summary>
        public enum InstanceType
        {
            Battle,
            Character,
            Turn,
            BurstAttackState,
            BurstChain,
            BurstChainState,
            ChaseAction,
            AuraGimmick,
            Quest,
            Heart,
            EnemyAttack,
            EnemyBurstAttack,
            EnemySkill,
            Skill,
            Attack,
            BurstAttack,
            BattleResultMotion,
            UISkillSelectMotion,
            UICommandMotion,
            SkillEffectElementAttack,
            SkillEffectPowerfulAttack,
            StageGimmick,
            LimitGimmick,
            AutoCommand,
            CharacterMotion,
            CharacterAnimation,
            BurstGauge,
            UIBurstAlertMotion,
            UIBurstRingMotion,
            UIMenuRetireMotion,
            UIMenuViewMotion,
            UIGuardFlickCursorMotion,
            UIBurstFlickCursorMotion,
            QuestResultMotion,
            TargetMotion,
            BattleSortingLayer,
            UIRaidOrderMotion,
            UIBattleLog,
            UIStateViewMotion,
            UISliceInMotion,
        }

        /// <summary>
        /// args is positional and its layout differs per type. Explicit casts such as (int)args[0]
        /// throw InvalidCastException on a wrong type (a boxed long is not unboxed to int) and
        /// NullReferenceException on null. The as casts instead turn a wrong type into null and
        /// pass it on. Too few args throw IndexOutOfRangeException. The default branch returns null
        /// only for a numeric value cast to InstanceType that is not one of its members.
        /// </summary>
        public object CreateInstance(InstanceType type, params object[] args)
        {
            switch (type)
            {
                // Takes no args. Only multi, raid, tutorial and GvGFirst have their own battle
                // class; arena and GvGSecond get the plain Battle.
                case InstanceType.Battle:
                    if (_isMulti)
                    {
                        return new MultiBattle();
                    }
                    else if (_isRaid)
                    {
                        return new RaidBattle();
                    }
                    else if (_isTutorial)
					{
						return new TutorialBattle();
					}
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstBattle();
                    }
                    return new Battle();
                case InstanceType.Character:
                    // Expects args[0] to be the shared BattleCharacterBase and args[1] the
                    // PlayerType. Multi and the fallback both build Character, so only tutorial
                    // changes the type made here.
                    var baseClass = (BattleCharacterBase)args[0];
                    var playerType = (BattleConstBase.PlayerType)args[1];
                    if (_isMulti)
                    {
                        return new Character(baseClass, playerType);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialCharacter(baseClass, playerType);
                    }
                    return new Character(baseClass, playerType);
                case InstanceType.Turn:
                    // Expects args[0] to be the turn count as a boxed int. Every flag except arena
                    // has its own turn class, and an arena run falls through to the plain Turn.
                    var turnCount = (int)args[0];
                    if (_isMulti)
                    {
                        return new MultiTurn(turnCount);
                    }
                    else if (_isRaid)
                    {
                        return new RaidTurn(turnCount);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstTurn(turnCount);
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondTurn(turnCount);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialTurn(turnCount);
                    }
                    return new Turn(turnCount);
                case InstanceType.BurstAttackState:
                    // Expects args[0] to be the BattleManager and args[1] the state as an int.
                    // Only multi has a variant.
                    var battleManager = (BattleManager)args[0];
                    var state = (int)args[1];
                    if (_isMulti)
                    {
                        return new MultiBurstAttackState(battleManager, state);
                    }
                    return new BurstAttackState(battleManager, state);
                case InstanceType.BurstChain:
                    // Expects args[0] to be the target GameObject. The order is multi, then
                    // tutorial; every other mode gets the plain BurstChain.
                    var target = (GameObject)args[0];
                    if (_isMulti)
                    {
                        return new MultiBurstChain(target);
                    }
					else if (_isTutorial)
					{
						return new TutorialBurstChain(target);
					}
                    return new BurstChain(target);
                case InstanceType.BurstChainState:
                    // Expects four args: the target GameObject, then the start, change and end
                    // states as ints, in that order. Swapping the ints still runs but hands each
                    // value to the wrong parameter.
                    var burstChainStateTarget = (GameObject)args[0];
                    var startState = (int)args[1];
                    var changeState = (int)args[2];
                    var endState = (int)args[3];
                    if (_isMulti)
                    {
                        return new MultiBurstChainState(burstChainStateTarget, startState, changeState, endState);
                    }
                    return new BurstChainState(burstChainStateTarget, startState, changeState, endState);
                case InstanceType.ChaseAction:
                    // Expects args[0] to be the action type as an int. The order is multi,
                    // tutorial, arena, GvGFirst, GvGSecond; raid has no branch and gets the plain
                    // ChaseAction.
                    var actionType = (int)args[0];
                    if (_isMulti)
                    {
                        return new MultiChaseAction(actionType);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialChaseAction(actionType);
                    }
                    else if (_isArena)
                    {
                        return new ArenaChaseAction(actionType);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstChaseAction(actionType);
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondChaseAction(actionType);
                    }
                    return new ChaseAction(actionType);
                case InstanceType.AuraGimmick:
                    // All three args are read before any branch: the id, the raid battle count and
                    // the category-to-int dictionary. Callers must therefore pass all three even
                    // in modes that use only two of them.
                    var id = (int)args[0];
                    var raidBattleCount = (int)args[1];
                    var auraGimmickDictionary = (Dictionary<BattleConstBase.AuraGimmickCategory, int>)args[2];

                    if (_isMulti)
                    {
                        return new MultiAuraGimmick(id, auraGimmickDictionary);
                    }
                    else if (_isRaid)
                    {
						// Raid builds the plain AuraGimmick but puts the raid battle count in the
						// first position, where every other mode puts the id.
						return new AuraGimmick(raidBattleCount, auraGimmickDictionary);
					}
                    else if (_isArena)
                    {
                        return new ArenaAuraGimmick(id, auraGimmickDictionary);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialAuraGimmick(id, auraGimmickDictionary);
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondAuraGimmick(id, auraGimmickDictionary);
                    }
                    return new AuraGimmick(id, auraGimmickDictionary);
                case InstanceType.Quest:
                    // Takes no args. Each of the six flags has its own quest class, checked in the
                    // order multi, raid, arena, tutorial, GvGFirst, GvGSecond.
                    if (_isMulti)
                    {
                        return new MultiQuest();
                    }
                    else if (_isRaid)
                    {
                        return new RaidQuest();
                    }
                    else if (_isArena)
                    {
                        return new ArenaQuest();
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialQuest();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstQuest();
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondQuest();
                    }
                    return new Quest();
                case InstanceType.Heart:
                    // Only multi and arena have heart variants.
                    if (_isMulti)
                    {
                        return new MultiHeart();
                    }
                    else if (_isArena)
                    {
                        return new ArenaHeart();
                    }
                    return new Heart();
                case InstanceType.EnemyAttack:
                    // EnemyAttack, EnemyBurstAttack and EnemySkill share one pattern: multi, then
                    // raid, then GvGFirst, otherwise the plain class. None of them takes args.
                    if (_isMulti)
                    {
                        return new MultiEnemyAttack();
                    }
                    else if (_isRaid)
                    {
                        return new RaidEnemyAttack();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstEnemyAttack();
                    }
                    return new EnemyAttack();
                case InstanceType.EnemyBurstAttack:
                    if (_isMulti)
                    {
                        return new MultiEnemyBurstAttack();
                    }
                    else if (_isRaid)
                    {
                        return new RaidEnemyBurstAttack();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstEnemyBurstAttack();
                    }
                    return new EnemyBurstAttack();
                case InstanceType.EnemySkill:
                    if (_isMulti)
                    {
                        return new MultiEnemySkill();
                    }
                    else if (_isRaid)
                    {
                        return new RaidEnemySkill();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstEnemySkill();
                    }
                    return new EnemySkill();
                case InstanceType.Skill:
                    // Expects args[0] to be the character controller that uses the skill and
                    // args[1] the skill master DTO. The variants are multi, raid and GvGFirst.
                    var skillCharacter = (AbstractCharacterController)args[0];
                    var battleSkillMaster = (BattleSkillMasterDto)args[1];
                    if (_isMulti)
                    {
                        return new MultiSkill(skillCharacter, battleSkillMaster);
                    }
                    else if (_isRaid)
                    {
                        return new RaidSkill(skillCharacter, battleSkillMaster);
                    }
                    else if (_isGvGFirst)
                    { 
                        return new GvGFirstSkill(skillCharacter, battleSkillMaster);
                    }
                    return new Skill(skillCharacter, battleSkillMaster);
                case InstanceType.Attack:
                    // Expects args[0] to be the character controller, args[1] its
                    // CharacterAnimation and args[2] an AttackMotion array.
                    var character = (AbstractCharacterController)args[0];
                    var animation = (CharacterAnimation)args[1];
                    var motion = (AttackMotion[])args[2];
                    if (_isMulti)
                    {
                        return new MultiAttack(character, animation, motion);
                    }
                    else if (_isRaid)
                    {
                        // The raid branch builds the same plain Attack as the fallback, so for
                        // this type only multi and GvGFirst produce a different class.
                        return new Attack(character, animation, motion);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstAttack(character, animation, motion);
                    }
                    return new Attack(character, animation, motion);
                case InstanceType.BurstAttack:
                    // Same layout as Attack, except args[2] is a single BurstAttackMotion rather
                    // than an array. The raid branch again yields the plain class.
                    var burstCharacter = (AbstractCharacterController)args[0];
                    var burstAnimation = (CharacterAnimation)args[1];
                    var burstMotion = (BurstAttackMotion)args[2];
                    if (_isMulti)
                    {
                        return new MultiBurstAttack(burstCharacter, burstAnimation, burstMotion);
                    }
                    else if (_isRaid)
                    {
                        return new BurstAttack(burstCharacter, burstAnimation, burstMotion);
                    }
                    return new BurstAttack(burstCharacter, burstAnimation, burstMotion);
                case InstanceType.BattleResultMotion:
                    // The controller is read with as, so a wrong type reaches the constructor as
                    // null instead of throwing.
                    var battleResultCutInController = args[0] as BattleResultCutInController;
                    if (_isMulti)
                    {
                        return new MultiBattleResultMotion(battleResultCutInController);
                    }
                    else if (_isRaid)
                    {
                        return new RaidBattleResultMotion(battleResultCutInController);
                    }
                    else if (_isArena)
                    {
                        return new ArenaBattleResultMotion(battleResultCutInController);
                    }
                    else if (GlobalObject.Instance.IsTutorial)
                    {
                        return new TutorialBattleResultMotion(battleResultCutInController);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstBattleResultMotion(battleResultCutInController);
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondBattleResultMotion(battleResultCutInController);
                    }
                    return new BattleResultMotion(battleResultCutInController);
                case InstanceType.UISkillSelectMotion:
                    var selectController = args[0] as UISkillSelectButtonController;
                    if (_isMulti)
                    {
                        return new MultiUISkillSelectMotion(selectController);
                    }
                    return new UISkillSelectMotion(selectController);
                case InstanceType.UICommandMotion:
                    // Expects args[0] to be the command controller and args[1] its
                    // UICommandAnimation, both read with as. The order is multi, arena, tutorial.
                    var commandController = args[0] as UICommandController;
                    var anim = args[1] as UICommandAnimation;
                    if (_isMulti)
                    {
                        return new MultiUICommandMotion(commandController, anim);
                    }
                    else if (_isArena)
                    {
                        return new ArenaUICommandMotion(commandController, anim);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialUICommandMotion(commandController, anim);
                    }
                    return new UICommandMotion(commandController, anim);
                case InstanceType.SkillEffectElementAttack:
                    // The arg order is the reverse of Skill: the skill master DTO comes first and
                    // the triggering character second. Only multi has a variant.
                    var elementAttackMaster = (BattleSkillMasterDto)args[0];
                    var elementAttackTrigger = (AbstractCharacterController)args[1];
                    if (_isMulti)
                    {
                        return new MultiSkillEffectElementAttack(elementAttackMaster, elementAttackTrigger);
                    }
                    return new SkillEffectElementAttack(elementAttackMaster, elementAttackTrigger);
                case InstanceType.SkillEffectPowerfulAttack:
                    // Uses the same master-then-trigger layout as the element attack. Only multi
                    // has a variant.
                    var powerfulAttackMaster = (BattleSkillMasterDto)args[0];
                    var powerfulAttackTrigger = (AbstractCharacterController)args[1];
                    if (_isMulti)
                    {
                        return new MultiSkillEffectPowerfulAttack(powerfulAttackMaster, powerfulAttackTrigger);
                    }
                    return new SkillEffectPowerfulAttack(powerfulAttackMaster, powerfulAttackTrigger);
                case InstanceType.StageGimmick:
                    // Expects two StageGimmickMasterDto values, the regular one first and the
                    // limited one second. Either may arrive as null through as.
                    var battleStageGimmickMaster = args[0] as StageGimmickMasterDto;
                    var battleLimitedStageGimmickMaster = args[1] as StageGimmickMasterDto;
                    if (_isMulti)
                    {
                        return new MultiStageGimmick(battleStageGimmickMaster, battleLimitedStageGimmickMaster);
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialStageGimmick(battleStageGimmickMaster, battleLimitedStageGimmickMaster);
                    }
                    return new StageGimmick(battleStageGimmickMaster, battleLimitedStageGimmickMaster);
                case InstanceType.LimitGimmick:
                    // All five args are read before branching: the raid limit gimmick DTO, the
                    // character, the mode, the character id and the raid battle count. The
                    // explicit casts on args[2] to args[4] throw if those are missing, so even the
                    // plain LimitGimmick, which takes none of them, needs all five.
                    var raidGimmick = args[0] as RaidLimitGimmickMasterDto;
                    var battleCharacter = args[1] as AbstractCharacterController;
                    var gimmickMode = (BattleConstBase.LimitGimmickModeType)args[2];
                    var characterId = (int)args[3];
                    var limitRaidBattleCount = (int)args[4];
                    if (_isRaid)
                    {
                        return new RaidLimitGimmick(raidGimmick, battleCharacter, gimmickMode, characterId, limitRaidBattleCount);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstLimitGimmick(raidGimmick, battleCharacter, gimmickMode, characterId, limitRaidBattleCount);
                    }
                    return new LimitGimmick();
                case InstanceType.AutoCommand:
                    // The auto controller is passed only to the plain AutoCommand; every mode
                    // variant is constructed without it. The order is multi, raid, arena,
                    // tutorial, GvGFirst, GvGSecond.
                    var uiAutoController = args[0] as UIAutoController;
                    if (_isMulti)
                    {
                        return new MultiAutoCommand();
                    }
                    else if (_isRaid)
                    {
                        return new RaidAutoCommand();
                    }
                    else if (_isArena)
                    {
                        return new ArenaAutoCommand();
                    }
                    else if (_isTutorial)
                    {
                        return new TutorialAutoCommand();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstAutoCommand();
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondAutoCommand();
                    }
                    return new AutoCommand(uiAutoController);
                case InstanceType.CharacterMotion:
                    // Multi is not checked here. Tutorial wins over GvGFirst, and every other mode
                    // gets the plain CharacterMotion.
                    var motionCharacter = args[0] as AbstractCharacterController;
                    var characterAnimation = args[1] as CharacterAnimation;
                    if (_isTutorial)
                    {
                        return new TutorialCharacterMotion(motionCharacter, characterAnimation); 
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstCharacterMotion(motionCharacter, characterAnimation);
                    }
                    return new CharacterMotion(motionCharacter, characterAnimation);
                case InstanceType.CharacterAnimation:
                    // Only GvGFirst has a variant. args[0] is the character controller, read with
                    // as.
                    var animationCharacter = args[0] as AbstractCharacterController;
                    if (_isGvGFirst)
                    {
                        return new GvGFirstCharacterAnimation(animationCharacter);
                    }
                    return new CharacterAnimation(animationCharacter);
                case InstanceType.BurstGauge:
                    // Takes no args, and only tutorial differs. The burst alert, burst ring and
                    // both flick cursor motions below follow the same tutorial-only pattern.
                    if (_isTutorial)
                    {
                        return new TutorialBurstGauge();
                    }
                    return new BurstGauge();
                case InstanceType.UIBurstAlertMotion:
                    // Expects args[0] to be the alert controller and args[1] the gauge controller,
                    // both read with as.
                    var uiBurstAlertController = args[0] as UIBurstAlertController;
                    var uiBurstGaugeController = args[1] as UIBurstGaugeController;
                    if (_isTutorial)
                    {
                        return new TutorialUIBurstAlertMotion(uiBurstAlertController, uiBurstGaugeController);
                    }
                    return new UIBurstAlertMotion(uiBurstAlertController, uiBurstGaugeController);
                case InstanceType.UIBurstRingMotion:
                    // Unlike its neighbours, args[0] here is a RectTransform rather than a
                    // controller.
                    var uiBurstRingController = args[0] as RectTransform;
                    if (_isTutorial)
                    {
                        return new TutorialUIBurstRingMotion(uiBurstRingController);
                    }
                    return new UIBurstRingMotion(uiBurstRingController);
                case InstanceType.UIMenuRetireMotion:
                    // The menu view controller is read only inside the raid branch, so other modes
                    // may call this with no args at all.
                    if (_isRaid)
                    {
                        var menuViewController = args[0] as UIMenuViewController;
                        return new RaidUIMenuRetireMotion(menuViewController);
                    }
                    else if (_isArena)
                    {
                        return new ArenaUIMenuRetireMotion();
                    }
                    else if (_isTutorial || GlobalObject.Instance.IsTutorial)
                    {
                        return new TutorialUIMenuRetireMotion();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstUIMenuRetireMotion();
                    }
                    else if (_isGvGSecond)
                    {
                        return new GvGSecondUIMenuRetireMotion();
                    }
                    return new UIMenuRetireMotion();
                case InstanceType.UIMenuViewMotion:
                    // The variants are multi, raid and GvGFirst; arena, tutorial and GvGSecond get
                    // the plain motion.
                    var uiMenuViewController = args[0] as UIMenuViewController;
                    if (_isMulti)
                    {
                        return new MultiUIMenuViewMotion(uiMenuViewController);
                    }
                    else if (_isRaid)
                    {
                        return new RaidUIMenuViewMotion(uiMenuViewController);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstUIMenuViewMotion(uiMenuViewController);
                    }
                    return new UIMenuViewMotion(uiMenuViewController);
                case InstanceType.UIGuardFlickCursorMotion:
                    var uiGuardFlickCursorController = args[0] as UIGuardFlickCursorController;
                    if (_isTutorial)
                    {
                        return new TutorialUIGuardFlickCursorMotion(uiGuardFlickCursorController);
                    }
                    return new UIGuardFlickCursorMotion(uiGuardFlickCursorController);
                case InstanceType.UIBurstFlickCursorMotion:
                    var uiBurstFlickCursorController = args[0] as UIBurstFlickCursorController;
                    if (_isTutorial)
                    {
                        return new TutorialUIBurstFlickCursorMotion(uiBurstFlickCursorController);
                    }
                    return new UIBurstFlickCursorMotion(uiBurstFlickCursorController);
                case InstanceType.QuestResultMotion:
                    // Takes no args. Only raid and GvGFirst have variants.
                    if (_isRaid)
                    {
                        return new RaidQuestResultMotion();
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstQuestResultMotion();
                    }
                    return new QuestResultMotion();
                case InstanceType.TargetMotion:
                    // Only GvGFirst has a variant; args[0] is the target controller, read with as.
                    var targetController = args[0] as TargetController;
                    if (_isGvGFirst)
                    {
                        return new GvGFirstTargetMotion(targetController);
                    }
                    return new TargetMotion(targetController);
                case InstanceType.BattleSortingLayer:
                    if (_isGvGFirst)
                    {
                        return new GvGFirstBattleSortingLayer();
                    }
                    return new BattleSortingLayer();
                case InstanceType.UIRaidOrderMotion:
                    // Raid and GvGFirst each have their own order motion, and the plain one covers
                    // every other mode.
                    var uiRaidOrderController = args[0] as UIRaidOrderController;
                    if (_isRaid)
                    {
                        return new RaidUIRaidOrderMotion(uiRaidOrderController);
                    }
                    else if (_isGvGFirst)
                    {
                        return new GvGFirstUIRaidOrderMotion(uiRaidOrderController);
                    }
                    return new UIRaidOrderMotion(uiRaidOrderController);
                case InstanceType.UIBattleLog:
                    // Raid and GvGFirst both produce RaidUIBattleLog; every other mode gets
                    // UIBattleLog.
                    if (_isRaid)
                    {
                        return new RaidUIBattleLog();
                    }
                    else if (_isGvGFirst)
                    {
                        return new RaidUIBattleLog();
                    }
                    return new UIBattleLog();
                case InstanceType.UIStateViewMotion:
                    if (_isGvGFirst)
                    {
                        return new GvGFirstUIStateViewMotion();
                    }
                    return new UIStateViewMotion();
                // Only GvGFirst has a variant; args[0] is the slice-in controller, read with as.
                case InstanceType.UISliceInMotion:
                    var uiSliceInController = args[0] as UISliceInController;
                    if (_isGvGFirst)
                    {
                        return new GvGFirstUISliceInMotion(uiSliceInController);
                    }
                    return new UISliceInMotion(uiSliceInController);
                default:
                    return null;
            }
        }
    }
}
