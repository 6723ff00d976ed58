/*
 * Loads battle assets from asset bundles and caches them by asset name: character motion prefabs,
 * battle icon sprites and burst-attack background sprites. Start waits for battle data, adds the
 * expected resource count to BattleManager, waits for BackGroundController, loads everything for
 * battle 1, sets IsReady and then preloads battle 2 through DownLoadEnemy. Each bulk download
 * coroutine retries a failed bundle with growing waits, then may show a retry popup, and
 * CanDownLoad gates them all. Per-battle completion flags feed IsCompleted. UnloadEnemy releases
 * enemies no longer needed, and OnDestroy unloads every recorded bundle.
 */
#pragma warning disable 0414
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;

public class CharacterLoader : SingletonMonoBehaviour<CharacterLoader>
{
    #region Fileds(Private)
    /// <summary>
    /// Loaded motion prefabs keyed by the bundle struct's AssetName. TryGetMotionAsset looks them
    /// up by characterId.ToString(), so it only finds entries whose AssetName equals that string.
    /// </summary>
    private readonly Dictionary<string, GameObject> _motionAssets = new Dictionary<string, GameObject>();
    /// <summary>
    /// Icon sprites keyed by AssetName. Lookups use the id string, "secret", "arena" or the
    /// AssetName built by the part icon path.
    /// </summary>
    private readonly Dictionary<string, Sprite> _iconAssets = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> _burstBackGroundAssets = new Dictionary<string, Sprite>();
    /// <summary>
    /// Per-battle completion flags. Start replaces all three with one false entry per BattleCount,
    /// and each download coroutine sets its own flag when it has finished every bundle.
    /// </summary>
    private Dictionary<int, bool> _motionCompletes = new Dictionary<int, bool>();
    private Dictionary<int, bool> _iconCompletes = new Dictionary<int, bool>();
    private Dictionary<int, bool> _burstBackGroundCompletes = new Dictionary<int, bool>();

    /// <summary>
    /// Bundle structs are recorded beside each loaded asset under the same key, so that UnloadEnemy
    /// and OnDestroy can unload by AssetBundlePath.
    /// </summary>
    private readonly Dictionary<string, AssetBundleStruct> _motionAssetBundles = new Dictionary<string, AssetBundleStruct>();
    private readonly Dictionary<string, AssetBundleStruct> _iconAssetBundles = new Dictionary<string, AssetBundleStruct>();
    private readonly Dictionary<string, AssetBundleStruct> _burstBackGroundAssetBundless = new Dictionary<string, AssetBundleStruct>();

    #endregion


    #region Fileds(Public)
    /// <summary>
    /// Set once the battle 1 download coroutines have returned, before battle 2 preloading starts.
    /// It stays false if Start exits because there is no battle 1 master.
    /// </summary>
    [HideInInspector]
    public bool IsReady = false;

    #endregion


    #region Properties
    /// <summary>
    /// Checked at the start of each bulk download coroutine. It is cleared while a failure popup is
    /// pending or after a download is abandoned, and set again when the popup's retry is clicked.
    /// </summary>
    public bool CanDownLoad { get; set; }

    public bool IsDownLoading { get; set; }
    #endregion

    #region Methods

    /// <summary>
    /// Runs as a coroutine: the steps below happen in order across frames, each wait yielding until
    /// its condition holds.
    /// </summary>
    private IEnumerator Start()
    {
        // 敵情報などの準備を待つ
        while (!BattleDataHolder.Exists
            || BattleDataHolder.Instance.Players == null
            || BattleDataHolder.Instance.QuestMaster == null
            || BattleDataHolder.Instance.QuestMaster.BattleMasters == null)
        {
            // Polls once per frame until players, quest master and battle masters are all
            // available.
            yield return null;
        }

        // 全部のモーションで入ってるやつ全部入れとく
        var characters = BattleDataHolder.Instance.Players.Select(x => x).ToList();

        var nextBattleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == 1);
        if (nextBattleMaster != null)
        {
            characters.AddRange(nextBattleMaster.Enemies.Select(x => x));
        }

