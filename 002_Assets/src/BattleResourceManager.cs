/*
 * Holds the shader, font, prefabs and parent transforms assigned to the scene's battle resource
 * component. It creates prefab instances as inactive children of a given parent, either returning
 * the GameObject or a component found on its root.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using UnityEngine;
using Object = UnityEngine.Object;

public class BattleResourceManager : SingletonMonoBehaviour<BattleResourceManager>
{
    #region Attach

    public Shader ParticleShader;

    public Font BurstRegularFont;

    public UnityEngine.GameObject PlayerTurnPrefab;

    public UnityEngine.GameObject EnemyTurnPrefab;

    public UnityEngine.GameObject FriendTurnPrefab;

    public Transform TurnCutInParent;

    /// <summary>
    /// 黒煙のエフェクトプレハブ
    /// Resources/UI/Effect/ChainSmoke.prefab
    /// </summary>
    public GameObject ChainSmokePrefab;

    /// <summary>
    /// <para>チェイン用の黒煙のエフェクトを表示する為の親</para>
    /// <para>レイヤーを制御する為</para>
    /// </summary>
    public Transform ChainSmokeParent;

    /// <summary>
    /// 背景線
    /// </summary>
    public GameObject ChaseBackGroundLinePrefab;

    /// <summary>
    /// <para>背景線を表示する為の親</para>
    /// <para>レイヤーを制御する為</para>
    /// </summary>
    public Transform ChaseBackGroundLineParent;

    public GameObject BossEncountPrefab;

    public Transform BossEncountParent;

    public GameObject WinPrefab;

    public GameObject ToBeContinuedPrefab;

    #region GameResult

    public GameObject VictoryRearPrefab;

    public GameObject TransitionHalfPrefab;

    public Transform GameResultRearPanel;

    public GameObject VictoryFrontPrefab;

    public GameObject LosePrefab;

    public GameObject TransitionPrefab;

    public Transform GameResultFrontPanel;

    #endregion

    public GameObject FullCutinPlayerPrefab;

    public GameObject FullCutinEnemyPrefab;

    public Transform FullCutinParent;

    /// <summary>
    /// 取得アイテムを表示するUIのプレハブ
    /// </summary>
    public GameObject UIStampViewPrefab;

    /// <summary>
    /// テキスト
    /// </summary>
    public GameObject UIMultiStayPrefab;

    /// <summary>
    /// 最前面UI
    /// </summary>
    public Transform FrontCanvas;

    /// <summary>
    /// <para>ちょっとした説明用</para>
    /// </summary>
    public GameObject TipsPrefab;

    /// <summary>
    /// <para>ちょっとした説明用</para>
    /// </summary>
    public Transform TipsParent;

    public GameObject DeadParticle;

    public GameObject DragonDeadParticle;

    /// <summary>
    /// リソースの読み込み状況を表示するテキストのプレハブ
    /// </summary>
    public GameObject UILoadedResource;

    #endregion

    public GameObject Spawn(GameObject prefab, Transform parenTransform)
    {
        // The instance starts at the prefab's own position with no rotation. SetParent with
        // worldPositionStays false then keeps that position as the local offset under the parent.
        var instance = (GameObject)Instantiate(prefab, prefab.transform.position, Quaternion.identity);

        instance.transform.SetParent(parenTransform, false);

        // Returned inactive, so the instance stays hidden until the caller activates it.
        instance.SetActive(false);

        return instance;
    }

    public T Spawn<T>(GameObject prefab, Transform parenTransform) where T : MonoBehaviour
    {
        var instance = Spawn(prefab, parenTransform);

        // GetComponent returns null when the root has no T, but the GameObject has still been
        // created and parented.
        return instance.GetComponent<T>();
    }
}
