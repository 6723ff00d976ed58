/*
 * Loads battle effect prefabs from asset bundles in stages and returns them by effect id. A
 * startup coroutine waits for the battle singletons. It then gathers the effect ids of the first
 * battle (players and enemies) and of the second battle (enemies only, minus ids already in the
 * first), adds their count to the manager's resource total, and loads them one at a time. Between
 * battles, DownLoadEffects unloads prefabs that neither the current nor the next battle uses and
 * loads the missing ones. Each load retries with growing waits; past the retry limit it either
 * waits on a retry popup or stops with CanDownLoad false.
 */
using System.Collections;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using UnityEngine;

public class BattleEffectLoader : SingletonMonoBehaviour<BattleEffectLoader>
{
    #region 変数

    /// <summary>
    /// Used only by the second wait loop in Start, which polls the manager's quest, player and
    /// enemy data.
    /// </summary>
    BattleManager _battleManager;
    /// <summary>
    /// Set in Start before any id is gathered, because GetSkillEffectIds and
    /// GetLimitGimmickEffectIds read it directly.
    /// </summary>
    BattleDataHolder _battleData;
    /// <summary>
    /// Prefabs are keyed by the bundle's asset name as text. TryGetEffectAsset looks keys up by
    /// effect id text, and DownLoadEffects parses every key with int.Parse, so keys need to be
    /// numeric.
    /// </summary>
    readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Bundle descriptors keyed by effect id, kept so UnloadEffect and OnDestroy can unload by
    /// path.
    /// </summary>
    readonly Dictionary<int, AssetBundleStruct> _assetBundles = new Dictionary<int, AssetBundleStruct>();
    /// <summary>
    /// Per battle number, whether its effects finished loading; a missing entry reads as not
    /// completed.
    /// </summary>
    readonly Dictionary<int, bool> _completes = new Dictionary<int, bool>();

    #endregion

    #region プロパティ

    /// <summary>
    /// Checked at the start of every DownLoadCoroutine. A failed load clears it, so later loads are
    /// skipped until a success or the retry button sets it again.
    /// </summary>
    public bool CanDownLoad { get; set; }
    public bool IsDownLoading { get; set; }

    #endregion

    #region Method

    IEnumerator Start()
    {
        // Polls once per frame until both singletons exist and the player array is set, since the
        // id gathering below reads Players and QuestMaster.
        while (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleDataHolder>.Exists
            || SingletonMonoBehaviour<BattleDataHolder>.Instance.Players == null)
        {
            yield return null;
        }

        _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        // The first battle's set includes player effects. The second battle's set is null when no
        // master has BattleCount 2, leaves players out and drops ids already in the first. For
        // example, 30 first-battle ids plus 12 new ones adds 42 to NeedTotalResourceCount.
        _battleData = SingletonMonoBehaviour<BattleDataHolder>.Instance;

        // --------------------------------
        // 外せない共通エフェクトID
        // --------------------------------
        int[] firstBattleEffects = GetAuraEffectIds()
            .Concat(GetShotEffectIds(1, true))
            .Concat(GetDamageEffectIds(1, true))
            .Concat(GetBurstDamageEffectIds(1, true))
            .Concat(GetSkillEffectIds(1, true))
            .Concat(GetStageGimmickEffectIds(1))
            .Concat(GetLimitGimmickEffectIds(1))
            .Distinct().ToArray();

        // --------------------------------
        // 2戦目以降の共通エフェクトID
        // --------------------------------
        int[] secondBattleEffects =
            !SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters.Any(x => x.BattleCount == 2)
            ? null
            : GetShotEffectIds(2, false) 
            .Concat(GetDamageEffectIds(2, false))
            .Concat(GetBurstDamageEffectIds(2, false))
            .Concat(GetSkillEffectIds(2, false))
            .Concat(GetStageGimmickEffectIds(2))
            .Concat(GetLimitGimmickEffectIds(2))
            .Where(x => !firstBattleEffects.Contains(x))
            .Distinct().ToArray();

        // --------------------------------
        // 必要なリソースの数を再計算
        // --------------------------------
        SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount +=
            (secondBattleEffects == null)
            ? firstBattleEffects.Distinct().Count()
            : firstBattleEffects.Concat(secondBattleEffects).Distinct().Count();

        // バトルデータの準備ができるまで待つ
        while (_battleManager.QuestMaster == null
            || _battleManager.QuestMaster.AuraGimmickMasters == null
            || _battleManager.Players == null
            || _battleManager.Enemies == null)
        {
            // This second wait needs the manager's own quest, aura, player and enemy data before
            // any load starts.
            yield return null;
        }

        // DownLoadCoroutine returns at once while CanDownLoad is false, so it must be raised
        // before the loop.
        CanDownLoad = true;
        IsDownLoading = true;

        // Loads one id at a time with popups allowed, so a load that exhausts its retries blocks
        // this loop until the retry button is pressed.
        for (int i = 0; i < firstBattleEffects.Length; i++)
        {
            yield return StartCoroutine(DownLoadCoroutine(firstBattleEffects[i], true));
            AssetBundleStruct assetBundleStruct = BattleAssetBundle.GetEffectAssetBundleStruct(firstBattleEffects[i]);
            // Releases the bundle through the single-argument overload right after each load,
            // unlike UnloadEffect and OnDestroy, which pass true.
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
        }

        // 第1戦のアセットバンドル読み込みが完了した
        SingletonMonoBehaviour<BattleManager>.Instance.IsReadyEffects = true;
        // From here IsCompleted(1) returns true; the second battle's ids follow in their own loop.
        _completes[1] = true;

        // Skipped when no battle master has BattleCount 2.
        if (!(secondBattleEffects == null))
        {
            for (int i = 0; i < secondBattleEffects.Length; i++)
            {
                yield return StartCoroutine(DownLoadCoroutine(secondBattleEffects[i], true));
                AssetBundleStruct assetBundleStruct = BattleAssetBundle.GetEffectAssetBundleStruct(secondBattleEffects[i]);
                AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
            }
        }

        IsDownLoading = false;
        // Written whether or not a second set existed, so IsCompleted(2) returns true once Start
        // reaches its end.
        _completes[2] = true;
    }

