/*
 * Shows the arena result after a battle: Start reads the result from ArenaResultDataHolder, sets
 * opponent name and win or lose image, and waits for the damage summary animations.
 * ShowArenaPointGaugePanel moves the point gauge in one or two steps and then opens a reward popup
 * when there is a reward. MoveArenaPoint runs three gauge animations together.
 */
using System.Collections;
using Assets.Scripts.EnumValues;
using Burst.Shared.Common;
using UniRx;

public partial class ArenaResultManager
{
    private IEnumerator Start()
    {
        // ArenaResultDataHolder must have had SetData called before this scene starts.
        _arenaResultDto = ArenaResultDataHolder.Instance.ArenaResult;
        _systemSePrepareList.ForEach(SystemSeController.Prepare);

        SubTitleText.text = _arenaResultDto.TargetUserName;
        StatusImage.sprite = _arenaResultDto.IsWon ? Win : Lose;

        ArenaResultDamageSummary.CreateDamageSummary(_arenaResultDto.PlayerDamagePointSummaries, _arenaResultDto.EnemyDamagePointSummaries);
        // Start waits until every damage summary animation routine has finished.
        yield return Observable.WhenAll(ArenaResultDamageSummary.AnimationRoutines).StartAsCoroutine();
    }

    /// <summary>
    /// 獲得したアリーナポイントをゲージへ移し、ランクが変わればボーナス・ペナルティを新しいランクのゲージへ移す
    /// </summary>
    private IEnumerator ShowArenaPointGaugePanel()
    {
        var before = _arenaResultDto.BeforeArenaRank;
        var after = _arenaResultDto.AfterArenaRank;
        var rawAddArenaPoint = _arenaResultDto.RawAddArenaPoint;

        // ゲージはランク内の0から100まで
        var toPoint = UnityEngine.Mathf.Clamp(before.Exp + rawAddArenaPoint, 0, AppCode.ArenaPointByRankRange);
        // Example: Exp 80 and +30 give toPoint 100, and the added counter runs from 30 to 10; Exp
        // 10 and -25 give toPoint 0, and the counter runs from -25 to -15.
        yield return MoveArenaPoint(before.Exp, toPoint, rawAddArenaPoint, rawAddArenaPoint - (toPoint - before.Exp));

        if (before.Level != after.Level)
        {
            var isArenaRankUp = before.Level < after.Level;
            ArenaResultArenaPointGauge.SetRankUpDownData(isArenaRankUp, after, rawAddArenaPoint);
            // A rank up refills the new rank's gauge from 0, a rank down from the top; example:
            // rank up to Exp 10 moves 0 to 10 while the counter runs 10 to 0.
            var fromPoint = isArenaRankUp ? 0 : AppCode.ArenaPointByRankRange;
            yield return MoveArenaPoint(fromPoint, after.Exp, after.Exp - fromPoint, 0);
        }

        if (_arenaResultDto.RewardItem != null)
        {
            RewardPopUp.Create(MissionOverNoticeManager.RewardType.アリーナランク, _arenaResultDto.RewardItem);
        }
    }

    /// <summary>
    /// Plays the gauge sound and waits until the gauge, current point and added point animations
    /// have all finished.
    /// </summary>
    private IEnumerator MoveArenaPoint(int fromPoint, int toPoint, int fromAddPoint, int toAddPoint)
    {
        SystemSeController.Play(SystemSE.ゲージ);
        yield return Observable.WhenAll(
                Observable.FromCoroutine<Unit>((observer, cancel) => ArenaResultArenaPointGauge.OnGaugeAsync(observer, cancel, toPoint)),
                Observable.FromCoroutine<Unit>((observer, cancel) => ArenaResultArenaPointGauge.OnIncrementCurrentArenaPointAsync(observer, cancel, fromPoint, toPoint)),
                Observable.FromCoroutine<Unit>((observer, cancel) => ArenaResultArenaPointGauge.OnIncrementAddArenaPointAsync(observer, cancel, fromAddPoint, toAddPoint)))
            .StartAsCoroutine();
    }
}
