/*
 * Maps a tutorial state to the navigator that guides it, passing the same constructor arguments
 * through each time. Most states map to one fixed class and hand on their own state. The raid
 * tutorial state instead picks a class from the raid mode manager's current display and passes a
 * more specific state. Any state without a case, including the raid selection states reached only
 * through that branch, throws InvalidOperationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UniRx;
using UnityEngine;

namespace Tutorial.Navigator
{
    /// <summary>
    /// インスタンス化クラス
    /// </summary>
    [SuppressMessage("ReSharper", "ArgumentsStyleLiteral")]
    [SuppressMessage("ReSharper", "ArgumentsStyleOther")]
    internal static class TutorialNavigatorFactory
    {
        /// <summary>
        /// Builds a new navigator on every call without starting it, so callers must still call
        /// Navigate. Because the base constructor writes the static TutorialState and hides the
        /// arrow, creating a navigator has those effects even if it is never navigated.
        /// </summary>
        internal static TutorialNavigator Create(MonoBehaviour caller, ClientTutorialState clientTutorialState, TutorialStartPrefabController startController, TutorialArrowPrefabController arrowController, TutorialBalloonPrefabController balloonController, TutorialFramePrefabController frameController, GameObject tutorialArrowPrefab, IObservable<Unit> click)
        {
            // Every case returns or throws, so no path reaches the end of the method.
            switch (clientTutorialState)
            {
                // The basic tutorial cases from here down to the end-of-basic-tutorial case map
                // one state to one class each, and all of them pass clientTutorialState unchanged.
                case ClientTutorialState.バトルリザルトからホームへ:
                    return new BattleResultToHomeTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // The five gacha navigators follow, each bound to exactly one state. Their listed
                // order does not affect matching, since the switch selects by value.
                case ClientTutorialState.ホームからダイヤガチャへサブメニュー開く:
                    return new HomeToGachaSubMenuTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.ホームからダイヤガチャへ:
                    return new GachaSubMenuToGachaTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.ダイヤガチャトップ:
                    return new GachaTopToGachaPopupTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.ダイヤガチャ購入ポップアップ:
                    return new GachaPopupToGachaResultTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.ダイヤガチャ結果からホームへ:
                    return new GachaResultToHomeTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // Fusion group: six states, each mapped to its own fusion navigator class.
                case ClientTutorialState.ホームから強化合成へサブメニュー開く:
                    return new HomeToFusionSubMenuTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.ホームから強化合成へ:
                    return new FusionSubMenuToFusionTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.強化合成ベース選択:
                    return new FusionBaseSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.強化合成素材選択:
                    return new FusionMaterialSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.強化合成確認:
                    return new FusionConfirmTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.強化合成アニメーション:
                    return new FusionAnimationTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // Party group: seven states map to the party and member navigators, ending with
                // PartyTopToHomeTutorialNavigator.
                case ClientTutorialState.強化合成トップからパーティトップへサブメニュー開く:
                    return new FusionTopToPartySubMenuTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.強化合成トップからパーティトップへ:
                    return new PartySubMenuToPartyTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.パーティトップ:
                    return new PartyTopToMemberChangeTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.パーティメンバー編成入れ替え元キャラクター選択:
                    return new MemberBaseSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.パーティメンバー編成入れ替えキャラクター選択:
                    return new MemberCharacterSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.パーティメンバー編成セーブ:
                    return new MemberSaveToPartyTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.パーティトップからホームへ:
                    return new PartyTopToHomeTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // Battle-menu and quest group: two battle-menu states come first. Then come the
                // quest navigators for mode, type, stage, area, helper and party selection, and
                // the result.
                case ClientTutorialState.ホームのバトルメニュー開く:
                    return new HomeToBattleMenuTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.バトルメニューのクエスト:
                    return new BattleMenuToQuestTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストモード選択:
                    return new QuestModeSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストタイプ選択:
                    return new QuestTypeSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストステージ選択:
                    return new QuestStageSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストエリア選択:
                    return new QuestAreaSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエスト助っ人選択:
                    return new QuestHelperSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストパーティ選択:
                    return new QuestPartySelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.クエストリザルト:
                    return new QuestResultTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // The end-of-basic-tutorial state is the last non-raid case;
                // EndBasicTutorialNavigator is built like the others.
                case ClientTutorialState.その他機能のチュートリアル終了:
                    return new EndBasicTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);

                // レイドバトルチュートリアル
                case ClientTutorialState.レイドトップ:
                    // The raid top and raid mode states keep their own state value, like the basic
                    // cases.
                    return new RaidTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.レイドモード選択:
                    return new RaidModeSelectTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // This single raid state is resolved at creation time from the screen currently
                // shown, so the same state can yield five different navigators. It reads
                // UIRaidModeManager.Instance directly, so the manager must already exist when this
                // state is created.
                case ClientTutorialState.レイドチュートリアル:
                    switch (UIRaidModeManager.Instance.Display)
                    {
                        // For example, a RaidHostLarge display returns a stage-selection navigator
                        // constructed with the stage-selection state. The shared static
                        // TutorialState then becomes that state rather than the raid tutorial
                        // state.
                        case UIRaidModeManager.RaidDisplay.RaidHostLarge:
                            // レイド状態を事前に強制上書きする
                            return new RaidStageSelectTutorialNavigator(caller, ClientTutorialState.レイドステージ選択, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                        case UIRaidModeManager.RaidDisplay.RaidHostMiddle:
                            // レイド状態を事前に強制上書きする
                            return new RaidTypeSelectTutorialNavigator(caller, ClientTutorialState.レイドタイプ選択, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                        // The small host display also replaces the state, with the
                        // difficulty-selection state, in the same way as the commented cases
                        // around it.
                        case UIRaidModeManager.RaidDisplay.RaidHostSmall:
                            return new RaidLevelSelectTutorialNavigator(caller, ClientTutorialState.レイド難易度選択, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                        case UIRaidModeManager.RaidDisplay.RaidHostFriend:
                            // レイド状態を事前に強制上書きする
                            return new RaidHelperSelectTutorialNavigator(caller, ClientTutorialState.レイド助っ人選択, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                        // The deck display maps to the party-selection navigator and its
                        // party-selection state.
                        case UIRaidModeManager.RaidDisplay.RaidHostDeck:
                            // レイド状態を事前に強制上書きする
                            return new RaidPartySelectTutorialNavigator(caller, ClientTutorialState.レイドパーティ選択, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                        // Any other display value throws. The message reports the original raid
                        // tutorial state, not the display value that failed to match.
                        default:
                            throw new InvalidOperationException(string.Format("clientTutorialState:{0}は実装されていません。", clientTutorialState));
                    }
                case ClientTutorialState.レイド交換所:
                    // The last two raid states keep their own state value and map to the
                    // exchange-top and end-of-raid navigators.
                    return new RaidExchangeTopTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                case ClientTutorialState.レイド景品選択:
                    return new EndRaidTutorialNavigator(caller, clientTutorialState, startController, arrowController, balloonController, frameController, tutorialArrowPrefab, click);
                // レイドバトルチュートリアル終了

                default:
                    // States with no case end here with an exception naming the state. These
                    // include the specific raid selection states that the raid tutorial branch
                    // passes only to constructors.
                    throw new InvalidOperationException(string.Format("clientTutorialState:{0}は実装されていません。", clientTutorialState));
            }
        }
    }
}
