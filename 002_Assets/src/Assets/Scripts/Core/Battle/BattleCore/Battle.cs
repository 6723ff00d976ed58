/*
 * Runs a quest's sequence of battles on the client. It spawns enemy and party character objects
 * with their controllers, plays the run-in and cut-in when a battle begins, decides win or defeat
 * from who is alive and has finished dying, and moves on to the next battle. Shared state lives in
 * reactive properties (Count, IsEnd, BattleStatus, IsPreparingNextBattle) and in each
 * BattleMaster's BattleStatus, which Init, JudgeEnd and MoveNextBattleCoroutine write so the next
 * battle can be found. The usual order is Init for a battle count, Start or NextStart for the
 * entry, and JudgeEnd after actions. LateUpdate then polls IsEnd and either starts the result
 * animation on the last battle or runs MoveNextBattleCoroutine, which waits for downloads,
 * destroys the old enemies and calls Init again.
 */
using Burst.Shared.Dto.Battle;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    using Assets.Scripts.Components.Common;
    using Assets.Scripts.Extensions;
    using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
    using Assets.Scripts.Core.Battle.BattleCore.PassiveSkills;
    using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;
    using Burst.Shared.Dto.Character;
    using System;

    // NOTE: モンスターとパーティメンバーのみ生成する
    // NOTE: 「IsPart」はトリプルマッチ対応で追加させていただきました
    public class Battle : ICount
    {
        /// <summary>
        /// Taken once from the BattleManager singleton in the constructor, so a Battle has to be
        /// created after that instance exists. Players, enemies, quest masters and turn state are
        /// all read through it.
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// True from the start of MoveNextBattleCoroutine until NextStart's turn-init callback
        /// clears it. LateUpdate checks it so the move to the next battle is started only once
        /// while one is in progress.
        /// </summary>
        public readonly IReactiveProperty<bool> IsPreparingNextBattle;

        public Battle()
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            IsEnd = new ReactiveProperty<bool>(false);
            Count = new ReactiveProperty<int>(0);
            IsPreparingNextBattle = new ReactiveProperty<bool>(false);
            BattleStatus = new ReactiveProperty<BattleConstBase.BattleStatus>(BattleConstBase.BattleStatus.バトル前);
            // Count is 1 after this call, so it numbers the battle being fought. With three
            // BattleMasters, IsLast becomes true only after two more increments.
            Increment();
        }

        public StageGimmick StageGimmick { get; set; }

        public LimitGimmick LimitGimmick { get; set; }

        /// <summary>
        /// Counts the battles reached in this quest. Initialize sets it to 0, Increment adds to it,
        /// and IsLast compares it with the number of BattleMasters.
        /// </summary>
        public IReactiveProperty<int> Count { get; private set; }

        public IReactiveProperty<bool> IsEnd { get; set; }

        public IReactiveProperty<BattleConstBase.BattleStatus> BattleStatus { get; set; }
        
        /// <summary>
        /// BattleCount of the battle being fought. Init sets it from the master it finds, and
        /// JudgeEnd and NextStart look up the master with this value using First, which throws if
        /// none matches.
        /// </summary>
        public int CurrentBattleCount { get; set; }

        /// <summary>
        /// Gate for LateUpdate: the next battle starts only while this is true.
        /// MoveNextBattleCoroutine sets it back to false, and nothing in this class sets it to
        /// true.
        /// </summary>
        public bool CanChange { get; set; }

        public bool IsJudgeEnd
        {
            get
            {
                // A side has lost when none of its members is alive and every member still present
                // has IsCompletedDead. Where(x => x) uses Unity's object-to-bool conversion to
                // skip destroyed controllers. Example: if two enemies are not alive but one is
                // still finishing its death, enemies is 0 yet All(...) is false, so the result
                // stays false until that one completes.
                var players = BattleManager.Players.Count(x => x.Character.IsAlive.Value);
                var enemies = BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
                if(players == 0 && BattleManager.Players.Where(x => x).All(x => x.IsCompletedDead)
                    || enemies == 0 && BattleManager.Enemies.Where(x => x).All(x => x.IsCompletedDead))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsLast
        {
            // True when Count equals the number of BattleMasters, e.g. Count 3 with three masters.
            // LateUpdate uses it to end the quest instead of moving on.
            get { return BattleManager.QuestMaster.BattleMasters.Length == Count.Value; }
        }

        /// <summary>
        /// サーバー認識エラーが発生したか（バトル終了時のサーバ通信）
        /// </summary>
        public bool HasNetworkError { get; set; }

        /// <summary>
        /// 指定したオブジェクトの子要素にキャラクターインスタンスを生成する
        /// </summary>
        /// <param name="parentObject"></param>
        /// <param name="character"></param>
        /// <param name="playerType"></param>
        /// <param name="isPart"></param>
        /// <returns></returns>
        protected virtual GameObject CreateCharacterInstance(GameObject parentObject, Character character, BattleConstBase.PlayerType playerType, bool isPart)
        {
            GameObject motion;
            // Asks CharacterLoader for the character's motion under the parent at local zero. On
            // failure it ends loading, shows an error notice whose close action loads HomeScene,
            // and returns null.
            if (!SingletonMonoBehaviour<CharacterLoader>.Instance.TryCreateMotion(character.CharacterId, parentObject.transform, Vector3.zero, out motion))
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                NoticeManager.Instance.Error("エラーが発生したため、ホームへ戻ります。", () =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                }, "閉じる");
                return null;
            }

            // Adds a 2D box collider 1 wide and 1.5 high, with its centre 0.8 above the object's
            // origin.
            var collider = motion.AddComponent<BoxCollider2D>();
            collider.offset = new Vector2(0, 0.8f);
            collider.size = new Vector2(1, 1.5f);

            return motion;
        }

        /// <summary>
        /// 指定したオブジェクトの子要素にキャラクターインスタンスを生成する
        /// </summary>
        /// <param name="parentObject"></param>
        /// <param name="character"></param>
        /// <param name="playerType"></param>
        /// <param name="isPart"></param>
        /// <returns></returns>
        protected AbstractCharacterController CreateInstance(GameObject parentObject, Character character, BattleConstBase.PlayerType playerType, bool isPart)
        {
            // CreateCharacterInstance is virtual, so subclasses can change how the motion object
            // is made. The steps below then set up the background, tag, position and controller on
            // whatever it returns.
            var motion = this.CreateCharacterInstance(parentObject, character, playerType, isPart);

            //バーストバックグラウンドを設定
            if (character.BurstAttackMotion != null && character.BurstAttackMotion.BackGroundId > 0)
            {
                // Runs only when the burst motion names a background id above zero. The renderer
                // is searched among all children, inactive ones included, by the BurstBackGround
                // tag, and the sprite is replaced only if both the renderer and the loader's asset
                // exist.
                var background = motion.GetComponentsInChildren<SpriteRenderer>(true).FirstOrDefault(x => x.gameObject.CompareTag("BurstBackGround"));
                Sprite sprite;
                if (background != null && SingletonMonoBehaviour<CharacterLoader>.Instance.TryGetBurstBackGroundAsset(character.BurstAttackMotion.BackGroundId, out sprite))
                {
                    background.sprite = sprite;
                }
            }

            //テスト用のPlayerControllerを削除
            if (motion.GetComponentsInChildren<PlayerController>(true).Any())
            {
                // Only the first PlayerController found is destroyed. Unity's Destroy takes effect
                // later in the frame, so that component is still present while the new controller
                // is added below.
                UnityEngine.Object.Destroy(motion.GetComponentsInChildren<PlayerController>(true).First());
            }

            AbstractCharacterController controller;
            // Players and enemies differ in tag, side position table and controller type. Both
            // tables are indexed by DeckPosition directly, and the controller is added to the
            // motion's first child rather than its root. Enemies are also rotated about the Y axis
            // by the controller's Direction.
            if (playerType == BattleConstBase.PlayerType.Player)
            {
                motion.gameObject.tag = "Player";
                motion.transform.position = BattleConst.PlayerSidePositions[character.DeckPosition];
                controller = motion.transform.GetChild(0).gameObject.AddComponent<PlayerController>();
                // BasePosition is the spot the run-in and run-out coroutines move toward, so it
                // must match the position set just above.
                controller.BasePosition = BattleConst.PlayerSidePositions[character.DeckPosition];
            }
            else
            {
                motion.tag = "Enemy";
                motion.transform.position = BattleConst.EnemySidePositions[character.DeckPosition];
                controller = motion.transform.GetChild(0).gameObject.AddComponent<EnemyController>();
                motion.transform.localRotation = Quaternion.Euler(0, controller.Direction, 0);
                controller.BasePosition = BattleConst.EnemySidePositions[character.DeckPosition];
            }

            controller.PlayerType = playerType;
            character.SetCharacterController(controller);
            controller.Character = character;
            // Ordinary characters get their own sorting layer and layer properties. Parts share
            // the EntityBossController's reactive properties, so a layer change on that boss
            // applies to every part. EntityBossController must therefore be set before parts are
            // created.
            controller.SortingLayerName = !isPart ? new ReactiveProperty<string>() : EntityBossController.SortingLayerName;
            controller.Layer = !isPart ? new ReactiveProperty<int>(ClientConst.DefaultLayer) : EntityBossController.Layer;

            //パッシブスキル設定。
            var passive = character.PassiveSkillMasters != null ? character.PassiveSkillMasters[0] : null;
            // The first passive master is the regular one, and a second, present when the array
            // holds two or more, is passed as the extra passive. With a null array both are null.
            // A non-null array must hold at least one entry because index 0 is read directly.
            var thirdAnniversaryPassive = character.PassiveSkillMasters != null && character.PassiveSkillMasters.Length >= 2 ? character.PassiveSkillMasters[1] : null;
            controller.Character.PassiveSkill = PassiveSkillFactory.CreateInstance(passive, thirdAnniversaryPassive, controller);

            // Characters already dead when spawned are initialised, marked IsCompletedDead and
            // hidden, so end-of-battle checks treat them as finished at once.
            if (!character.IsAlive.Value)
            {
                DisableForCreateInstance(controller, motion);
            }

            return controller;
        }

        /// <summary>
        /// 渡されたキャラクター情報からキャラクターインスタンスを生成する
        /// </summary>
        /// <param name="parentObjects"></param>
        /// <param name="characters"></param>
        /// <param name="playerType"></param>
        /// <param name="isPart"></param>
        /// <returns></returns>
        public virtual AbstractCharacterController[] CreateInstances(GameObject[] parentObjects, Character[] characters, BattleConstBase.PlayerType playerType, bool isPart = false)
        {
            var charControllers = new List<AbstractCharacterController>();

            for (var i = 0; i < characters.Length; i++)
            {
                var j = i;
                // Each character picks its parent by its 1-based DeckPosition, so DeckPosition 1
                // uses parentObjects[0]. The result keeps the order of the characters array, not
                // the order of positions.
                var parentObject = parentObjects[(int)characters[i].DeckPosition - 1];

                var controller = CreateInstance(parentObject, characters[j], playerType, isPart);

                charControllers.Add(controller);
            }

            return charControllers.ToArray();
        }

        protected virtual void DisableForCreateInstance(AbstractCharacterController characterController, GameObject instance)
        {
            // Init runs before IsCompletedDead is set, so nothing Init resets can clear the flag.
            // SetActive(false) then hides the whole motion object.
            characterController.Init();
            characterController.IsCompletedDead = true;
            instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// バトル開始処理を行う
        /// </summary>
        public virtual void Start()
        {
            // Menus and commands stay disabled during the entry. Both branches of
            // transitionEndAction re-enable them after the cut-in.
            SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(false, true);
            SingletonMonoBehaviour<UIRootManager>.Instance.FullScreenForeGrand.SetActive(false);

            // cutIn waits until the end of the frame and then shows the player cut-in. It is a
            // single enumerator object, placed in whichever chain is built below.
            var cutIn = BattleManager.WaitCoroutine(Yielder.BattleYielders.WaitForEndOfFrame(),
                () =>
                {
                    BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Player);
                });

            Action transitionEndAction;
            // With an active stage gimmick, its BattleStartRoutine comes first, then the cut-in,
            // then the menu and command re-enable. Otherwise the chain starts at the cut-in.
            if (StageGimmick.IsActivating) transitionEndAction = () => BattleManager.StartCoroutineContinue(StageGimmick.BattleStartRoutine(), cutIn,
                    BattleManager.ConvertToCoroutine(() =>
                    {
                        SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
                        SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(true, true);
                    }));
            else transitionEndAction = () => BattleManager.StartCoroutineContinue(cutIn,
                    BattleManager.ConvertToCoroutine(() =>
                    {
                        SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
                        SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(true, true);
                    }));

            // 演出開始
            PrepareEnemyEncount();
            // PrepareEnemyEncount has already moved the party 6 units to the right so EnemyEncount
            // can run them back in. A transition object is spawned on the result front panel and
            // placed first among its siblings; transitionEndAction destroys it.
            var transitionController = SingletonMonoBehaviour<BattleResourceManager>.Instance.Spawn<TransitionController>(
                                          SingletonMonoBehaviour<BattleResourceManager>.Instance.TransitionPrefab,
                                          SingletonMonoBehaviour<BattleResourceManager>.Instance.GameResultFrontPanel);
            transitionController.transform.SetAsFirstSibling();
            transitionController.gameObject.SetActive(true);
            // Appending builds a new delegate held in the same local. The lambda given to
            // AnimationActive captures the variable, so it sees this appended version. On
            // completion, the first part hands the chain to StartCoroutineContinue; then
            // AutoCommand becomes clickable and the transition object is destroyed.
            transitionEndAction += () =>
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.CanClick = true;
                UnityEngine.Object.Destroy(transitionController.gameObject);
            };

            // When the UI transition calls back, the run-in coroutine starts and, once the party
            // is in place, calls transitionEndAction.
            SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(
                () => { BattleManager.StartCoroutine(EnemyEncount(transitionEndAction)); });
        }

        // 次のバトルの場合
        public virtual void NextStart(Action turnInitCompleteAction = null)
        {
            var battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            // The battle count is bumped on the BattleManager's Battle before anything else.
            battleManager.Battle.Increment();

            this.BattleManager.Turn.OnHide();

            // transitionBegin moves the party off to the right and starts the UI transition
            // without a completion callback.
            var transitionBegin = battleManager.ConvertToCoroutine(() =>
            {
                battleManager.Battle.PrepareEnemyEncount();

                // 演出開始
                SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(null);
            });

            // uiInvisible hides the stage progress bar and then waits 0.2 seconds.
            var uiInvisible = battleManager.ConvertToCoroutine(() =>
            {
                // ターン演出
                SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.gameObject.SetActive(false);
            },
                Yielder.BattleYielders.WaitForSeconds(0.2f));

            // += works even when the argument is null; the result is then just this lambda. It
            // shows the turn UI, clears IsPreparingNextBattle so LateUpdate can act again, and
            // makes AutoCommand clickable.
            turnInitCompleteAction += () =>
            {
                // ターンが出始めてからアクションを起こす
                this.BattleManager.Turn.OnShow();
                battleManager.Battle.IsPreparingNextBattle.Value = false;
                SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.CanClick = true;
            };

            // turnInit is shared by both branches below. A normal battle calls it directly; a boss
            // battle calls it from the boss banner's callback.
            Action turnInit = () => { battleManager.Turn.Init(false, true, true, false, turnInitCompleteAction); };

            // Looks up the master for CurrentBattleCount, which Init must already have set for the
            // new battle; First throws if none matches. The first enemy flagged IsBoss, if any,
            // selects the boss path.
            var enemyMaster = BattleManager.QuestMaster.BattleMasters.First(x => x.BattleCount == BattleManager.Battle.CurrentBattleCount);
            var boss = enemyMaster.Enemies.FirstOrDefault(x => x.IsBoss);

            Action transitionAfterEnemyEncount;
            if (boss == null)
            {
                // ターン開始
                transitionAfterEnemyEncount = turnInit;
            }
            else
            {
                // Boss path: the banner is set up, and right after that the camera moves to the
                // boss's BasePosition. When the banner calls back, a coroutine waits 0.1 seconds,
                // then returns the camera home and hides the banner. turnInit is called straight
                // after that coroutine starts, without waiting for it.
                transitionAfterEnemyEncount = () =>
                {
                    SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.BossController.SetBoss(
                    boss,
                    () =>
                    {
                        BattleManager.StartCoroutine(
                            BattleManager.WaitCoroutine(
                                Yielder.BattleYielders.WaitForSeconds(0.1f),
                                new UnityEngine.Events.UnityAction(() =>
                                {              
                                    SingletonMonoBehaviour<CameraController>.Instance.OnHomePosition(false);
                                    SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.BossController.gameObject.SetActive(false);    
                                })
                                ));
                        turnInit();
                    });
                    SingletonMonoBehaviour<CameraController>.Instance.OnEncountBoss(boss.CharacterController.BasePosition);
                };
            }

            // Creating the enumerator runs none of its body. It is handed to
            // StartCoroutineContinue after the other two steps, in the order begin, hide UI,
            // run-in.
            var enemyEncount = battleManager.Battle.EnemyEncount(transitionAfterEnemyEncount);

            battleManager.StartCoroutineContinue(transitionBegin, uiInvisible, enemyEncount);
        }

        public void PrepareEnemyEncount()
        {
            // Places each player's root (the controller's parent) 6 units right of its
            // BasePosition; EnemyEncount then runs them back.
            BattleManager.Players.ForEach(x => x.transform.parent.position = x.BasePosition + new Vector3(6f, 0f));
        }

        public IEnumerator EnemyEncount(Action completeAction)
        {
            // Each frame, players not yet at their base run toward it; the loop ends once all
            // report IsBasePosition, which depends on RunForward reaching it. Then all stop
            // running, 0.3 seconds pass, and completeAction runs if given. Example: base x 2 and
            // start x 8 take several frames of RunForward until x reaches 2.
            while (BattleManager.Players.Any(x => !x.IsBasePosition))
            {
                BattleManager.Players.Where(x => !x.IsBasePosition)
                    .ForEach(x => x.CharacterMotion.RunForward(x.BasePosition.x, x.BasePosition.y));
                yield return null;
            }
            this.BattleManager.Players.ForEach(x => x.CharacterAnimation.RunEnd());

            // 移動停止時に0.3秒待つ
            yield return Yielder.BattleYielders.WaitForSeconds(0.3f);

            // ターン演出
            if (completeAction != null)
            {
                completeAction();
            }
        }

        public IEnumerator WinningRun(GameObject win)
        {
            // AutoCommand clicks are disabled for the whole exit run, and this method never turns
            // them back on.
            SingletonMonoBehaviour<UIRootManager>.Instance.AutoCommand.CanClick = false;

            // The target is 15 units left of each base. Unity's Vector3 comparison uses a small
            // tolerance, so the loop ends once every root is within it of BasePosition + (-15, 0).
            // Example: base (3, 0) gives target (-12, 0).
            Vector3 offset = new Vector3(-15f, 0);
            while (BattleManager.Players.Any(x => x.transform.parent.position != x.BasePosition + offset))
            {
                BattleManager.Players.Where(x => x.transform.parent.position != x.BasePosition + offset)
                    .ForEach(x => x.CharacterMotion.RunForward((x.BasePosition + offset).x, (x.BasePosition + offset).y));
                yield return null;
            }
            this.BattleManager.Players.ForEach(x => x.CharacterAnimation.RunEnd());

            if (win.activeInHierarchy)
            {
                yield return null;
            }
        }

        public void JudgeEnd()
        {
            // Defeat is checked before victory, so if both sides are down and finished the result
            // is 敗北. A side counts only when none of its members is alive and all of them have
            // IsCompletedDead. If anyone is still dying, IsEnd becomes false and a later call
            // decides.
            var players = BattleManager.Players.Count(x => x.Character.IsAlive.Value);
            if(players <= 0)
            {
                if(BattleManager.Players.All(x => x.IsCompletedDead))
                {
                    BattleStatus.Value = BattleConstBase.BattleStatus.敗北;
                    // All remaining controllers, with Unity-null ones filtered out, return to the
                    // idle animation once the battle is decided.
                    BattleManager.AllCharacterControllers.Where(x => x).ForEach(x => x.CharacterAnimation.Idle());
                    
                    // The result is copied onto the current BattleMaster so
                    // MoveNextBattleCoroutine skips battles no longer in state バトル前. First throws
                    // if CurrentBattleCount matches no master, so Init must have run for this
                    // battle.
                    var battleMaster = BattleManager.QuestMaster.BattleMasters.First(x => x.BattleCount == CurrentBattleCount);
                    battleMaster.BattleStatus = BattleStatus.Value;

                    IsEnd.Value = true;
                    return;
                }
            }
            var enemies = BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
            if(enemies <= 0)
            {
                if(BattleManager.Enemies.All(x => x.IsCompletedDead))
                {
                    BattleStatus.Value = BattleConstBase.BattleStatus.勝利;
                    BattleManager.AllCharacterControllers.Where(x => x).ForEach(x => x.CharacterAnimation.Idle());

                    var battleMaster = BattleManager.QuestMaster.BattleMasters.First(x => x.BattleCount == CurrentBattleCount);
                    battleMaster.BattleStatus = BattleStatus.Value;
                    
                    IsEnd.Value = true;
                    return;
                }
            }

            // Reached when neither side has finished. It also clears an earlier true, so IsEnd
            // always reflects the latest check.
            IsEnd.Value = false;
        }

        public void Initialize()
        {
            // Resets the battle counter; a later Increment brings it back to 1.
            Count.Value = 0;
        }

        public void Increment(int count = 1)
        {
            Count.Value += count;
        }

        public virtual AbstractCharacterController[] CreateEnemyInstance(BattleMaster battleMaster)
        {
            // Enemies are spawned under BattleManager.EnemyParentObjects as non-part characters.
            // The method is virtual, so this default can be replaced.
            var charControllers = this.CreateInstances(BattleManager.EnemyParentObjects, battleMaster.Enemies, BattleConstBase.PlayerType.Enemy);
            return charControllers;
        }

        /// <summary>
        /// バトル開始前の初期化処理を行う
        /// </summary>
        /// <param name="battleCount"></param>
        /// <param name="isRestart"></param>
        public virtual bool Init(int battleCount, bool isRestart)
        {
            // Returns false and changes nothing when no master has this battleCount. Otherwise the
            // status becomes バトル中 on both this Battle and the master, so that master is no longer
            // picked as the next battle.
            var battleMaster = BattleManager.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == battleCount);
            if (battleMaster == null) return false;
            CurrentBattleCount = battleMaster.BattleCount;
            BattleStatus.Value = BattleConstBase.BattleStatus.バトル中;
            battleMaster.BattleStatus = BattleStatus.Value;

            // クエスト継続の場合ショウ終わる
            if (!isRestart)
            {
                // Turn.IsShow is set only when not restarting. Attack start and turn side are
                // reset every time, so the player side always takes the first turn.
                BattleManager.Turn.IsShow = true;
            }
            BattleManager.Turn.IsAttackStart = false;
            BattleManager.Turn.SetTurnSide(BattleConstBase.PlayerType.Player);

            // The burst gauge is set to 0, burst cancel is turned off, and the combo is reset
            // before the new enemies exist.
            BattleManager.BurstAttackState.BurstGauge.Initialize(0f);
            BattleManager.BurstAttackState.SetCancelBurstAttack(false);

            BattleManager.Combo.Initialize();

            // New enemy controllers are created and registered. The target is the selector's first
            // candidate, or failing that the first enemy; with no enemies at all, no target is
            // set.
            var charControllers = this.CreateEnemyInstance(battleMaster);
            BattleManager.SetEnemyControllers(charControllers);
            var characterController = BattleManager.EnemyTargetSelector(BattleManager.GetTargetCharacterController()).FirstOrDefault();
            if (characterController == null)
            {
                var enemy = BattleManager.Enemies.FirstOrDefault();
                if (enemy != null)
                {
                    BattleManager.TrySetTargetDeckPosition(enemy.Character.DeckPosition);
                }
            }
            else
            {
                BattleManager.TrySetTargetDeckPosition(characterController.Character.DeckPosition);
            }

            // characterの情報を更新する
            BattleManager.Players.ForEach(x =>
            {
                // Attack state is cleared only for players that have an Attack. Status is reset
                // every time, while buffs and abnormal states are reset only when isRestart is
                // false.
                if (x.Attack != null)
                {
                    x.Attack.InitializeCount();
                    x.Attack.InitializeQueue();
                    x.Attack.Result.Clear();
                }
                x.Character.ResetStatus();

                // 引き継ぐ
                if (!isRestart)
                {
                    x.Character.ResetBuff();
                }
                if (!isRestart)
                {
                    x.Character.InitializeAbnormalState();
                }
            });
            // The gauge is set to 0 again after the player reset, and then the burst attack state
            // is initialised.
            BattleManager.BurstAttackState.BurstGauge.Initialize(0f);
            BattleManager.BurstAttackState.Initialize();

            // 「必殺を打っても対象のキャラクターの耐えるダメージ数がリセットされない」対応 (バグ133)
            if (!isRestart)
            {
                // Shield-break flags are cleared on every character, enemies included, but only
                // when not restarting.
                BattleManager.AllCharacterControllers.ForEach(x =>
                {
                    x.Character.IsShieldBreak.Value = false;
                });
            }

            // The stage gimmick is built by BattleActivator from the master's two stage gimmick
            // masters, and then Create is called. The cast expects the activator to return a
            // StageGimmick for this instance type.
            this.StageGimmick = (StageGimmick) BattleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.StageGimmick, battleMaster.StageGimmickMaster01, battleMaster.StageGimmickMaster02);

            this.StageGimmick.Create();

            this.LimitGimmick = CreateLimitGimmick(battleMaster);

            // Sorting layers are applied and the camera returned home once all characters exist.
            BattleManager.BattleSortingLayer.SetCharacterSortingLayer(true);
            SingletonMonoBehaviour<CameraController>.Instance.OnHomePosition(false);

            return true;
        }

        /// <summary>
        /// Builds the limit gimmick from the master's LimitGimmickMaster plus the gauge state in
        /// BattleApiModel. When LimitGauge is null, it falls back to mode Normal, gauge 0 and cast
        /// turn 0.
        /// </summary>
        protected virtual LimitGimmick CreateLimitGimmick(BattleMaster battleMaster)
        {
            // NOTE: 新旧対応中のためnull扱いを行っている
            return (LimitGimmick)BattleManager.BattleActivator.CreateInstance(
                BattleActivator.InstanceType.LimitGimmick
                , battleMaster.LimitGimmickMaster
                , null
                , SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge != null
                    ? SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge.ModeType
                    : BattleConstBase.LimitGimmickModeType.Normal
                , SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge != null
                    ? SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge.CurrentGaugeValue
                    : 0
                , SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge != null
                    ? SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.LimitGauge.CurrentCastTurn
                    : 0);
        }

        /// <summary>
        /// 一緒に戦うプレイヤーのリーダーを読み込む。レイドと聖戦だけが行う
        /// </summary>
        public virtual void LoadFriendLeaderAsset(List<int> characterIds)
        {
        }

        public void LateUpdate()
        {
            // Does nothing until IsEnd is true. On the last battle, it starts the result animation
            // only when the status is 勝利 and the animation is not already running, so repeated
            // calls start it once; a defeat on the last battle does nothing here. Otherwise, the
            // next battle starts when CanChange is set and no move is in progress.
            if (IsEnd.Value)
            {
                if (IsLast)
                {
                    if (this.BattleStatus.Value == BattleConstBase.BattleStatus.勝利)
                    {
                        if (!SingletonMonoBehaviour<QuestResultController>.Instance.QuestResultMotion.IsExecuteAnimation)
                        {
                            SingletonMonoBehaviour<QuestResultController>.Instance.OnAnimationStart();
                        }
                    }
                    return;
                }

                if (CanChange && !IsPreparingNextBattle.Value)
                {
                    this.MoveNextBattle();
                }
            }
        }

        protected virtual void MoveNextBattle()
        {
            // The current count is passed by value, so the coroutine looks up the battle that just
            // ended even after CurrentBattleCount changes.
            BattleManager.StartCoroutine(MoveNextBattleCoroutine(this.CurrentBattleCount));
        }

        protected IEnumerator MoveNextBattleCoroutine(int currentBattleCount)
        {
            // Both flags are flipped before any yield, so LateUpdate in later frames does not
            // start a second coroutine.
            CanChange = false;
            IsPreparingNextBattle.Value = true;
            BattleManager.BattleResultCutInController.BattleResultMotion.DisabledWin();
            SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(true);
            // Per-battle state is reset: stage gimmick, chase action and burst history.
            this.StageGimmick.Initialize();
            SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.Initialize();
            this.BattleManager.BurstAttackState.ResetHistory();

            // The finished battle's status is written back to its master; without such a master
            // the coroutine stops here.
            var battleMaster = BattleManager.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == currentBattleCount);
            if (battleMaster == null) yield break;
            battleMaster.BattleStatus = BattleStatus.Value;

            //  BattleStatus.ValueがWinの場合、最終バトルもMoveNextBattle()の所に来る為、最終バトルは下記の処理を通らないように対応
            var nextBattleMaster = BattleManager.QuestMaster.BattleMasters.FirstOrDefault(x => (x.BattleCount != CurrentBattleCount && x.BattleStatus == BattleConstBase.BattleStatus.バトル前));
            // The next battle is the first master in array order, other than the current one, that
            // is still in state バトル前. Example: with counts 1, 2, 3 and battle 1 just won, it picks
            // 2. If none is left, the coroutine stops.
            if (nextBattleMaster == null) yield break;

            var battleCount = nextBattleMaster.BattleCount;
            // CurrentBattleCount switches to the new battle before the downloads, so later lookups
            // use it.
            CurrentBattleCount = battleCount;

            SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.gameObject.SetActive(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.SetTextData(true);
            // スライドの方法を変えたので最初は一度待つ（true背景が正しく変更されないため）
            yield return null;

            // クエスト切り替えのタイミングでのダウンロード/DL確認中の検出
            while (SingletonMonoBehaviour<CharacterLoader>.Instance.IsDownLoading)
            {
                yield return Yielder.BattleYielders.WaitForSeconds(0.5f);
            }

            // After any running character download ends, this loop polls every 0.5 seconds until
            // the enemies for battleCount are loaded. While idle and incomplete, it shows a retry
            // notice unless one is already visible. Retry sets both retry flags and re-enables
            // both loaders, and the next pass downloads the enemies again behind the loading
            // screen.
            var retryDownLoadEnemy = false;
            var retryDownLoadEffect = false;
            while (!SingletonMonoBehaviour<CharacterLoader>.Instance.IsCompleted(battleCount))
            {
                if (retryDownLoadEnemy && !SingletonMonoBehaviour<CharacterLoader>.Instance.IsDownLoading)
                {
                    retryDownLoadEnemy = false;
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                    yield return BattleManager.StartCoroutine(SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadEnemy(battleCount, false));
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                }
                else if (!NoticeManager.Instance.NoticeShortController.gameObject.activeSelf && !SingletonMonoBehaviour<CharacterLoader>.Instance.IsDownLoading)
                {
                    NoticeManager.Instance.CreateNoticeShort("リソースダウンロード失敗", "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ",
                        () =>
                        {
                            retryDownLoadEnemy = true;
                            retryDownLoadEffect = true;
                            SingletonMonoBehaviour<CharacterLoader>.Instance.CanDownLoad = true;
                            SingletonMonoBehaviour<BattleEffectLoader>.Instance.CanDownLoad = true;
                        });
                }

                yield return Yielder.BattleYielders.WaitForSeconds(0.5f);
            }

            // Effects go through the same wait, notice and retry pattern once the characters are
            // done; their retry runs DownLoadEffects with battleCount - 1.
            while (SingletonMonoBehaviour<BattleEffectLoader>.Instance.IsDownLoading)
            {
                yield return Yielder.BattleYielders.WaitForSeconds(0.5f);
            }
            while (!SingletonMonoBehaviour<BattleEffectLoader>.Instance.IsCompleted(battleCount))
            {
                if (retryDownLoadEffect && !SingletonMonoBehaviour<BattleEffectLoader>.Instance.IsDownLoading)
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                    yield return BattleManager.StartCoroutine(SingletonMonoBehaviour<BattleEffectLoader>.Instance.DownLoadEffects(battleCount - 1));
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                }
                else if (!NoticeManager.Instance.NoticeShortController.gameObject.activeSelf && !SingletonMonoBehaviour<BattleEffectLoader>.Instance.IsDownLoading)
                {
                    NoticeManager.Instance.CreateNoticeShort("リソースダウンロード失敗", "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ",
                        () =>
                        {
                            retryDownLoadEffect = true;
                            SingletonMonoBehaviour<BattleEffectLoader>.Instance.CanDownLoad = true;
                        });
                }

                yield return Yielder.BattleYielders.WaitForSeconds(0.5f);
            }

            // The progress slide starts, and a frame passes before the old enemies are removed.
            SingletonMonoBehaviour<UIRootManager>.Instance.UIStageProgress.OnSlideProgress(true);
            yield return null;

            // Destroys each enemy's root object. Unity performs the destruction later in the
            // frame, and the following yield lets it complete before Init creates the new enemies.
            this.BattleManager.Enemies.ForEach(x => UnityEngine.Object.Destroy(x.transform.parent.gameObject));
            yield return null;

            // Downloads for the following battle (enemies for battleCount + 1, effects with
            // argument battleCount) start without being waited on, so they load while this battle
            // runs.
            var downLoadEnemy = SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadEnemy(battleCount + 1, true);
            var downLoadEffect = SingletonMonoBehaviour<BattleEffectLoader>.Instance.DownLoadEffects(battleCount);
            BattleManager.StartCoroutineContinue(downLoadEnemy, downLoadEffect);

            yield return null;

            // battleCount came from an existing master, so Init finds it and creates the new
            // enemies and gimmicks.
            Init(battleCount, false);

            yield return null;

            BattleManager.BattleSortingLayer.SetCharacterSortingLayer(true);


            yield return null;

            // Clearing IsEnd last ends the switch. IsPreparingNextBattle stays true until
            // NextStart's turn callback clears it.
            IsEnd.Value = false;
        }

        public virtual bool IsBattleLoaded { get; set; }

        public virtual bool IsPreparingReadyBattle { get; protected set; }

        public virtual bool IsPreparingReadyNextBattle { get; protected set; }
        
        /// <summary>
        /// Boss controller whose layer properties parts share in CreateInstance; it has to be set
        /// before any part is created.
        /// </summary>
        public virtual AbstractCharacterController EntityBossController { get; set; }

        public virtual void SendReadySelfNextBattle()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadySelfNextBattle(int readyUid)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadySelfNextBattle()
        {
            throw new NotImplementedException();
        }

        public virtual void SendReadyAllNextBattle()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyAllNextBattle(int currentBattleCount, int playerUserId, int orderNumber)
        {
            throw new NotImplementedException();
        }
    }
} 
