/*
 * Sequences the second-round result screen in one Start coroutine. It reads the result from the
 * data holder, which must exist, builds the header, shows the scene and plays the header
 * animation. After one second it plays the holy point count, then the bonus count, the victory BGM
 * and a 0.2 second pause. Only then are the damage rows built and all their queued routines run
 * together through WhenAll, after which the button is shown and enabled. OnDestroy records the
 * home scene in history and destroys the first-round data holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.GvG;
using UniRx;
using UnityEngine;

public class UIGvGSecondRoundResultManager : SingletonMonoBehaviour<UIGvGSecondRoundResultManager>
{
    public GameObject HeaderPrefab;
    
    public Transform HeaderPanel;

    public GvGHeaderTitlePrefabController TitlePrefabController;

    public UIGvGSecondRoundResultController ResultController;
    
    private GvGSecondRoundBattleResultDto _secondResultDto;
    
    private readonly List<SystemSE> _systemSePrepareList =
        new List<SystemSE>{SystemSE.ゲージ};
    
    private readonly TimeSpan _animationDelay = TimeSpan.FromSeconds(0.2f);

    private IEnumerator Start()
    {
        // The result comes from the holder the battle left, as in the first round's result.
        _secondResultDto = SingletonMonoBehaviour<GvGSecondRoundResultDataHolder>.Instance.SecondRoundResult;
        var prefabController = Instantiate(HeaderPrefab, HeaderPanel, false)
            .GetComponent<GvGSecondRoundHeaderPrefabController>();
        prefabController.SetResultData(_secondResultDto);

        yield return Observable.FromCoroutine(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene())
            .StartAsCoroutine();

        yield return Observable.FromCoroutine(() => prefabController.StartHeaderAnimation())
            .StartAsCoroutine();
        
        // GotHolyPoint must hold both player types, or the indexer throws.
        var playerPoint = _secondResultDto.GotHolyPoint[BattleConstBase.PlayerType.Player];
        var enemyPoint = _secondResultDto.GotHolyPoint[BattleConstBase.PlayerType.Enemy];

        yield return Observable.Timer(TimeSpan.FromSeconds(1))
            .SelectMany(() => ResultController.StartHolyAnimation(playerPoint, enemyPoint)).Do(_ =>
        {
            SystemSeController.Play(SystemSE.ゲージ);
        }).StartAsCoroutine();
        
        yield return Observable.FromCoroutine(() => ResultController.StartBonusAnimation(_secondResultDto.AddAllDeadBonusHolyPoint))
            .StartAsCoroutine();
        
        BgmController.Play(BGM.バトル勝利のテーマ, 0.0f);
        
        yield return Observable.Timer(_animationDelay).StartAsCoroutine();

        ResultController.CreateDamageSummary(_secondResultDto.PlayerDamagePointSummaries, _secondResultDto.EnemyDamagePointSummaries);

        // The button is revealed on success and on error alike, so a failed animation still lets
        // the player leave the screen.
        yield return Observable.WhenAll(ResultController.AnimationRoutines)
        .Do(_ =>
        {
            ResultController.SelfButton.GetComponent<CanvasGroup>().alpha = 1f;
            ResultController.SelfButton.interactable = true;
        }).DoOnError(ex =>
        {
            ResultController.SelfButton.GetComponent<CanvasGroup>().alpha = 1f;
            ResultController.SelfButton.interactable = true;
        }).StartAsCoroutine();
    }
    
    public void OnDestroy()
    {
        // Adds HomeScene to the scene history each time this manager is destroyed, whichever way
        // the screen is left.
        GlobalSceneHistory.AddHistory("HomeScene");
        
        if (SingletonMonoBehaviour<GvGFirstRoundResultDataHolder>.Instance)
            Destroy(SingletonMonoBehaviour<GvGFirstRoundResultDataHolder>.Instance.gameObject);

        Resources.UnloadUnusedAssets();
        
        base.OnDestroy();
    }
}
