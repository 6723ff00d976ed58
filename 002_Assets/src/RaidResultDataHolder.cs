/*
 * Holds one raid battle result in a singleton that survives scene loads: SetData stores it, and on
 * the first scene load this instance sees, it asks the global navigator to open RaidResultScene.
 * Later loads do nothing, so the result screen is requested once per holder instance.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;
using UnityEngine;

public class RaidResultDataHolder : SingletonMonoBehaviour<RaidResultDataHolder>
{
    public RaidBattleResultDto QuestResult { get; private set; }    
    private bool IsLoadedBattleScene { get; set; }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// リザルト用シーンのロード時に呼び出されるメソッド
    /// アプリ起動時にリザルトシーンが読み込まれる際にセットされるデータがnullになるため、一度でも読み込まれた場合は以降処理を呼び込まない。
    /// </summary>
    private void OnLevelWasLoaded()
    {
        if (IsLoadedBattleScene) return;
        IsLoadedBattleScene = true;
        GlobalNavigatorController.Instance.LoadScene("RaidResultScene");
    }

    public void SetData(RaidBattleResultDto apiResult)
    {
        QuestResult = apiResult;
    }
}