    /// <summary>
    /// Returns false for a battle number never recorded, and for one that DownLoadEffects recorded
    /// while CanDownLoad was false.
    /// </summary>
    public bool IsCompleted(int battleCount)
    {
        return _completes.ContainsKey(battleCount) && _completes[battleCount];
    }

    /// <summary>
    /// Looks up by the effect id's decimal text; returns false with a null asset when no such key
    /// is stored.
    /// </summary>
    public bool TryGetEffectAsset(int effectId, out GameObject asset)
    {
        if (!_prefabs.ContainsKey(effectId.ToString()))
        {
            asset = null;
            return false;
        }

        asset = _prefabs[effectId.ToString()];
        return true;
    }

    /// <summary>
    /// Enemies of every battle master whose BattleCount matches; the query is lazy and reads the
    /// quest data only when enumerated.
    /// </summary>
    IEnumerable<Character> GetEnemies(int battleCount)
    {
        return SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters
            .Where(x => x.BattleCount == battleCount)
            .SelectMany(battleMaster => battleMaster.Enemies);
    }

    /// <summary>
    /// Aura ids do not depend on a battle number, so every id set built in this class includes
    /// them; non-positive ids are dropped.
    /// </summary>
    IEnumerable<int> GetAuraEffectIds()
    {
        return SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.AuraGimmickMasters
            .Where(x => x.EffectId > 0).Select(x => x.EffectId);
    }

    /// <summary>
    /// Collects shot ids from the attack motions of the players (when asked) and of the given
    /// battle's enemies; a motion with id 0 contributes nothing because of the final filter.
    /// </summary>
    IEnumerable<int> GetShotEffectIds(int battleCount, bool isIncludePlayer)
    {
        List<int> ids = new List<int>();

        if (isIncludePlayer)
        {
            var players = SingletonMonoBehaviour<BattleDataHolder>.Instance.Players;
            for (int i = 0; i < players.Length; i++)
            {
                ids.AddRange(players[i].AttackMotions.Select(x => x.ShotEffectId));
            }
        }

        var enemies = GetEnemies(battleCount).ToArray();
        for (int i = 0; i < enemies.Length; i++)
        {
            ids.AddRange(enemies[i].AttackMotions.Select(x => x.ShotEffectId));
        }

        return ids.Where(x => x > 0);
    }

    /// <summary>
    /// Same gathering as GetShotEffectIds, reading DamageEffectId instead.
    /// </summary>
    IEnumerable<int> GetDamageEffectIds(int battleCount, bool isIncludePlayer)
    {
        List<int> ids = new List<int>();

        if (isIncludePlayer)
        {
            var players = SingletonMonoBehaviour<BattleDataHolder>.Instance.Players;
            for (int i = 0; i < players.Length; i++)
            {
                ids.AddRange(players[i].AttackMotions.Select(x => x.DamageEffectId));
            }
        }

        var enemies = GetEnemies(battleCount).ToArray();
        for (int i = 0; i < enemies.Length; i++)
        {
            ids.AddRange(enemies[i].AttackMotions.Select(x => x.DamageEffectId));
        }

        return ids.Where(x => x > 0);
    }

