/*
 * Preloads every sound effect a battle may need, turns each clip into a muted-until-called child
 * AudioSource, and plays those sources on request by string key. The Start coroutine first waits
 * until BattleManager exists and BattleDataHolder has its Players. It then adds the expected
 * number of loads to BattleManager.NeedTotalResourceCount. Next it loads clips one at a time,
 * raising LoadedResourceCount after each load. Finally it sets IsReadySounds and unloads the
 * recorded bundles. The key builders are shared by loading and playing, so a clip is found only if
 * both sides build the identical string.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;

public class BattleSoundEffectManager : Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleSoundEffectManager>
{
    /// <summary>
    /// Output group for attack, guard, skill-trigger, smoke, chase-action, death and miss clips.
    /// </summary>
    public AudioMixerGroup BattleSEMixerGroup;

    /// <summary>
    /// Output group for every clip loaded through the skill list, including the seeded heal clip 7.
    /// </summary>
    public AudioMixerGroup BattleSkillMixerGroup;

    /// <summary>
    /// Output group for the burst-attack clips, including the GvG limit-attack clip when one is
    /// added.
    /// </summary>
    public AudioMixerGroup BurstAttackMixerGroup;

    /// <summary>
    /// Shared output group for the cut-in and aura clips only.
    /// </summary>
    public AudioMixerGroup BurstAttackCutinAndAuraMixerGroup;

    /// <summary>
    /// Filled by CreateAudioSource with one entry per created source, so the same bundle path can
    /// appear many times; duplicates are collapsed only when the bundles are unloaded at the end of
    /// Start.
    /// </summary>
    private readonly List<AssetBundleStruct> _assetBundleStructs = new List<AssetBundleStruct>();

    /// <summary>
    /// Maps a key string to its AudioSource; assignment by indexer means a repeated key replaces
    /// the earlier entry rather than throwing.
    /// </summary>
    private readonly Dictionary<string, AudioSource> _audioSources = new Dictionary<string, AudioSource>();

    #region コンポーネント

    /// <summary>
    /// Runs as a Unity coroutine, so each yield spreads the waiting and loading across frames
    /// instead of blocking.
    /// </summary>
    private IEnumerator Start()
    {
        // Polls once per frame; reading Players before BattleDataHolder has filled it would fail,
        // so both conditions must hold before counting begins.
        while (!BattleManager.Exists || Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.Players == null)
        {
            yield return null;
        }
        // Players plus the enemies of every battle master, used only to size the progress total;
        // the loading sections below rebuild their own lists.
        var characters = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.Players.Select(x => x)
                         .Concat(Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters.SelectMany(y => y.Enemies)).ToArray();

        // 読み込むリソース数の加算 始まり
        {
            // 通常攻撃SE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += characters.SelectMany(x => x.AttackMotions.Where(y => y != null).Select(y => y.SoundEffectId)).Where(x => x > 0).Distinct().Count();

            // ガード攻撃SE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // ガードブレイクSE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // スキル発動SE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // スキルSE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += characters.Where(x => x.Skill != null).Select(x => x.Skill.SoundEffectId).Where(x => x > 0).Distinct().Count();

            // 必殺技SE
            List<int> burstSoundEffectIds = characters.Where(x => x.BurstAttackMotion != null).Select(x => x.BurstAttackMotion.SoundEffectId).ToList();
            // The GvG limit-attack clip joins the burst list only when a GvG model exists and its
            // id is positive, the same test used when loading.
            if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel != null && Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitAttackSoundEffectId > 0)
            {
                // Added before filtering, so if a character already uses this id, Distinct counts
                // it once.
                burstSoundEffectIds.Add(Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitAttackSoundEffectId);
            }
            // Zero and negative ids are dropped and repeats merged; for burst ids [12, 0, 12, 30]
            // this adds 2.
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += burstSoundEffectIds.Where(x => x > 0)
                                                                                                                                                       .Distinct().Count();

            // 必殺技の発動演出のSE（カットイン、オーラ）
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            // Second fixed slot of the pair: one for the cut-in clip, one for the aura clip.
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // 必殺技ラッシュ中の煙の発射のSE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // クエストオートのSE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            // Lines through 78 plus the one above make seven slots, one per chase-action load:
            // run, attack, jump, bad, good, great and cursor.
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            // キャラ死亡時のSE、キャラ死亡時のSE(ボス)
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
            // Second slot of the pair, for the boss death clip.
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;

            //攻撃回避のSE
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += 1;
        }
        // 読み込むリソース数の加算 終わり

        // 通常攻撃SE 読み込み始まり
        {
            // Players and enemies are gathered in separate passes here; null attack motions are
            // skipped in both.
            var players = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.Players;
            List<int> soundEffectIds = new List<int>();
            // One player may contribute several attack ids, one per non-null motion.
            for (int i = 0; i < players.Length; i++)
            {
                soundEffectIds.AddRange(players[i].AttackMotions.Where(y => y != null).Select(x => x.SoundEffectId));
            }
            // Flattens the enemies of every battle master into one array so each enemy's motions
            // are scanned once.
            var enemies = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters.SelectMany(battleMaster => battleMaster.Enemies).ToArray();
            for (int i = 0; i < enemies.Length; i++)
            {
                soundEffectIds.AddRange(enemies[i].AttackMotions.Where(y => y != null).Select(x => x.SoundEffectId));
            }

            // バトルで可能性のあるSEを取得（重複は除く）
            var ids = soundEffectIds.Where(x => x != 0).Distinct().ToArray();
            // Ids of 0 are removed and Distinct keeps first-seen order, so [5, 0, 5, 9] loads only
            // 5 and then 9.
            for (var i = 0; i < ids.Length; i++)
            {
                // A for-loop variable is shared across iterations, so this copy gives the callback
                // its own index value.
                var index = i;
                AssetBundleStruct assetBundleStruct;
                // The out parameter fills the struct before the callback can run; yield return
                // waits for the observable to finish, so loads run one after another.
                yield return BattleSEAssetBundle.GetAttackObservable(ids[index], out assetBundleStruct).StartAsCoroutine(x => { CreateAudioSource(assetBundleStruct, AttackSeKey(ids[index]), x, BattleSEMixerGroup); });
                // Counted after the wait finishes, advancing progress by one per distinct id.
                Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
            }
        }
        // 通常攻撃SE 読み込み終わり

        // ガード攻撃SE 読み込み始まり
        {
            AssetBundleStruct assetBundleStructGuardAttack;
            // Single fixed clip with no id, stored under the guard-attack key.
            yield return BattleSEAssetBundle.GetGuardAttackObservable(out assetBundleStructGuardAttack).StartAsCoroutine(x => { CreateAudioSource(assetBundleStructGuardAttack, GuardAttackSeKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // ガード攻撃SE 読み込み終わり

        // ガードブレイクSE 読み込み始まり
        {
            AssetBundleStruct assetBundleStructGuardBreak;
            // Single fixed clip, stored under the guard-break key.
            yield return BattleSEAssetBundle.GetGuardBreakObservable(out assetBundleStructGuardBreak).StartAsCoroutine(x => { CreateAudioSource(assetBundleStructGuardBreak, GuardBreakKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // ガードブレイクSE 読み込み終わり

        // スキル発動SE 読み込み始まり
        {
            AssetBundleStruct assetBundleStructSkillTrigger;
            // Single fixed clip, stored under the skill-trigger key that PlaySkillTriggerSe looks
            // up.
            yield return BattleSEAssetBundle.GetSkillTriggerObservable(out assetBundleStructSkillTrigger).StartAsCoroutine(x => { CreateAudioSource(assetBundleStructSkillTrigger, SkillTriggerKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // スキル発動SE 読み込み終わり

        var battleMasters = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters;

        // スキルSE 読み込み始まり
        {
            // Seeded with 7 so the heal clip that PlayHealSe plays is loaded even when no
            // character's skill uses it; Distinct stops it loading twice if one does.
            List<int> skillSoundEffectIds = new List<int>()
            {
                7
            };
            // Only characters with a non-null Skill contribute, one id each.
            skillSoundEffectIds.AddRange(Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.Players.Where(x => x.Skill != null).Select(x => x.Skill.SoundEffectId));
            for (int i = 0; i < battleMasters.Length; i++)
            {
                // Enemy skills from every battle master are added after the players, so player ids
                // come first in load order.
                skillSoundEffectIds.AddRange(battleMasters[i].Enemies.Where(x => x.Skill != null).Select(x => x.Skill.SoundEffectId));
            }

            // バトルで可能性のあるSEを取得（重複は除く）
            var ids = skillSoundEffectIds.Where(x => x != 0).Distinct().ToArray();
            // Each distinct non-zero skill id becomes one source named by SkillSeKey on the skill
            // mixer group.
            for (var i = 0; i < ids.Length; i++)
            {
                var index = i;
                AssetBundleStruct assetBundleStructSkill;
                yield return BattleSEAssetBundle.GetSkillObservable(ids[index], out assetBundleStructSkill).StartAsCoroutine(x => { CreateAudioSource(assetBundleStructSkill, SkillSeKey(ids[index]), x, BattleSkillMixerGroup); });
                Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
            }
        }
        // スキルSE 読み込み終わり

        // 必殺技SE 読み込み始まり
        {
            // Same sources as the burst count above, gathered in the order players, GvG limit
            // attack, then enemies.
            List<int> burstAttackSoundEffectIds = new List<int>();
            burstAttackSoundEffectIds.AddRange(Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.Players.Where(x => x.BurstAttackMotion != null).Select(x => x.BurstAttackMotion.SoundEffectId));
            // Same test as the counting block, so the extra clip is loaded exactly when it was
            // counted.
            if (Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel != null && Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitAttackSoundEffectId > 0)
            {
                burstAttackSoundEffectIds.Add(Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.GvGFirstApiModel.LimitAttackSoundEffectId);
            }
            for (int i = 0; i < battleMasters.Length; i++)
            {
                burstAttackSoundEffectIds.AddRange(battleMasters[i].Enemies.Where(x => x.BurstAttackMotion != null).Select(x => x.BurstAttackMotion.SoundEffectId));
            }

            // バトルで可能性のあるSEを取得（重複は除く）
            var ids = burstAttackSoundEffectIds.Where(x => x != 0).Distinct().ToArray();
            // After zero ids and repeats are removed, each remaining id becomes a source routed to
            // BurstAttackMixerGroup.
            for (var i = 0; i < ids.Length; i++)
            {
                var index = i;
                AssetBundleStruct assetBundleStructBurstAttack;
                yield return BattleSEAssetBundle.GetBurstAttackObservable(ids[index], out assetBundleStructBurstAttack).StartAsCoroutine(x => { CreateAudioSource(assetBundleStructBurstAttack, BurstAttackSeKey(ids[index]), x, BurstAttackMixerGroup); });
                Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
            }
        }
        // 必殺技SE 読み込み終わり

        // 必殺技の発動演出のSE 読み込み始まり
        {
            AssetBundleStruct assetBundleCutIn;
            // The cut-in clip goes to the shared cut-in-and-aura group rather than the burst
            // group.
            yield return BattleSEAssetBundle.GetBurstAttackCutInObservable(out assetBundleCutIn).StartAsCoroutine(x => { CreateAudioSource(assetBundleCutIn, CutInKey(), x, BurstAttackCutinAndAuraMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // 必殺技の発動演出のSE 読み込み終わり

        // 必殺技の発動演出のSE 読み込み始まり
        {
            AssetBundleStruct assetBundleAura;
            // The aura clip also goes to the shared cut-in-and-aura group.
            yield return BattleSEAssetBundle.GetBurstAttackAuraObservable(out assetBundleAura).StartAsCoroutine(x => { CreateAudioSource(assetBundleAura, AuraKey(), x, BurstAttackCutinAndAuraMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // 必殺技の発動演出のSE 読み込み終わり

        // 必殺技ラッシュ中の煙の発射のSE 読み込み始まり
        {
            AssetBundleStruct assetBundleBurstChainSmoke;
            // The rush smoke clip goes to the general battle group, not a burst group.
            yield return BattleSEAssetBundle.GetBurstChainSmokeObservable(out assetBundleBurstChainSmoke).StartAsCoroutine(x => { CreateAudioSource(assetBundleBurstChainSmoke, SmokeKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // 必殺技ラッシュ中の煙の発射のSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionRun;
            // The first of seven chase-action clips, each loaded the same way and stored under its
            // own fixed key.
            yield return BattleSEAssetBundle.GetChaseActionRunObservable(out assetBundleChaseActionRun).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionRun, ChaseActionRunKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionAttack;
            yield return BattleSEAssetBundle.GetChaseActionAttackObservable(out assetBundleChaseActionAttack).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionAttack, ChaseActionAttackKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionJump;
            // The jump clip is stored under the exclamation key, so PlayChaseActionExclamationSe
            // is what plays it.
            yield return BattleSEAssetBundle.GetChaseActionJumpObservable(out assetBundleChaseActionJump).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionJump, ChaseActionExclamationKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionBad;
            yield return BattleSEAssetBundle.GetChaseActionBadObservable(out assetBundleChaseActionBad).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionBad, ChaseActionBadKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionGood;
            yield return BattleSEAssetBundle.GetChaseActionGoodObservable(out assetBundleChaseActionGood).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionGood, ChaseActionGoodKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionGreat;
            yield return BattleSEAssetBundle.GetChaseActionGreatObservable(out assetBundleChaseActionGreat).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionGreat, ChaseActionGreatKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // クエストオートのSE 読み込み始まり
        {
            AssetBundleStruct assetBundleChaseActionCursor;
            yield return BattleSEAssetBundle.GetChaseActionCursorObservable(out assetBundleChaseActionCursor).StartAsCoroutine(x => { CreateAudioSource(assetBundleChaseActionCursor, ChaseActionCursorKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // クエストオートのSE 読み込み終わり

        // キャラ死亡時のSE 読み込み始まり
        {
            AssetBundleStruct assetBundleDead;
            // The regular death clip; the boss version below uses a separate key.
            yield return BattleSEAssetBundle.GetDeadObservable(out assetBundleDead).StartAsCoroutine(x => { CreateAudioSource(assetBundleDead, DeadKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // キャラ死亡時のSE 読み込み終わり

        // キャラ死亡時のSE(ボス)
        {
            AssetBundleStruct assetBundleBossDead;
            // The boss death clip, stored under BossDeadKey.
            yield return BattleSEAssetBundle.GetBossDeadObservable(out assetBundleBossDead).StartAsCoroutine(x => { CreateAudioSource(assetBundleBossDead, BossDeadKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }
        // キャラ死亡時のSE(ボス)

        //攻撃回避のSE
        {
            AssetBundleStruct assetBundleAttackMiss;
            // The last load; the attack-miss clip is stored under AttackMissKey.
            yield return BattleSEAssetBundle.GetAttackMissObservable(out assetBundleAttackMiss).StartAsCoroutine(x => { CreateAudioSource(assetBundleAttackMiss, AttackMissKey(), x, BattleSEMixerGroup); });
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount++;
        }

        // Set only after every load step above has finished waiting.
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.IsReadySounds = true;

        // Keeps one struct per bundle path so each bundle is unloaded once, even if many clips
        // came from it.
        var assetBundleStructs = _assetBundleStructs.Distinct(x => x.AssetBundlePath).ToArray();
        for (var i = 0; i < assetBundleStructs.Length; i++)
        {
            // Unloading starts only after every clip has been assigned to its AudioSource.
            AssetBundleManager.UnloadAssetBundle(assetBundleStructs[i].AssetBundlePath, false, false);
        }
    }

    #endregion

    #region Create&Play

    /// <summary>
    /// Records the bundle and wraps the clip in a new child GameObject with a non-auto-playing
    /// AudioSource, then registers it under key. Any exception is swallowed, leaving the key
    /// unregistered so later Play calls for it do nothing. The bundle is added first, so it is
    /// still unloaded if a later step throws.
    /// </summary>
    private void CreateAudioSource(AssetBundleStruct assetBundleStruct, string key, AudioClip clip, AudioMixerGroup mixerGroup)
    {
        try
        {
            _assetBundleStructs.Add(assetBundleStruct);

            var go = new GameObject(key);
            // With worldPositionStays false the child keeps its local transform, and parenting
            // ties the sources' lifetime to this manager's object.
            go.transform.SetParent(transform, false);

            var audioSource = go.AddComponent<AudioSource>();
            audioSource.clip = clip;
            audioSource.outputAudioMixerGroup = mixerGroup;
            // Without this the clip could play the moment the source is created during loading.
            audioSource.playOnAwake = false;

            // Registered last, so a source reaches the map only if every step above succeeded.
            _audioSources[key] = audioSource;
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Builds the key for both loading and playing; id 42 gives "BattleAttack-42".
    /// </summary>
    private static string AttackSeKey(int id)
    {
        return string.Format("BattleAttack-{0}", id);
    }

    /// <summary>
    /// Skill ids use their own prefix, so skill 7 ("BattleSkill-7") cannot clash with attack 7.
    /// </summary>
    private static string SkillSeKey(int id)
    {
        return string.Format("BattleSkill-{0}", id);
    }

    /// <summary>
    /// Burst ids get a third prefix, keeping all three numbered families apart.
    /// </summary>
    private static string BurstAttackSeKey(int id)
    {
        return string.Format("BurstAttack-{0}", id);
    }

    /// <summary>
    /// Each fixed key is a constant string distinct from the others and from the numbered prefixes.
    /// </summary>
    private static string GuardAttackSeKey()
    {
        return "GuardAttackSeKey";
    }

    private static string GuardBreakKey()
    {
        return "GuardBreakSeKey";
    }

    private static string SkillTriggerKey()
    {
        return "SkillTriggerSeKey";
    }

    private static string CutInKey()
    {
        return "CutInSeKey";
    }

    private static string AuraKey()
    {
        return "AuraSeKey";
    }

    private static string SmokeKey()
    {
        return "SmokeSeKey";
    }

    private static string ChaseActionRunKey()
    {
        return "ChaseActionRunSeKey";
    }

    private static string ChaseActionAttackKey()
    {
        return "ChaseActionAttackSeKey";
    }

    private static string ChaseActionExclamationKey()
    {
        return "ChaseActionExclamationSeKey";
    }

    private static string ChaseActionBadKey()
    {
        return "ChaseActionBadSeKey";
    }

    private static string ChaseActionGoodKey()
    {
        return "ChaseActionGoodSeKey";
    }

    private static string ChaseActionGreatKey()
    {
        return "ChaseActionGreatSeKey";
    }

    private static string ChaseActionCursorKey()
    {
        return "ChaseActionCursorSeKey";
    }

    private static string DeadKey()
    {
        return "DeadSeKey";
    }

    private static string BossDeadKey()
    {
        return "BossDeadSeKey";
    }

    private static string AttackMissKey()
    {
        return "AttackMissSeKey";
    }

    /// <summary>
    /// Id 0 returns early; 0 is never loaded because the load lists filter it out.
    /// </summary>
    public void PlayAttackSe(int id)
    {
        if (id == 0)
        {
            return;
        }

        PlaySe(AttackSeKey(id));
    }

    /// <summary>
    /// Same guard as attacks, then a lookup under the skill prefix.
    /// </summary>
    public void PlaySkillSe(int id)
    {
        if (id == 0)
        {
            return;
        }

        PlaySe(SkillSeKey(id));
    }

    /// <summary>
    /// Same guard, then a lookup under the burst prefix.
    /// </summary>
    public void PlayBurstAttackSe(int id)
    {
        if (id == 0)
        {
            return;
        }

        PlaySe(BurstAttackSeKey(id));
    }

    /// <summary>
    /// The fixed-key play methods have no guard; an unloaded key is simply ignored in PlaySe.
    /// </summary>
    public void PlayGuardAttackSe()
    {
        PlaySe(GuardAttackSeKey());
    }

    public void PlayGuardBreakSe()
    {
        PlaySe(GuardBreakKey());
    }

    public void PlaySkillTriggerSe()
    {
        PlaySe(SkillTriggerKey());
    }

    public void PlayChaseActionRunSe()
    {
        PlaySe(ChaseActionRunKey());
    }

    public void PlayChaseActionAttackSe()
    {
        PlaySe(ChaseActionAttackKey());
    }

    public void PlayChaseActionExclamationSe()
    {
        PlaySe(ChaseActionExclamationKey());
    }

    public void PlayChaseActionBadSe()
    {
        PlaySe(ChaseActionBadKey());
    }

    public void PlayChaseActionGoodSe()
    {
        PlaySe(ChaseActionGoodKey());
    }

    public void PlayChaseActionGreatSe()
    {
        PlaySe(ChaseActionGreatKey());
    }

    public void PlayChaseActionCursorSe()
    {
        PlaySe(ChaseActionCursorKey());
    }

    public void PlayCutInSe()
    {
        PlaySe(CutInKey());
    }

    public void PlaySmokeSe()
    {
        PlaySe(SmokeKey());
    }

    public void PlayAuraSe()
    {
        PlaySe(AuraKey());
    }

    public void PlayDeadSe()
    {
        PlaySe(DeadKey());
    }

    public void PlayBossDeadSe()
    {
        PlaySe(BossDeadKey());
    }

    public void PlayAttackMissSe()
    {
        PlaySe(AttackMissKey());
    }

    /// <summary>
    /// 回復SEのBattleSkill-7を鳴らす
    /// </summary>
    public void PlayHealSe()
    {
        // Plays the clip seeded as id 7 in the skill list, so it exists once loading is done.
        PlaySe(SkillSeKey(7));
    }

    /// <summary>
    /// Looks up and plays the source for key. An unknown key does nothing, for example before
    /// loading finishes or after a failed CreateAudioSource. Play on a source that is already
    /// playing restarts its clip, so quick repeats of one key cut off the earlier sound instead of
    /// overlapping it.
    /// </summary>
    private void PlaySe(string key)
    {
        try
        {
            AudioSource audioSource;
            if (_audioSources.TryGetValue(key, out audioSource))
            {
                audioSource.Play();
            }
        }
        catch (Exception)
        {
            // Any exception from playback is swallowed, so a sound failure never reaches the
            // battle logic that called it.
            return;
        }
    }

    #endregion

}
