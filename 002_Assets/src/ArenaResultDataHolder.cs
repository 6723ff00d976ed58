using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Arena;

/// <summary>
/// Keeps the arena result across the scene change from battle to result.
/// </summary>
public class ArenaResultDataHolder : SingletonMonoBehaviour<ArenaResultDataHolder>
{
    public ArenaResultDto ArenaResult { get; private set; }

    bool IsLoadedBattleScene { get; set; }

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void OnLevelWasLoaded()
    {
        // Only the first level load after this object exists opens ArenaResultScene.
        if (IsLoadedBattleScene)
            return;

        IsLoadedBattleScene = true;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ArenaResultScene", 0F);
    }

    public void SetData(ArenaResultDto apiResult)
    {
        ArenaResult = apiResult;
    }
}