    /// <summary>
    /// Only characters that have a burst attack motion contribute its damage effect id;
    /// non-positive values are dropped.
    /// </summary>
    IEnumerable<int> GetBurstDamageEffectIds(int battleCount, bool isIncludePlayer)
    {
        List<int> ids = new List<int>();

        if (isIncludePlayer)
        {
            ids.AddRange(SingletonMonoBehaviour<BattleDataHolder>.Instance.Players
                .Where(x => x.BurstAttackMotion != null)
                .Select(x => x.BurstAttackMotion.DamageEffectId));
        }

        ids.AddRange(GetEnemies(battleCount)
            .Where(x => x.BurstAttackMotion != null)
            .Select(x => x.BurstAttackMotion.DamageEffectId));

        return ids.Where(x => x > 0);
    }

    /// <summary>
    /// Starts from one fixed id and adds the execution and trigger ids of player skills (optional),
    /// enemy skills and any raid party skill ids. It then keeps only ids above 10000, so an id such
    /// as 5000 is dropped while the fixed one stays.
    /// </summary>
    IEnumerable<int> GetSkillEffectIds(int battleCount, bool isIncludePlayer)
    {
        var skillEffectIds = new List<int>() { 200032 };

        if (isIncludePlayer)
        {
            skillEffectIds.AddRange(SingletonMonoBehaviour<BattleDataHolder>.Instance.Players
                .Where(x => x.Skill != null)
                .Select(x => x.Skill.ExecutionEffectId));

            skillEffectIds.AddRange(SingletonMonoBehaviour<BattleDataHolder>.Instance.Players
                .Where(x => x.Skill != null)
                .Select(x => x.Skill.TriggerEffectId));
        }

        var enemies = GetEnemies(battleCount).Where(x => x.Skill != null).ToArray();
        for (int i = 0; i < enemies.Length; i++)
        {
            skillEffectIds.Add(enemies[i].Skill.ExecutionEffectId);
            skillEffectIds.Add(enemies[i].Skill.TriggerEffectId);
        }

        // Raid party ids are added for every battle number, not only the one requested.
        if (_battleData.RaidAllPartySkillEffectIds != null)
        {
            skillEffectIds.AddRange(_battleData.RaidAllPartySkillEffectIds);
        }
        return skillEffectIds.Where(x => x > 10000);
    }

    /// <summary>
    /// Reads stage gimmick effects only from the given battle's masters that have a first gimmick;
    /// the second gimmick is read only when present.
    /// </summary>
    IEnumerable<int> GetStageGimmickEffectIds(int battleCount)
    {
        List<int> stageGimmickEffectIds = new List<int>();
        var battleMasters = SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters
            .Where(battleMaster => battleMaster.BattleCount == battleCount
                            && battleMaster.StageGimmickMaster01 != null).ToArray();

        for (int i = 0; i < battleMasters.Length; i++)
        {
            stageGimmickEffectIds.AddRange(
                battleMasters[i].StageGimmickMaster01.StageGimmickEffectMasters.Select(x => x.EffectId));

            if (battleMasters[i].StageGimmickMaster02 != null)
            {
                stageGimmickEffectIds.AddRange(
                    battleMasters[i].StageGimmickMaster02.StageGimmickEffectMasters.Select(x => x.EffectId));
            }
        }

        // These fixed ids are appended for every battle number; 200032 also comes from
        // GetSkillEffectIds, and the Distinct calls in the callers merge such repeats.
        stageGimmickEffectIds.AddRange(new int[]
        {
            220021, // ロボット・スターニャン他
            220022, // ロボット・たこにゃん他
            200021, // プロミネンス・スターニャン
            200022, // プロミネンス・たこにゃん
            200031, // コロナブラスト
            210021, // ポセイドン・スターニャン
            210022, // ポセイドン・たこにゃん
            200032, // マグマの火柱
            420101, // レイド時・プロミネンス
        });

        return stageGimmickEffectIds.Where(x => x > 0);
    }

