/*
 * Keeps the quest result DTO in a singleton that survives scene loads. On the first scene load it
 * sees, it asks GlobalNavigatorController to load QuestResultScene; later loads are ignored.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Quest;
using UnityEngine;

public class QuestResultDataHolder : SingletonMonoBehaviour<QuestResultDataHolder>
{
    public QuestResultDto QuestResult { get; private set; }

    bool IsLoadedBattleScene { get; set; }

    void Awake()
    {
        // Without this, the stored result would be lost on the next scene change.
        DontDestroyOnLoad(this);
    }

    //LoadLevelを使わないと発火しない
    void OnLevelWasLoaded()
    {
        if (IsLoadedBattleScene)
            return;

        IsLoadedBattleScene = true;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("QuestResultScene", 0F);
    }

    public void SetData(QuestResultDto apiResult)
    {
        QuestResult = apiResult;
    }

}
