/*
 * Sets up the first-round GvG battle. One boss character is spawned as the visual body, and the
 * enemy characters passed in become parts placed on the boss colliders that match them. Start
 * branches on the turn count. A fresh battle runs the encounter transition before
 * LoadCompletedBattleScene, adding the stage gimmick's start routine when it is activating; a
 * resumed one loads the scene directly and reinitialises the turn after the transition animation.
 * CreateLimitGimmick reads EntityBossController, which the enemy branch of CreateInstances
 * assigns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstBattle : Battle
    {
        /// <summary> 敵の位置を設定するためのVector3を保持するフィールド </summary>
        private readonly Vector3 _entityBossPosition;

        public override void Start()
        {
            // Enemies whose IsAlive is already false play their died animation here; living ones
            // are left untouched.
            for (int index = 0; index < BattleManager.Enemies.Length; index++)
            {
                if (BattleManager.Enemies[index].Character.IsAlive.Value)
                {
                    continue;
                }

                BattleManager.Enemies[index].CharacterAnimation.Died();
            }

            // バトルリソースのロード中はバトルメニューを無効にしておく
            UIRootManager.Instance.OnMenuDisable(true);
            UIRootManager.Instance.OnChangeCommand(false, true);
            UIRootManager.Instance.FullScreenForeGrand.SetActive(false);
            // just created instance, not restarted battle
            if (BattleDataHolder.Instance.TurnCount is 0)
            {
                PrepareEnemyEncount();
                // The transition is spawned under GameResultFrontPanel and moved to first sibling,
                // so it draws beneath that panel's other children; it is destroyed only inside
                // transitionEndAction.
                var transitionController = BattleResourceManager.Instance.Spawn(BattleResourceManager.Instance.TransitionPrefab, BattleResourceManager.Instance.GameResultFrontPanel);
                transitionController.transform.SetAsFirstSibling();
                transitionController.gameObject.SetActive(true);
                // With an activating stage gimmick, its BattleStartRoutine is passed ahead of
                // destroying the transition and LoadCompletedBattleScene(false); otherwise only
                // those last two are passed.
                if (BattleManager.Battle.StageGimmick.IsActivating)
                {
                    System.Action transitionEndAction = () =>
                    {
                        BattleManager.StartCoroutineContinue(
                            BattleManager.Battle.StageGimmick.BattleStartRoutine(),
                            BattleManager.ConvertToCoroutine(() => Object.Destroy(transitionController.gameObject)),
                            LoadCompletedBattleScene(false));
                    };

                    // EnemyEncount receives transitionEndAction and is started only from the
                    // callback handed to the transition controller's AnimationActive.
                    UIRootManager.Instance.TransitionController.AnimationActive(() => { BattleManager.StartCoroutine(EnemyEncount(transitionEndAction)); });
                }
                else
                {
                    System.Action transitionEndAction = () =>
                    {
                        BattleManager.StartCoroutineContinue(
                            BattleManager.ConvertToCoroutine(() => Object.Destroy(transitionController.gameObject)),
                            LoadCompletedBattleScene(false));
                    };
                    UIRootManager.Instance.TransitionController.AnimationActive(() => { BattleManager.StartCoroutine(EnemyEncount(transitionEndAction)); });
                }
            }
            else
            {
                // On a resumed battle, LoadCompletedBattleScene(true) stops after its wait, so no
                // cut-in is shown and the menu is not re-enabled there; the turn is initialised
                // once the transition animation calls back.
                BattleManager.Instance.StartCoroutine(LoadCompletedBattleScene(true));

                UIRootManager.Instance.TransitionController.AnimationActive(() =>
                {
                    BattleManager.Instance.Turn.Init(false, true, false, true, null);
                });
            }
        }

        /// <summary>
        /// バトルファンクション呼び出し後のシーンロードが完了していることをPhotonに通知する
        /// </summary>
        /// <param name="isRestart">バトルを再開するか</param>
        private IEnumerator LoadCompletedBattleScene(bool isRestart)
        {
            var players = GvGFirstRoundPhotonManager.Instance.Room.GetPlayerList();
            // Only players with LeaderCharacterId above 0 contribute, so IDs 12, 0, 7 yield 12 and
            // 7; a room with no leaders gives an empty list.
            var friendLeaderIds = players.Where(x => x.LeaderCharacterId > 0).Select(x => x.LeaderCharacterId).ToList();
            LoadFriendLeaderAsset(friendLeaderIds);

            // Photon message dispatch is resumed before ChangeScene so the room's incoming
            // messages are processed again.
            PhotonNetwork.isMessageQueueRunning = true;
            GvGFirstRoundPhotonManager.Instance.Room.ChangeScene("BattleScene");
            // Everything after this 1.5 second wait runs only for a fresh battle: it shows the
            // player cut-in and re-enables the menu and command UI that Start disabled.
            yield return BattleYielders.WaitForSeconds(1.5f);
            if (isRestart)
            {
                yield break;
            }

            BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Player);
            UIRootManager.Instance.OnMenuEnable();
            UIRootManager.Instance.OnChangeCommand(true, false);
        }

        public override void LoadFriendLeaderAsset(List<int> characterIds)
        {
            // Each ID is mapped to its battle icon asset bundle path, and the download coroutine
            // is run through StartCoroutineContinue.
            BattleManager.Instance.StartCoroutineContinue(
                CharacterLoader.Instance.DownLoadSpriteIcon(
                    1,
                    characterIds.Select(x => CharacterAssetBundle.GetBattleIconAssetBundlePath(x)),
                    true));
        }

        /// <summary>
        /// Names the boss collider that marks a deck position; for example, an enum value of 3
        /// gives "Part-3". CreateInstances matches colliders by this name.
        /// </summary>
        public virtual string AttachedColliderObjectName(DeckPosition deckPosition)
        {
            return $"Part-{(int)deckPosition}";
        }

        public override AbstractCharacterController EntityBossController { get; set; }

        /// <summary>
        /// Players use the base creation. An enemy part gets an empty "Part{n}" holder with a
        /// "Child" object and no model. A non-part enemy loads its motion object at the parent's
        /// local origin; if that fails, loading ends, an error notice offers a return to HomeScene,
        /// and null is returned.
        /// </summary>
        protected override GameObject CreateCharacterInstance(GameObject parentObject, Character character, BattleConstBase.PlayerType playerType, bool isPart)
        {
            if (playerType == BattleConstBase.PlayerType.Player)
            {
                return base.CreateCharacterInstance(parentObject, character, playerType, isPart);
            }

            if (isPart)
            {
                var partObject = new GameObject($"Part{(int)character.DeckPosition}");
                partObject.transform.SetParent(parentObject.transform, false);
                var child = new GameObject("Child");
                child.transform.parent = partObject.transform;
                return partObject;
            }

            if (CharacterLoader.Instance.TryCreateMotion(character.CharacterId, parentObject.transform, Vector3.zero, out GameObject motionObject))
            {
                return motionObject;
            }

            GlobalNavigatorController.Instance.EndLoading();
            NoticeManager.Instance.Error("エラーが発生したため、ホームへ戻ります。", () => GlobalNavigatorController.Instance.LoadScene("HomeScene", 0f), "閉じる");
            return null;
        }

        /// <summary>
        /// For enemies, the first enemy of the first BattleMaster becomes the boss under the
        /// Position5 parent and is stored in EntityBossController. Only the part controllers are
        /// returned.
        /// </summary>
        public override AbstractCharacterController[] CreateInstances(GameObject[] parentObjects, Character[] characters, BattleConstBase.PlayerType playerType, bool isPart = false)
        {
            if (playerType == BattleConstBase.PlayerType.Player)
            {
                return base.CreateInstances(parentObjects, characters, playerType);
            }

            var battleMaster = BattleDataHolder.Instance.BattleApiModel.QuestMaster.BattleMasters.First();
            var enemyCharacterMaster = battleMaster.Enemies.First();

            var entityBossCharacter = (Character)BattleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.Character, enemyCharacterMaster, BattleConstBase.PlayerType.Enemy);
            // The boss starts at full hit points and normal state.
            entityBossCharacter.HitPoint = entityBossCharacter.MaxHitPoint.Get();
            entityBossCharacter.State.Value = BattleConstBase.CharacterState.通常;

            EntityBossController = CreateInstance(parentObjects[(int)DeckPosition.Position5], entityBossCharacter, playerType, false);
            EntityBossController.BasePosition = _entityBossPosition;
            EntityBossController.transform.parent.position = _entityBossPosition;

            // Parts are created after the boss because their placement searches the boss
            // hierarchy; passing true also finds colliders on inactive objects. A part with no
            // matching collider keeps its created position.
            var friendControllers = base.CreateInstances(parentObjects, characters, playerType, true);
            var colliders = EntityBossController.GetComponentsInChildren<Collider2D>(true);
            for (int index = 0; index < friendControllers.Length; index++)
            {
                var colider = colliders.FirstOrDefault(x => x.gameObject.name == AttachedColliderObjectName(friendControllers[index].Character.DeckPosition));
                if(colider == null)
                {
                 continue;
                }
            var colliderPosition = colider.transform.position;
                // A collider at (2, 1, 0) with offset (0.5, 0.3) places the part at (1.5, 1.3, 0).
                var collideBasePosition = new Vector3(colliderPosition.x - colider.offset.x, colider.transform.position.y + colider.offset.y, colider.transform.position.z);
                friendControllers[index].BasePosition = collideBasePosition;
                friendControllers[index].transform.parent.position = collideBasePosition;
            }

            return friendControllers;
        }

        /// <summary>
        /// Only player instances go through the base disabling; the boss and its parts are left as
        /// created.
        /// </summary>
        protected override void DisableForCreateInstance(AbstractCharacterController characterController, GameObject instance)
        {
            if (characterController.PlayerType == BattleConstBase.PlayerType.Player)
            {
                base.DisableForCreateInstance(characterController, instance);
            }
        }

        /// <summary>
        /// Without a saved LimitGauge the gimmick starts in Normal mode with gauge 0 and cast turn
        /// 0; otherwise the saved mode, gauge value and cast turn are restored.
        /// </summary>
        protected override Core.Battle.BattleCore.LimitGimmicks.LimitGimmick CreateLimitGimmick(BattleMaster battleMaster)
        {
            return (Core.Battle.BattleCore.LimitGimmicks.LimitGimmick)BattleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.LimitGimmick, battleMaster.LimitGimmickMaster,
                EntityBossController,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge == null ? BattleConstBase.LimitGimmickModeType.Normal : BattleDataHolder.Instance.BattleApiModel.LimitGauge.ModeType,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge == null ? 0 : BattleDataHolder.Instance.BattleApiModel.LimitGauge.CurrentGaugeValue,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge == null ? 0 : BattleDataHolder.Instance.BattleApiModel.LimitGauge.CurrentCastTurn);
        }
    }
}
