/*
 * Prepares the second-round battle scene. GetAssetBunedleBackground must start first: it stores
 * the manager's SecondRoundDto and loads the background, raising a flag whether the load succeeds
 * or fails. GetAssetBunedle reads that stored data and loads each needed character motion into the
 * shared UIGvGSecondRoundManager.MotionDict. SetCharacterMotion waits for the flag, then starts
 * Set on one icon controller per member of each side. ShowCharacter starts the display on every
 * controller. The icons wait for their own motions to appear in MotionDict, so loading and setting
 * can overlap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルド対抗戦2回戦の戦況情報プレハブ
/// </summary>
public class GvGTacticalSituationPrefabController : MonoBehaviour
{
    #region フィールド

    /// <summary>
    /// プレイヤーコントローラ
    /// </summary>
    public GvGPlayerIconPrefabController[] PlayerControllers = new GvGPlayerIconPrefabController[5];

    /// <summary>
    /// 敵プレイヤーコントローラ
    /// </summary>
    public GvGPlayerIconPrefabController[] EnemyControllers = new GvGPlayerIconPrefabController[5];

    /// <summary>
    /// キャラ表示場所
    /// </summary>
    public GameObject CharacterDisplayArea;

    /// <summary>
    /// 背景
    /// </summary>
    public Image BackGroundImage;

    /// <summary>
    /// ソートオーダー
    /// </summary>
    private readonly Dictionary<DeckPosition, int> _sortingOrders = new Dictionary<DeckPosition, int>
    {
        {DeckPosition.Position1, 300},
        {DeckPosition.Position2, 200},
        {DeckPosition.Position3, 400},
        {DeckPosition.Position4, 100},
        {DeckPosition.Position5, 500}
    };

    /// <summary>
    /// 自分メンバー情報
    /// </summary>
    private UserGvGSecondBattleMemberDto[] _selfBattleMemberDtos;

    /// <summary>
    /// ターゲットメンバー情報
    /// </summary>
    private UserGvGSecondBattleMemberDto[] _targetBattleMemberDtos;

    /// <summary>
    /// API情報
    /// </summary>
    private UserGvGSecondRoundDto _dto;

    /// <summary>
    /// 背景が終了したか
    /// </summary>
    private bool _onCompletedBackGround;

    #endregion

    #region パブリック メソッド

    /// <summary>
    /// アセットバンドル取得
    /// </summary>
    public IEnumerator GetAssetBunedle()
    {
        _selfBattleMemberDtos = _dto.SelfSecondBattleMemberDtos;
        _targetBattleMemberDtos = _dto.TargetSecondBattleMemberDtos;
        // Only each member's character with the smallest DeckPositionId is loaded, the one the
        // icon shows; both sides' ids are merged and Distinct makes a shared character load once.
        var characterIdList = _selfBattleMemberDtos.Select(battleMemberDto => battleMemberDto.SecondBattleCharacterDtos)
           .Select(x => x.OrderBy(y => y.DeckPositionId).First().CharacterId)
           .ToList();
        characterIdList.AddRange(
            _targetBattleMemberDtos.Select(battleMemberDto => battleMemberDto.SecondBattleCharacterDtos)
                .Select(x => x.OrderBy(y => y.DeckPositionId).First().CharacterId));
        var characterIds = characterIdList.Distinct().ToArray();

        foreach (var characterId in characterIds)
        {
            // Motions already in the dictionary from an earlier load are skipped.
            if (UIGvGSecondRoundManager.MotionDict.ContainsKey(characterId))
            {
                continue;
            }

            var cId = characterId;
            var assetBundle = CharacterAssetBundle.GetMotionAssetBundlePath(cId);
            // Each load is awaited before the next starts, and a failing load is retried up to 10
            // times.
            yield return AssetCache.LoadAsync<GameObject>(assetBundle)
                .OnErrorRetry<GameObject, System.Exception>(ex => { }, 10)
                .StartAsCoroutine(prefab =>
                {
                    try
                    {
                        if (prefab == null)
                        {
                            return;
                        }

                        // Checked again because the dictionary is shared and may already hold this
                        // id.
                        if (!UIGvGSecondRoundManager.MotionDict.ContainsKey(cId))
                        {
                            UIGvGSecondRoundManager.MotionDict.Add(cId, prefab);
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    AssetBundleManager.UnloadAssetBundle(assetBundle.AssetBundlePath, false, false);
                }, ex =>
                {
                });
        }

        yield return null;
    }

    /// <summary>
    /// 背景表示場所を取得する
    /// </summary>
    public IEnumerator GetAssetBunedleBackground()
    {
        // Reset so SetCharacterMotion waits for this load again on a repeated call.
        _onCompletedBackGround = false;
        // Stored before the first yield, so GetAssetBunedle can read it as soon as this coroutine
        // has started.
        _dto = UIGvGSecondRoundManager.Instance.ApiController.SecondRoundDto;
        var assetBundle = BattleAssetBundle.GetBackGroundAssetBundleStruct(_dto.BackGroundId);
        yield return
            StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(assetBundle, sprite =>
            {
                BackGroundImage.sprite = sprite;
                BackGroundImage.enabled = true;
                // Success and failure both set the flag, so character setup goes on without a
                // background; on failure the image is hidden.
                _onCompletedBackGround = true;
                AssetBundleManager.UnloadAssetBundle(assetBundle.AssetBundlePath, false, false);
            }, () =>
            {
                BackGroundImage.enabled = false;
                _onCompletedBackGround = true;
            }));
    }

    /// <summary>
    /// 表示場所にキャラクター生成
    /// </summary>
    public IEnumerator SetCharacterMotion()
    {
        while (!_onCompletedBackGround)
        {
            yield return null;
        }

        // Member i uses slot i, so neither member array may be longer than its controller array.
        for (var i = 0; i < _selfBattleMemberDtos.Length; i++)
        {
            var cnt = i + 1;
            // The index plus one is cast to DeckPosition; with Position1 to Position5 equal to 1
            // to 5, the members get orders 300, 200, 400, 100 and 500. Set runs on its own and is
            // not awaited here.
            StartCoroutine(PlayerControllers[i].Set(_selfBattleMemberDtos[i], _sortingOrders[(DeckPosition)cnt], true));
        }

        for (var i = 0; i < _targetBattleMemberDtos.Length; i++)
        {
            var cnt = i + 1;
            StartCoroutine(EnemyControllers[i].Set(_targetBattleMemberDtos[i], _sortingOrders[(DeckPosition)cnt], false));
        }
    }

    /// <summary>
    /// キャラ表示
    /// </summary>
    public IEnumerator ShowCharacter()
    {
        // Started on every controller in both arrays, including ones with no member, which only
        // hide their loader.
        PlayerControllers.ForEach(x => StartCoroutine(x.ShowCharacter()));
        EnemyControllers.ForEach(x => StartCoroutine(x.ShowCharacter()));

        yield return null;
    }

    #endregion
}
