/*
 * Keeps a second-round battle result across scene loads. Awake makes the component persist, and
 * SetData stores the result DTO. The first level load afterwards switches to the second-round
 * result scene, and later loads are ignored.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;
using Burst.Shared.Dto.GvG;

public class GvGSecondRoundResultDataHolder : SingletonMonoBehaviour<GvGSecondRoundResultDataHolder> {

    /// <summary>
    /// アリーナ結果
    /// </summary>
    public GvGSecondRoundBattleResultDto SecondRoundResult { get; private set; }

    /// <summary>
    /// レベルがロードされたか
    /// </summary>
    private bool IsLoadedBattleScene { get; set; }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Awake() {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// レベルがロードされた際の処理
    /// </summary>
    private void OnLevelWasLoaded() {
        // Without this check, every later scene load, including the result scene itself, would
        // trigger yet another load of that scene.
        if (IsLoadedBattleScene) {
            return;
        }

        IsLoadedBattleScene = true;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGSecondRoundResultScene");
    }

    /// <summary>
    /// バトル結果を設定する
    /// </summary>
    /// <param name="apiResult">バトル結果</param>
    public void SetData(GvGSecondRoundBattleResultDto apiResult) {
        SecondRoundResult = apiResult;
    }
}
