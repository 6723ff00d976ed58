/*
 * Turns a successful arena battle API result into a BattleData holder and moves on to the
 * pre-battle scene. OnSuccess starts the CreateBattleDataHolder coroutine, which initializes asset
 * bundles, builds the holder, clears cached icon and item data, and loads the scene. OnFailure
 * ends the loading display and hands the error to ApiUtil.OnFail with OnLoad.
 */
using System;
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

public partial class ArenaBattleApiController : MonoBehaviour
{
    public IEnumerator CreateBattleDataHolder(BattleApiModel apiResult)
    {
        // The settings are stored before initialization, so a restarted run sets them again from
        // the same result.
        SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem = apiResult.FlexibleAppSettingsItem;

        // Up to three retries two seconds apart; if all of them fail, the whole coroutine is
        // restarted with the same result, and this run stops after the yield.
        var initFailed = false;
        yield return AssetBundleManager.Initialize()
            .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
            .StartAsCoroutine(_ => { },
                ex =>
                {
                    initFailed = true;
                    ApiUtil.OnFail(ex, () => StartCoroutine(CreateBattleDataHolder(apiResult)), true, false);
                });
        // initFailed is set only by the error callback; stopping here prevents this run from
        // building data alongside the restarted one.
        if (initFailed)
        {
            yield break;
        }

        int userId = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

        // The holder is attached to a new GameObject and given the current user's id together with
        // the whole API result.
        var battleDataObj = new GameObject("BattleData");
        var holder = battleDataObj.AddComponent<BattleDataHolder>();
        holder.SetData(userId, apiResult);

        // バトルの中断などで再起動した時に正しくデータが作り直されるようにstaticデータを解放しておく
        CharacterAssetBundle.LoadedCharacterIcons.ForEach(x => AssetBundleManager.UnloadAssetBundle(x, true, true));
        CharacterAssetBundle.LoadedCharacterIcons.Clear();
        CharacterIconController.Cached.Clear();

        // Each fixed item bundle is unloaded and its prefab controller's static cache is cleared
        // as a pair; keep new pairs together in the same way.
        const string assetNameForEvolutionItem = "common/item/evolution";
        AssetBundleManager.UnloadAssetBundle(assetNameForEvolutionItem, true, true);
        EvolutionItemPrefabController.Cached.Clear();

        const string assetNameForItemPlus = "common/item/plus";
        AssetBundleManager.UnloadAssetBundle(assetNameForItemPlus, true, true);
        PlusItemIconPrefabController.Cached.Clear();

        const string assetNameForQuestTicketItem = "common/item/questticket";
        AssetBundleManager.UnloadAssetBundle(assetNameForQuestTicketItem, true, true);
        QuestTicketPrefabController.Cached.Clear();

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene");
    }

    private void OnSuccess(BattleApiModel dto)
    {
        StartCoroutine(CreateBattleDataHolder(dto));
    }

    private void OnFailure(System.Exception ex)
    {
        // The loading display is ended before the failure is reported.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        ApiUtil.OnFail(ex, OnLoad, false, false);
    }
}