        var secondBattleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == 2);
        if (secondBattleMaster != null)
        {
            characters.AddRange(secondBattleMaster.Enemies.Select(x => x));
        }

        // Two resources, motion and icon, are counted per distinct CharacterId, plus one per
        // distinct background id above 0. Example: 6 distinct ids and 2 background ids add 6 * 2 +
        // 2 = 14.
        BattleManager.Instance.NeedTotalResourceCount +=
            characters.Distinct(x => x.CharacterId).Count() * 2
            + characters.Where(x => x.BurstAttackMotion != null && x.BurstAttackMotion.BackGroundId > 0).Distinct(x => x.BurstAttackMotion.BackGroundId).Count();


        // BackGroundControllerの完了を待つ
        while (!BackGroundController.Instance.IsReady)
        {
            yield return null;
        }

        // ToDictionary throws if two battle masters share a BattleCount. Rebuilding here resets
        // every battle's flags to false.
        _motionCompletes = BattleDataHolder.Instance.QuestMaster.BattleMasters.ToDictionary(x => x.BattleCount, y => false);
        _iconCompletes = BattleDataHolder.Instance.QuestMaster.BattleMasters.ToDictionary(x => x.BattleCount, y => false);
        _burstBackGroundCompletes = BattleDataHolder.Instance.QuestMaster.BattleMasters.ToDictionary(x => x.BattleCount, y => false);

        // CanDownLoad must be true before the calls below, because each download coroutine returns
        // at once without it.
        CanDownLoad = true;
        IsDownLoading = true;
        var battleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == 1);

        if (battleMaster == null)
        {
            // No battle 1 means nothing is loaded and IsReady stays false.
            yield break;
        }

        // Battle 1 needs every player plus its own enemies, deduplicated by id.
        var characterIds = BattleDataHolder.Instance.Players.Select(x => x.CharacterId)
            .Concat(battleMaster.Enemies.Select(x => x.CharacterId)).Distinct().ToArray();

        yield return StartCoroutine(DownLoadMotion(1, characterIds.Select(x => CharacterAssetBundle.GetMotionAssetBundlePath(x)), true));

        List<AssetBundleStruct> icons;
        // In the GvG-first case, enemy icons are requested per CharacterId and DeckPosition
        // through the part path that TryGetPartIconAsset rebuilds for lookup. Players use the
        // plain per-id path.
        if (BattleDataHolder.Instance.IsGvGFirst)
        {
            var player = BattleDataHolder.Instance.Players.Select(x => x.CharacterId).Distinct().Select(x => CharacterAssetBundle.GetBattleIconAssetBundlePath(x));
            var enemy = battleMaster.Enemies.Select(x => CharacterAssetBundle.GetPartBattleIconAssetBundlePath(x.CharacterId, x.DeckPosition));
            icons = player.Concat(enemy).ToList();
            // The icon for id 0 is requested in both branches.
            icons.Add(CharacterAssetBundle.GetBattleIconAssetBundlePath(0));
        }
        else
        {
            icons = new[] { 0 }.Concat(characterIds.Distinct()).Select(x => CharacterAssetBundle.GetBattleIconAssetBundlePath(x)).ToList();
        }

        if (BattleDataHolder.Instance.IsArenaBattle)
        {
            icons.Add(CharacterAssetBundle.GetArenaBattleIconAssetBundlePath());
        }

        // The secret icon is always requested, and TryGetSecretIconAsset reads it back under the
        // key "secret".
        icons.Add(CharacterAssetBundle.GetSecretIconAssetBundlePath());
        yield return StartCoroutine(DownLoadSpriteIcon(1, icons, true));

        yield return StartCoroutine(DownLoadBurstBackGround(1, battleMaster.Enemies.Concat(BattleDataHolder.Instance.Players).Where(x => x.BurstAttackMotion != null && x.BurstAttackMotion.BackGroundId > 0).Select(x => CharacterAssetBundle.GetBurstBackGroundAssetBundlePath(x.BurstAttackMotion.BackGroundId)), true));

        // Marked ready before preloading battle 2 so the first battle can begin while battle 2
        // assets still download. isRemoveUnUsed is false because nothing earlier exists to unload.
        IsReady = true;
        yield return StartCoroutine(DownLoadEnemy(2, false)); // 戦闘準備が完了し次第、次の戦闘の素材をダウンロードしておく

        IsDownLoading = false;
    }

    /// <summary>
    /// 素材ダウンロードが完了しているか
    /// </summary>
    public bool IsCompleted(int battleCount)
    {
        // An unknown battle count gives false rather than a KeyNotFoundException, including before
        // Start has built the dictionaries.
        if (!(_motionCompletes.ContainsKey(battleCount)
           && _iconCompletes.ContainsKey(battleCount)
           && _burstBackGroundCompletes.ContainsKey(battleCount)))
        {
            return false;
        }

        return _motionCompletes[battleCount]
            && _iconCompletes[battleCount]
            && _burstBackGroundCompletes[battleCount];
    }

    /// <summary>
    /// Instantiates the cached prefab, activates it and names it after the id. SetParent with
    /// worldPositionStays false leaves it at the parent's local origin.
    /// </summary>
    public bool TryCreateMotion(int characterId, Transform parent, Vector3 position, out GameObject instance)
    {
        GameObject asset;
        if (!TryGetMotionAsset(characterId, out asset))
        {
            instance = null;
            return false;
        }
        instance = Instantiate(asset, Vector3.zero, Quaternion.identity);
        instance.gameObject.SetActive(true);
        instance.name = characterId.ToString();
        instance.transform.SetParent(parent, false);
        instance.GetComponentsInChildren<ParticleSystem>(true);
        return true;
    }

    private bool TryGetMotionAsset(int characterId, out GameObject asset)
    {
        var key = characterId.ToString();
        if (!_motionAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _motionAssets[key];
        return true;
    }

    public bool TryGetIconAsset(int characterId, out Sprite asset)
    {
        var key = characterId.ToString();
        if (!_iconAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _iconAssets[key];
        return true;
    }

    /// <summary>
    /// Rebuilds the same part path used when queuing GvG enemy icons, so the key matches the
    /// AssetName stored at load time.
    /// </summary>
    public bool TryGetPartIconAsset(int characterId, DeckPosition deckPosition, out Sprite asset)
    {
        var partAsset = CharacterAssetBundle.GetPartBattleIconAssetBundlePath(characterId, deckPosition);
        var key = partAsset.AssetName;
        if (!_iconAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _iconAssets[key];
        return true;
    }

    public bool TryGetSecretIconAsset(out Sprite asset)
    {
        var key = "secret";
        if (!_iconAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _iconAssets[key];
        return true;
    }

    public bool TryGetArenaIconAsset(out Sprite asset)
    {
        var key = "arena";
        if (!_iconAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _iconAssets[key];
        return true;
    }

    public bool TryGetBurstBackGroundAsset(int backGroundId, out Sprite asset)
    {
        var key = backGroundId.ToString();
        if (!_burstBackGroundAssets.ContainsKey(key))
        {
            asset = null;
            return false;
        }

        asset = _burstBackGroundAssets[key];
        return true;
    }

    /// <summary>
    /// Loads the enemies of battle battleCount. Retry popups are allowed only when battleCount is 1
    /// or 2; later battles end silently after repeated failures.
    /// </summary>
    public IEnumerator DownLoadEnemy(int battleCount, bool isRemoveUnUsed)
    {
        IsDownLoading = true;
        var nextBattleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == battleCount);
        if (nextBattleMaster == null)
        {
            yield break;
        }

        var nextEnemyIds = nextBattleMaster.Enemies.Select(x => x.CharacterId).ToArray();

        if (isRemoveUnUsed)
        {
            // First throws if no battle battleCount - 1 exists. Example: for battleCount 4,
            // enemies of battle 2 that are not players and not in battles 3 or 4 are unloaded.
            var currentBattleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.First(x => x.BattleCount == battleCount - 1);
            var previousBattleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.FirstOrDefault(x => x.BattleCount == currentBattleMaster.BattleCount - 1);

            if (previousBattleMaster != null)
            {
                var unUsedEnemies = previousBattleMaster.Enemies.Where(pre => BattleDataHolder.Instance.Players.All(player => player.CharacterId != pre.CharacterId)
                    && currentBattleMaster.Enemies.All(current => pre.CharacterId != current.CharacterId)
                    && nextBattleMaster.Enemies.All(current => pre.CharacterId != current.CharacterId)).Distinct(x => x.CharacterId).ToArray();
                UnloadEnemy(unUsedEnemies);
            }
        }

        // Waits one frame between the unload and the new loads.
        yield return null;
        yield return StartCoroutine(DownLoadMotion(battleCount, nextEnemyIds.Select(x => CharacterAssetBundle.GetMotionAssetBundlePath(x)), battleCount <= 2));
        yield return StartCoroutine(DownLoadSpriteIcon(battleCount, nextEnemyIds.Select(x => CharacterAssetBundle.GetBattleIconAssetBundlePath(x)), battleCount <= 2));

        yield return StartCoroutine(DownLoadBurstBackGround(battleCount, nextBattleMaster.Enemies.Where(x => x.BurstAttackMotion != null && x.BurstAttackMotion.BackGroundId > 0).Select(x => CharacterAssetBundle.GetBurstBackGroundAssetBundlePath(x.BurstAttackMotion.BackGroundId)), battleCount <= 2));
        IsDownLoading = false;
    }

    /// <summary>
    /// Removes each enemy's motion and icon from the caches under its id string, unloads the
    /// matching bundles, then does the same for its burst background.
    /// </summary>
    private void UnloadEnemy(Character[] unUsedEnemies)
    {
        for (var i = 0; i < unUsedEnemies.Length; i++)
        {
            var key = unUsedEnemies[i].CharacterId.ToString();
            _motionAssets.Remove(key);

            // A motion or icon bundle that was never recorded under this id, for example after a
            // load that was abandoned, is skipped.
            AssetBundleStruct assetMotionBundle;
            if (_motionAssetBundles.TryGetValue(key, out assetMotionBundle))
            {
                AssetBundleManager.UnloadAssetBundle(assetMotionBundle.AssetBundlePath, true);
                _motionAssetBundles.Remove(key);
            }

            _iconAssets.Remove(key);

            AssetBundleStruct assetIcon;
            if (_iconAssetBundles.TryGetValue(key, out assetIcon))
            {
                AssetBundleManager.UnloadAssetBundle(assetIcon.AssetBundlePath, true);
                _iconAssetBundles.Remove(key);
            }

            // Enemies without a burst background have no background entries, so cleanup stops here
            // for them.
            if (unUsedEnemies[i].BurstAttackMotion == null || unUsedEnemies[i].BurstAttackMotion.BackGroundId <= 0)
            {
                continue;
            }

            var burstKey = unUsedEnemies[i].BurstAttackMotion.BackGroundId.ToString();
            if (_burstBackGroundAssets.ContainsKey(burstKey))
            {
                _burstBackGroundAssets.Remove(burstKey);
            }

            if (_burstBackGroundAssetBundless.ContainsKey(burstKey))
            {
                AssetBundleManager.UnloadAssetBundle(_burstBackGroundAssetBundless[burstKey].AssetBundlePath, true);
                _burstBackGroundAssetBundless.Remove(burstKey);
            }
        }
    }

    /// <summary>
    /// Loads motion prefabs one bundle at a time, with retries. When every bundle has loaded, it
    /// marks the battle's motion flag.
    /// </summary>
    public IEnumerator DownLoadMotion(int battleCount, IEnumerable<AssetBundleStruct> assetBundleStructs, bool canShowPopUp)
    {
        if (!CanDownLoad)
        {
            yield break;
        }

        var time = Time.realtimeSinceStartup;
        // An array argument is used as given, with no filtering or deduplication. Any other
        // sequence drops names already cached and repeated struct values.
        var bundleStructs = assetBundleStructs as AssetBundleStruct[] ?? assetBundleStructs.Where(x => !_motionAssets.ContainsKey(x.AssetName)).Distinct().ToArray();

        for (var i = 0; i < bundleStructs.Length; i++)
        {
            // Each iteration gets its own copy of the loop index for the callbacks.
            var index = i;
            var isSucceed = false;
            var retryCount = 0;
            while (!isSucceed)
            {
                var targetAssetBundleStructs = bundleStructs[index];
                if (retryCount > 0)
                {
                    // The wait grows with the square of the retry count: 1, 4 and 9 times
                    // RetryInterval for retries 1, 2 and 3.
                    var waitSeconds = Mathf.Pow(retryCount, 2) * BattleAssetBundleLoader.RetryInterval;
                    yield return BattleYielders.WaitForSeconds(waitSeconds);
                }
                // On success, the callback caches the prefab and struct if absent, counts the
                // resource and ends the loop. On failure, it increments retryCount so the next
                // pass waits longer.
                yield return StartCoroutine(BattleAssetBundleLoader.Load<GameObject>(targetAssetBundleStructs, prefab =>
                {
                    if (_motionAssets != null && !_motionAssets.ContainsKey(targetAssetBundleStructs.AssetName))
                    {
                        _motionAssets.Add(targetAssetBundleStructs.AssetName, prefab);
                    }

                    if (_motionAssetBundles != null && !_motionAssetBundles.ContainsKey(targetAssetBundleStructs.AssetName))
                    {
                        _motionAssetBundles.Add(targetAssetBundleStructs.AssetName, targetAssetBundleStructs);
                    }

                    if (BattleManager.Exists)
                    {
                        BattleManager.Instance.LoadedResourceCount++;
                    }

                    isSucceed = true;
                }, () =>
                {
                    retryCount++;
                    isSucceed = false;
                }));

                // On success this continue ends the while loop. On failure it retries until
                // retryCount exceeds MaxRetryCount; for example, with a maximum of 3 the popup
                // follows the fourth failure.
                if (retryCount <= BattleAssetBundleLoader.MaxRetryCount)
                {
                    continue;
                }
                // Polls every 0.2 s, and only acts while no short notice is showing. The popup's
                // retry resets retryCount so the same bundle starts its retry series again.
                var isClicked = false;
                while (!isClicked)
                {
                    if (!isClicked && !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf)
                    {
                        CanDownLoad = false;
                        // Without a popup, or when the battle already has a network error, the
                        // coroutine ends with CanDownLoad false and the completion flag unset, so
                        // later bulk downloads return at once.
                        if (canShowPopUp && !BattleManager.Instance.Battle.HasNetworkError)
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort(
                                "エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                                "リトライ",
                                () =>
                                {
                                    retryCount = 0;
                                    isClicked = true;
                                    CanDownLoad = true;
                                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
                                });
                        }
                        else
                        {
                            yield break;
                        }
                    }

                    yield return BattleYielders.WaitForSeconds(0.2f);
                }
            }
        }
        // Reached only after every bundle has loaded; the early exits above leave the flag false,
        // so IsCompleted stays false for this battle.
        _motionCompletes[battleCount] = true;
    }

    /// <summary>
    /// Same retry and popup flow as DownLoadMotion for icon sprites. A null battleCount loads
    /// without marking any battle complete.
    /// </summary>
    public IEnumerator DownLoadSpriteIcon(int? battleCount, IEnumerable<AssetBundleStruct> assetBundleStructs, bool canShowPopUp)
    {
        if (!CanDownLoad)
        {
            yield break;
        }

        var time = Time.realtimeSinceStartup;
        var bundleStructs = assetBundleStructs as AssetBundleStruct[] ?? assetBundleStructs.Where(x => !_iconAssets.ContainsKey(x.AssetName)).Distinct().ToArray();

        for (var i = 0; i < bundleStructs.Length; i++)
        {
            var index = i;
            var isSucceed = false;
            var retryCount = 0;
            while (!isSucceed)
            {
                if (retryCount > 0)
                {
                    var waitSeconds = Mathf.Pow(retryCount, 2) * BattleAssetBundleLoader.RetryInterval;
                    yield return BattleYielders.WaitForSeconds(waitSeconds);
                }

                // An icon already cached ends the loop without loading, counting or setting
                // isSucceed. This covers repeats in array input and icons loaded meanwhile by the
                // single-icon overload.
                if (_iconAssets.ContainsKey(bundleStructs[index].AssetName))
                {
                    break;
                }

                yield return StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(bundleStructs[index], sprite =>
                {
                    if (_iconAssets != null && !_iconAssets.ContainsKey(bundleStructs[index].AssetName))
                    {
                        _iconAssets.Add(bundleStructs[index].AssetName, sprite);
                    }

                    if (_iconAssetBundles != null && !_iconAssetBundles.ContainsKey(bundleStructs[index].AssetName))
                    {
                        _iconAssetBundles.Add(bundleStructs[index].AssetName, bundleStructs[index]);
                    }

                    if (BattleManager.Exists)
                    {
                        BattleManager.Instance.LoadedResourceCount++;
                    }

                    isSucceed = true;
                }, () =>
                {
                    retryCount++;
                    isSucceed = false;
                }));

                if (retryCount <= BattleAssetBundleLoader.MaxRetryCount)
                {
                    continue;
                }
                var isClicked = false;
                while (!isClicked)
                {
                    // Unlike DownLoadMotion, a battle network error keeps this loop polling every
                    // 0.2 s without clearing CanDownLoad or ending the coroutine.
                    if (!isClicked && !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf && !BattleManager.Instance.Battle.HasNetworkError)
                    {
                        CanDownLoad = false;
                        if (canShowPopUp)
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort(
                                "エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                                "リトライ",
                                () =>
                                {
                                    retryCount = 0;
                                    isClicked = true;
                                    CanDownLoad = true;
                                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
                                });
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    yield return BattleYielders.WaitForSeconds(0.2f);
                }
            }
        }
        if (battleCount != null)
        {
            _iconCompletes[(int)battleCount] = true;
        }
    }

    /// <summary>
    /// Loads a single icon with no retry, no resource counting, no CanDownLoad check and no
    /// completion flag. Cached icons are skipped.
    /// </summary>
    public IEnumerator DownLoadSpriteIcon(AssetBundleStruct assetBundleStruct)
    {
        if (!_iconAssets.ContainsKey(assetBundleStruct.AssetName))
        {
            yield return StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(assetBundleStruct, sprite =>
            {
                _iconAssets.Add(assetBundleStruct.AssetName, sprite);
                _iconAssetBundles.Add(assetBundleStruct.AssetName, assetBundleStruct);
            }));
        }
    }

    /// <summary>
    /// Same retry and popup flow for burst background sprites, keyed by the background asset name.
    /// </summary>
    public IEnumerator DownLoadBurstBackGround(int battleCount, IEnumerable<AssetBundleStruct> assetBundleStructs, bool canShowPopUp)
    {
        if (!CanDownLoad)
        {
            yield break;
        }

        var time = Time.realtimeSinceStartup;
        var bundleStructs = assetBundleStructs as AssetBundleStruct[] ?? assetBundleStructs.Where(x => !_burstBackGroundAssets.ContainsKey(x.AssetName)).Distinct().ToArray();

        for (var i = 0; i < bundleStructs.Length; i++)
        {
            var index = i;
            var isSucceed = false;
            var retryCount = 0;
            while (!isSucceed)
            {
                if (retryCount > 0)
                {
                    var waitSeconds = Mathf.Pow(retryCount, 2) * BattleAssetBundleLoader.RetryInterval;
                    yield return BattleYielders.WaitForSeconds(waitSeconds);
                }

                yield return StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(bundleStructs[index], sprite =>
                {
                    // Dictionary.Add is used here without a prior check, unlike the motion and
                    // icon callbacks, so the input is expected not to repeat a cached name.
                    _burstBackGroundAssets.Add(bundleStructs[index].AssetName, sprite);
                    _burstBackGroundAssetBundless.Add(bundleStructs[index].AssetName, bundleStructs[index]);

                    if (BattleManager.Exists)
                    {
                        BattleManager.Instance.LoadedResourceCount++;
                    }

                    isSucceed = true;
                }, () =>
                {
                    retryCount++;
                    isSucceed = false;
                }));

                if (retryCount <= BattleAssetBundleLoader.MaxRetryCount)
                {
                    continue;
                }
                var isClicked = false;
                while (!isClicked)
                {
                    // As with icons, a battle network error keeps this loop polling without ending
                    // the coroutine.
                    if (!isClicked && !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf && !BattleManager.Instance.Battle.HasNetworkError)
                    {
                        CanDownLoad = false;
                        if (canShowPopUp)
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort(
                                "エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。",
                                "リトライ",
                                () =>
                                {
                                    retryCount = 0;
                                    isClicked = true;
                                    CanDownLoad = true;
                                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
                                });
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    yield return BattleYielders.WaitForSeconds(0.2f);
                }
            }
        }
        // Set only after every background bundle has loaded.
        _burstBackGroundCompletes[battleCount] = true;
    }

    /// <summary>
    /// Runs the singleton base cleanup, then unloads every bundle still recorded in the three
    /// bundle maps. Entries already removed by UnloadEnemy are not unloaded again.
    /// </summary>
    private void OnDestroy()
    {
        base.OnDestroy();

        _motionAssetBundles.ForEach(x => AssetBundleManager.UnloadAssetBundle(x.Value.AssetBundlePath, true));
        _iconAssetBundles.ForEach(x => AssetBundleManager.UnloadAssetBundle(x.Value.AssetBundlePath, true));
        _burstBackGroundAssetBundless.ForEach(x => AssetBundleManager.UnloadAssetBundle(x.Value.AssetBundlePath, true));
    }

    #endregion
}
