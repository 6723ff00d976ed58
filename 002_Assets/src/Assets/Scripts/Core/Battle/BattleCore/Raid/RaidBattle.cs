/*
 * Starts the raid battle scene. It first locks the menu and commands, then follows one of two
 * paths. On first entry (turn count 0) it prepares the encounter, shows a transition, optionally
 * plays the stage gimmick's intro and then finishes loading. On reconnection it finishes loading
 * in restart mode and re-initializes the turn. LoadCompletedBattleScene loads the friend leader
 * icons, resumes Photon message handling, switches the room scene and waits. Only on first entry
 * does it then show the player cut-in and unlock the menu and commands. CreateLimitGimmick finds
 * the boss controller and builds the gimmick from the saved gauge state.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    /// <summary>
    /// レイドバトル
    /// </summary>
    public class RaidBattle : Battle
    {
        /// <summary>
        /// スタート処理
        /// </summary>
        public override void Start()
        {
            // The menu and commands stay locked until LoadCompletedBattleScene unlocks them after
            // the first-entry cut-in.
            SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(false, true);
            SingletonMonoBehaviour<UIRootManager>.Instance.FullScreenForeGrand.SetActive(false);

            #region ゲーム突入直後
            //---------------------------------------------------
            // ゲーム突入直後
            //---------------------------------------------------
            if (SingletonMonoBehaviour<BattleDataHolder>.Instance.TurnCount == 0)
            {
                // 初回の敵キャラ衝突させる
                PrepareEnemyEncount();

                // The transition is spawned under the result front panel. Making it the first
                // sibling draws it behind that panel's other children.
                var transitionController = SingletonMonoBehaviour<BattleResourceManager>.Instance.Spawn<TransitionController>(SingletonMonoBehaviour<BattleResourceManager>.Instance.TransitionPrefab, SingletonMonoBehaviour<BattleResourceManager>.Instance.GameResultFrontPanel);
                transitionController.transform.SetAsFirstSibling();
                transitionController.gameObject.SetActive(true);

                // The two branches differ only in whether the stage gimmick's BattleStartRoutine
                // comes before removing the transition and finishing the load.
                if (BattleManager.Battle.StageGimmick.IsActivating)
                {
                    // The routines are passed in order: the boss intro, then destroying the
                    // transition object, then loading completion.
                    Action transitionEndAction = () =>
                    {
                        //ボス前演出を実行
                        BattleManager.StartCoroutineContinue(
                            BattleManager.Battle.StageGimmick.BattleStartRoutine(),
                            BattleManager.ConvertToCoroutine(
                                () =>
                                {
                                    UnityEngine.Object.Destroy(transitionController.gameObject);
                                })
                                , LoadCompletedBattleScene()
                                );
                    };
                    // The encounter coroutine is started only once the transition animation calls
                    // back, and it receives the end action to run afterwards.
                    SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(() =>
                    {
                        BattleManager.StartCoroutine(EnemyEncount(transitionEndAction));
                    });
                }
                else
                {
                    Action transitionEndAction = () =>
                    {
                        BattleManager.StartCoroutineContinue(
                            BattleManager.ConvertToCoroutine(
                                () =>
                                {
                                    UnityEngine.Object.Destroy(transitionController.gameObject);
                                })
                                , LoadCompletedBattleScene()
                                );
                    };
                    SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(() =>
                    {
                        BattleManager.StartCoroutine(EnemyEncount(transitionEndAction));
                    });
                }
            }
            #endregion
            #region 再接続時
            //---------------------------------------------------
            // 再接続時
            //---------------------------------------------------
            else
            {
                // On reconnection, loading completion runs with isRestart set, so it skips the
                // cut-in and does not unlock the menu. The turn is then initialized from the
                // animation callback.
                SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine(LoadCompletedBattleScene(true));
                SingletonMonoBehaviour<UIRootManager>.Instance.TransitionController.AnimationActive(() =>
                {
                    SingletonMonoBehaviour<BattleManager>.Instance.Turn.Init(false, true, false, true, null);
                });
            }
            #endregion
        }

        /// <summary>バトルシーン読み込み完了後の処理</summary>
        private IEnumerator LoadCompletedBattleScene(bool isRestart = false)
        {
            // Only players with a positive leader character ID add an icon to load.
            var players = SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Room.GetPlayerList();
            var friendLeaderIds = players.Where(x => x.LeaderCharacterId > 0).Select(x => x.LeaderCharacterId).ToList();
            LoadFriendLeaderAsset(friendLeaderIds);
            // Photon holds incoming messages while this flag is false, so setting it to true lets
            // the queued room messages be dispatched now that the scene is loading.
            PhotonNetwork.isMessageQueueRunning = true;
            SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Room.ChangeScene("BattleScene");
            // A fixed 1.5-second wait comes before any cut-in or menu unlock.
            yield return Yielder.BattleYielders.WaitForSeconds(1.5f);

            if (isRestart)
            {
                // A restart ends here. Only first entry continues to the cut-in and the unlock.
                yield break;
            }
            BattleManager.Turn.OnShowCutInAnimation(Turn.CutInType.Player);
            SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuEnable();
            SingletonMonoBehaviour<UIRootManager>.Instance.OnChangeCommand(true);
        }

        /// <summary>
        /// フレンドリーダーを読み込みます
        /// </summary>
        public override void LoadFriendLeaderAsset(System.Collections.Generic.List<int> characterIds)
        {
            // The icon download is started as a coroutine without waiting for it, so the battle
            // continues while the icons load.
            SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutineContinue(
                    SingletonMonoBehaviour<CharacterLoader>.Instance.DownLoadSpriteIcon(
                        1,
                        characterIds.Select(x => CharacterAssetBundle.GetBattleIconAssetBundlePath(x))
                    , true)
            );
        }

        /// <summary>
        /// 制限解除ギミックを作成する
        /// </summary>
        /// <returns>制限解除ギミック</returns>
        /// <param name="battleMaster">バトル情報マスタ</param>
        protected override LimitGimmick CreateLimitGimmick(BattleMaster battleMaster)
        {
            // The boss comes from the first battle master's enemy list. First throws if there is
            // no battle master or no enemy flagged as boss.
            var boss = BattleManager.QuestMaster.BattleMasters.First().Enemies.First(x => x.IsBoss);
            // The live controller is matched to the boss by deck position, and First throws if no
            // enemy controller holds that position.
            var controller = BattleManager.Enemies.First(x => x.Character.DeckPosition == boss.DeckPosition);
            // With no saved LimitGauge, the gimmick starts in Normal mode with gauge 0 and cast
            // turn 0. Otherwise it resumes from the saved mode, gauge value and cast turn.
            return (LimitGimmick)BattleManager.BattleActivator.CreateInstance(
                BattleActivator.InstanceType.LimitGimmick,
                battleMaster.LimitGimmickMaster,
                controller,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge != null ? BattleDataHolder.Instance.BattleApiModel.LimitGauge.ModeType : Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType.Normal,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge != null ? BattleDataHolder.Instance.BattleApiModel.LimitGauge.CurrentGaugeValue : 0,
                BattleDataHolder.Instance.BattleApiModel.LimitGauge != null ? BattleDataHolder.Instance.BattleApiModel.LimitGauge.CurrentCastTurn : 0
                );
        }
    }
}