    IEnumerable<int> GetLimitGimmickEffectIds(int battleCount)
    {
        List<int> limitGimmickEffectIds = new List<int>();

        // Only raid battles and the IsGvGFirst case get limit gimmick ids; otherwise the result is
        // empty.
        if (_battleData.IsRaidBattle || _battleData.IsGvGFirst)
        {
            limitGimmickEffectIds.AddRange(new int[]
            {
                600001, // ステータス上昇(鈍化)
                600002, // ステータス上昇(怒りのオーラ，付加中)
                600003, // ステータス上昇(怒りのオーラ，現在のHPに応じて付加)
                600004, // 攻撃時の強化解除(ATKバフ)
                600005, // ステータス上昇(HPバフ)
                600006, // 攻撃時回復
                600007  // HPが減る
            });

            // Adds the given battle's limit gimmick effect ids, skipping masters without a limit
            // gimmick.
            limitGimmickEffectIds.AddRange(
                 SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters
                    .Where(x => x.BattleCount == battleCount && x.LimitGimmickMaster != null)
                    .SelectMany(x => x.LimitGimmickMaster.EffectMasters.Select(effect => effect.EffectId)));
        }

        return limitGimmickEffectIds.Where(x => x > 0);
    }

    /// <summary>
    /// 次の戦闘で使わないリソースをアンロードし、次の戦闘に必要なリソースをロードする
    /// </summary>
    /// <param name="currentBattleCount">現在の戦闘回数</param>
    public IEnumerator DownLoadEffects(int currentBattleCount)
    {
        IsDownLoading = true;

        // Example: currentBattleCount 2 looks for a master with BattleCount 3 and returns at once
        // when none exists.
        int nextBattleCount = currentBattleCount + 1;

        // 次の戦闘がない場合は（リザルトの最後）抜ける
        bool isLast = _battleData.QuestMaster.BattleMasters.All(x => x.BattleCount != nextBattleCount);
        if (isLast)
        {
            yield break;
        }

        #region Load

        // The next battle's ids leave players out while the current set includes them, so player
        // effects survive the unload step through the current set.
        var nextEffectIds = GetAuraEffectIds()
            .Concat(GetShotEffectIds(nextBattleCount, false))
            .Concat(GetDamageEffectIds(nextBattleCount, false))
            .Concat(GetBurstDamageEffectIds(nextBattleCount, false))
            .Concat(GetSkillEffectIds(nextBattleCount, false))
            .Concat(GetStageGimmickEffectIds(nextBattleCount))
            .Concat(GetLimitGimmickEffectIds(nextBattleCount)).ToArray();

        var currentEffectIds = GetAuraEffectIds()
            .Concat(GetShotEffectIds(currentBattleCount, true))
            .Concat(GetDamageEffectIds(currentBattleCount, true))
            .Concat(GetBurstDamageEffectIds(currentBattleCount, true))
            .Concat(GetSkillEffectIds(currentBattleCount, true))
            .Concat(GetStageGimmickEffectIds(currentBattleCount))
            .Concat(GetLimitGimmickEffectIds(currentBattleCount));

        // Union of both sets as a deferred query, evaluated again each time the Contains and Where
        // calls below enumerate it.
        IEnumerable<int> usedEffectIds = nextEffectIds.Concat(currentEffectIds).Distinct();

        // 次の戦闘で使わないリソースをアンロードする
        var unUsedEffectIds = _prefabs.Where(x => !usedEffectIds.Contains(int.Parse(x.Key))).Distinct().Select(x => int.Parse(x.Key)).ToArray();
        // Every prefab used by neither battle goes through UnloadEffect one by one before any new
        // load starts.
        for (int i = 0; i < unUsedEffectIds.Length; i++)
        {
            yield return StartCoroutine(UnloadEffect(unUsedEffectIds[i]));
        }

        // 次の戦闘のリソースを読み込む
        var ids = usedEffectIds.Where(x => !_prefabs.ContainsKey(x.ToString())).ToArray();

        // Loads only ids not yet in _prefabs with popups disabled, so a load that exhausts its
        // retries ends quietly with CanDownLoad false.
        for (int i = 0; i < ids.Length; i++)
        {
            yield return StartCoroutine(DownLoadCoroutine(ids[i], false));
            AssetBundleStruct assetBundleStruct = BattleAssetBundle.GetEffectAssetBundleStruct(ids[i]);
            AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
        }

        #endregion

        // Records CanDownLoad as the outcome: false when a load gave up, which makes
        // IsCompleted(nextBattleCount) false.
        _completes[nextBattleCount] = CanDownLoad;
        IsDownLoading = false;
    }

