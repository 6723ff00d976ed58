/*
 * Keeps a first-round battle result alive across scene loads. Awake makes the component persist,
 * and SetData stores the result DTO for later reads. The first level load after that switches to
 * the first-round result scene, and later loads do nothing.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;
using Burst.Shared.Dto.GvG;
public class GvGFirstRoundResultDataHolder : SingletonMonoBehaviour<GvGFirstRoundResultDataHolder> {

    /// <summary>
    /// アリーナ結果
    /// </summary>
    public GvGFirstRoundBattleResultDto FirstRoundResult { get; private set; }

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
        // The flag makes the redirect run only once; without it, every scene load would trigger
        // another load, including the load of the result scene itself.
        if (IsLoadedBattleScene) {
            return;
        }

        IsLoadedBattleScene = true;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGFirstRoundResultScene");
    }

    /// <summary>
    /// バトル結果を設定する
    /// </summary>
    /// <param name="apiResult">バトル結果</param>
    public void SetData(GvGFirstRoundBattleResultDto apiResult) {
        FirstRoundResult = apiResult;
    }
}
