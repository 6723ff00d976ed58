/*
 * Builds the battle pause menu once BattleManager and UIRootManager both exist and report ready,
 * polling every frame until then. BattlePauseFactory creates the BattlePause for this component,
 * and Initialize is then called on it. The property stays null until that happens.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.BattleScene.UIControllers.BattlePause;
using Assets.Scripts.Core.Battle.BattleCore;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル「一時停止」メニュー
/// </summary>
public class UIPauseController : MonoBehaviour
{
    /// <summary>
    /// バトル「一時停止」の背景ゲーム固定オブジェクト
    /// </summary>
    public GameObject BackGround;

    /// <summary>
    /// 「一時停止」プレハブ名固定テキストオブジェクト
    /// </summary>
    public Text Text;

    /// <summary>
    /// バトル「一時停止」のプロパティ
    /// </summary>
    private BattlePause BattlePause { get; set; }

    /// <summary>
    /// 一時停止メニュー初期化(ルート、バトルマネージャーの初期化後)
    /// </summary>
    private IEnumerator Start()
    {
        // Waiting on UIRootManager.IsReady means that manager has finished its own Start,
        // including its auto command and battle log setup.
        while (!SingletonMonoBehaviour<BattleManager>.Exists
               || !SingletonMonoBehaviour<UIRootManager>.Exists
               || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady
               || !SingletonMonoBehaviour<UIRootManager>.Instance.IsReady)
        {
            yield return null;
        }

        BattlePause = BattlePauseFactory.Create(this);
        BattlePause.Initialize();
    }
}