    /// <summary>
    /// Destroys the effect's instances held by five spawners, waits a frame, then unloads the
    /// bundle with true and removes both dictionary entries. The id must be present in
    /// _assetBundles.
    /// </summary>
    IEnumerator UnloadEffect(int unUsedEffectId)
    {
        SingletonMonoBehaviour<ShotSpawner>.Instance.DestoryEffect(unUsedEffectId);
        SingletonMonoBehaviour<DamageEffectSpawner>.Instance.DestroyDamageEffect(unUsedEffectId);
        SingletonMonoBehaviour<DamageEffectSpawner>.Instance.DestroyBurstDamageEffect(unUsedEffectId);
        SingletonMonoBehaviour<SkillSpawner>.Instance.DestroyTriggerEffect(unUsedEffectId);
        SingletonMonoBehaviour<StageGimmickSpawner>.Instance.DestroyEffect(unUsedEffectId);

        yield return null;

        AssetBundleManager.UnloadAssetBundle(_assetBundles[unUsedEffectId].AssetBundlePath, true);

        _assetBundles.Remove(unUsedEffectId);
        _prefabs.Remove(unUsedEffectId.ToString());

        yield return null;
    }

    /// <summary>
    /// Loads one effect and loops until a load succeeds, the retry popup is answered, or the
    /// popup-less path gives up.
    /// </summary>
    IEnumerator DownLoadCoroutine(int effectId, bool canShowPopUp)
    {
        if (!CanDownLoad)
        {
            yield break;
        }

        bool isSucceed = false;
        int retryCount = 0;

        // The descriptor is looked up by effect id, but the prefab is stored under its AssetName.
        AssetBundleStruct assetBundle = BattleAssetBundle.GetEffectAssetBundleStruct(effectId);

        while (!isSucceed)
        {
            // No wait on the first attempt, nor after the retry button resets the count to 0.
            if (retryCount > 0)
            {
                // リトライするときはリトライ回数の2乗秒待つ
                float waitSeconds = Mathf.Pow(retryCount, 2) * BattleAssetBundleLoader.RetryInterval;
                // The wait grows with the square of the count: the third retry waits 9 ×
                // RetryInterval, the fourth 16 ×.
                yield return BattleYielders.WaitForSeconds(waitSeconds);
            }

            yield return StartCoroutine(BattleAssetBundleLoader.Load<GameObject>(assetBundle
                , prefab =>
                {
                    // A null prefab counts as a failure, exactly like the error callback below.
                    if (prefab == null)
                    {
                        retryCount++;
                        isSucceed = false;
                        CanDownLoad = false;
                        return;
                    }

                    // Every Text under the prefab, inactive ones included, gets the battle font
                    // before the prefab is stored.
                    prefab.GetComponentsInChildren<UnityEngine.UI.Text>(true).ForEach(text =>
                    {
                        if (text != null) { text.font = SingletonMonoBehaviour<BattleResourceManager>.Instance.BurstRegularFont; }
                    });

                    // Dictionary.Add throws on an existing key. Start's id lists are distinct, and
                    // DownLoadEffects skips ids already present.
                    _prefabs.Add(assetBundle.AssetName.ToString(), prefab);
                    _assetBundles.Add(effectId, assetBundle);

                    if (SingletonMonoBehaviour<BattleManager>.Exists)
                    {
                        // Counts toward the total that Start added to NeedTotalResourceCount.
                        SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
                    }

                    isSucceed = true;
                    CanDownLoad = true;
                }
                , () =>
                {
                    retryCount++;
                    isSucceed = false;
                    CanDownLoad = false;
                }));

            // The popup path starts only after more than MaxRetryCount failures; with a limit of 3
            // it starts on the fourth.
            if (retryCount > BattleAssetBundleLoader.MaxRetryCount)
            {
                bool isClicked = false;

                while (!isClicked)
                {
                    // Acts only while no short notice is showing and the battle has no network
                    // error, so a second popup is not raised over an open one; the check repeats
                    // every 0.2 seconds.
                    if (!isClicked && !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf
                        && !SingletonMonoBehaviour<BattleManager>.Instance.Battle.HasNetworkError)
                    {
                        CanDownLoad = false;

                        if (canShowPopUp)
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort("エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ", () =>
                                {
                                    // Resets the count so the next attempt runs without waiting,
                                    // and restores loading and the loading indicator that was
                                    // ended before the popup.
                                    retryCount = 0;
                                    isClicked = true;
                                    CanDownLoad = true;
                                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                                }, string.Empty, null, null, null);
                        }
                        else
                        {
                            // DLに失敗したら表示が出ないままフリーズするので抜けるだけ
                            yield break;
                        }

                    }

                    yield return BattleYielders.WaitForSeconds(0.2f);
                }
            }
        }
    }

    /// <summary>
    /// Bundles of effects already removed by UnloadEffect are gone from _assetBundles, so only the
    /// remaining ones are unloaded here with true.
    /// </summary>
    void OnDestroy()
    {
        base.OnDestroy();

        _assetBundles.ForEach(x => AssetBundleManager.UnloadAssetBundle(x.Value.AssetBundlePath, true));
    }

    #endregion
}
