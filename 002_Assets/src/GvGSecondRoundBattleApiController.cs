/*
 * Creates a second-round battle on the server and then moves to the pre-battle scene. OnLoad posts
 * the target, turn count and GvG id under a loading overlay. OnSuccess handles the invalid-data,
 * out-of-time and already-finished codes: it ends the overlay and shows a notice that leads to a
 * different scene for each. Any other code starts CreateBattleDataHolder. That coroutine stores
 * the app settings, initializes the asset bundle manager with retries and puts the battle model
 * into a new BattleDataHolder. It then clears cached icon bundles and loads PreBattleScene.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Components.Common;
using System.Collections.Generic;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Common;
using Burst.Shared.Dto.Battle.Core;
using BattleApiErrorCode = Burst.Shared.Common.AppCode.BattleApiErrorCode;
using GvGAttackTurnCountType = Burst.Shared.Common.AppCode.GvGAttackTurnCountType;
public class GvGSecondRoundBattleApiController : MonoBehaviour {

    /// <summary>
    /// 聖獣戦バトル作成 API を呼び出す
    /// </summary>
    /// <param name="targetUid">ターゲットUID</param>
    /// <param name="attackTurnCountType">ターン数</param>
    /// <param name="gvgId">GVG_ID</param>
    public void OnLoad(int gvgId, int targetUid, GvGAttackTurnCountType attackTurnCountType) {
        var parameter = new CreateGvGSecondRoundBattleParameter() {
            TargetUid = targetUid,
            AttackTurnCount = attackTurnCountType,
            GvGId = gvgId
        };

        // The retry closure repeats the whole call with the same arguments, so each retry builds a
        // fresh parameter and opens the overlay again.
        UnityEngine.Events.UnityAction retryAction = () => OnLoad(gvgId, targetUid, attackTurnCountType);

        // The loading overlay stays open on success until the next scene; every failure ends it.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ObservableAPI.PostApiAsync<CreateGvGSecondRoundBattleParameter, BattleApiModel>("api/GvGSecondRoundBattleApi/Create", parameter)
             .Subscribe(
                 model => OnSuccess(parameter, model),
                 ex =>
                 {
                     SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                     ApiUtil.OnFail(ex, retryAction);
                 });
    }

    /// <summary>
    /// APIの処理が成功した時に呼ばれるメソッド
    /// </summary>
    /// <param name="parameter"></param>
    /// <param name="apiResult"></param>
    private void OnSuccess(CreateGvGSecondRoundBattleParameter parameter, BattleApiModel apiResult) {
        // Every code not listed in this switch counts as success, not only the no-error code.
        switch (apiResult.ErrorCode) {
            case BattleApiErrorCode.データ不正:// 不正値等
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                NoticeManager.Instance.CreateNoticeShort("バトル失敗", apiResult.ErrorMessage, "OK", () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                });
                return;
            case BattleApiErrorCode.時間外://時間外
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                NoticeManager.Instance.CreateNoticeShort("バトル失敗", apiResult.ErrorMessage, "OK", () => {
                    // Out-of-time reloads GvGSecondRoundScene with a callback that loads
                    // GvGTopScene. Invalid data goes straight to GvGTopScene, and a repeated
                    // request goes home with the home BGM.
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGSecondRoundScene", 0, () => {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                    });
                });
                return;
            case BattleApiErrorCode.終了済み:// 二度押し
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                NoticeManager.Instance.CreateNoticeShort("バトル失敗", apiResult.ErrorMessage, "OK", () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
                    BgmController.Play(BGM.ホームテーマ);
                });
                return;

            default:// 成功
                StartCoroutine(CreateBattleDataHolder(apiResult));
                return;
        }
    }

    /// <summary>
    /// バトルデータを読み込み
    /// </summary>
    /// <param name="apiResult"></param>
    /// <returns></returns>
    private IEnumerator CreateBattleDataHolder(BattleApiModel apiResult) {
        // The settings from the battle response are stored before any asset work begins.
        SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = apiResult.FlexibleAppSettingsItem;
        bool initFailed = false;
        // Initialization is retried up to 3 times, 2 seconds apart; the empty handler ignores each
        // intermediate error.
        yield return Observable.OnErrorRetry(Assets.Scripts.AssetBundles.AssetBundleManager.Initialize(), (System.Exception ex) => { }, 3, System.TimeSpan.FromSeconds(2))
        .StartAsCoroutine(
        _ => { },
        ex => {
            // When retries run out, initFailed stops the coroutine right after the yield, and the
            // retry given to ApiUtil.OnFail restarts the whole coroutine with the same response.
            initFailed = true;
            ApiUtil.OnFail(ex, () => StartCoroutine(CreateBattleDataHolder(apiResult)), true);
        });
        if (initFailed) {
            yield break;
        }

        int userId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

        GameObject go = new GameObject("BattleData");
        BattleDataHolder dataHolder = go.AddComponent<BattleDataHolder>();
        // The battle data holder gets the local user's Uid together with the full API response.
        dataHolder.SetData(userId, apiResult);

        // キャラアイコンのキャッシュをクリア
        Assets.Scripts.AssetBundles.CharacterAssetBundle.LoadedCharacterIcons.ForEach(x => Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle(x, true, true));
        // Each loaded character icon bundle is unloaded first, then the list itself and the
        // controller cache are cleared.
        Assets.Scripts.AssetBundles.CharacterAssetBundle.LoadedCharacterIcons.Clear();
        CharacterIconController.Cached.Clear();

        // 進化アイコンのキャッシュをクリア
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/evolution", true, true);
        EvolutionItemPrefabController.Cached.Clear();

        // +アイコンのキャッシュをクリア
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/plus", true, true);
        PlusItemIconPrefabController.Cached.Clear();

        // 試練のチケットアイコンのキャッシュをクリア
        Assets.Scripts.AssetBundles.AssetBundleManager.UnloadAssetBundle("common/item/questticket", true, true);
        QuestTicketPrefabController.Cached.Clear();

        // The scene switch comes last, after every cache listed above has been cleared.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene");
    }
}
