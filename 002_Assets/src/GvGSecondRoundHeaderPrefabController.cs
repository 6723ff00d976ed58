/*
 * Drives the header comparing the two teams' holy points. SetData shows the live totals from the
 * manager's SecondRoundDto. SetResultData reads a battle result, stores each side's final totals
 * and derives the totals before the battle, then shows those earlier values. StartHeaderAnimation
 * uses the fields that SetResultData stores: it fades in each side's percentage gain, counts both
 * point texts and the slider from the earlier to the final values, then enlarges and fades the
 * percentages. The slider's value is the enemy total and its maximum the sum of both sides, so the
 * filled part is the enemy's share.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルド対抗戦2回戦ヘッダープレハブ
/// </summary>
public class GvGSecondRoundHeaderPrefabController : MonoBehaviour
{
    #region フィールド

    /// <summary>
    /// アニメーション時間
    /// </summary>
    private const float AnimationTime = 1f;

    /// <summary>
    /// 変更時間
    /// </summary>
    private const float ChangeTime = 0.5f;

    /// <summary>
    /// プレイヤーチーム名
    /// </summary>
    public Text PlayerTeamName;

    /// <summary>
    /// プレイヤー聖なる霊ポイント
    /// </summary>
    public Text PlayerHolyPoint;

    /// <summary>
    /// 敵チーム名
    /// </summary>
    public Text EnemyTeamName;

    /// <summary>
    /// 敵聖なる霊ポイント
    /// </summary>
    public Text EnemyHolyPoint;

    /// <summary>
    /// パワーゲージ
    /// </summary>
    public Slider PowerSlider;

    /// <summary>
    /// 比率
    /// </summary>
    public CanvasGroup Percentage;

    /// <summary>
    /// プレイヤーパーセントテキスト
    /// </summary>
    public Text PlayerPercentage;

    /// <summary>
    /// 敵パーセントテキスト
    /// </summary>
    public Text EnemyPercentage;

    /// <summary>
    /// プレイヤー：変化元
    /// </summary>
    private int _fromPlayerHolyPoint;

    /// <summary>
    /// プレイヤー：変化先
    /// </summary>
    private int _toPlayerHolyPoint;

    /// <summary>
    /// 敵：変化元
    /// </summary>
    private int _fromEnemyHolyPoint;

    /// <summary>
    /// 敵：変化先
    /// </summary>
    private int _toEnemyHolyPoint;

    /// <summary>
    /// プレイヤー情報：加算
    /// </summary>
    private int _playerAddPoint;

    /// <summary>
    /// 敵情報：加算
    /// </summary>
    private int _enemyAddPoint;

    /// <summary>
    /// オールデッドボーナス加算
    /// </summary>
    private int _addAllDeadBonus;

    #endregion

    #region パブリック メソッド

    /// <summary>
    /// 設定
    /// </summary>
    public void SetData()
    {
        // Percentages appear only during the result animation, so the plain display clears them.
        PlayerPercentage.text = string.Empty;
        EnemyPercentage.text = string.Empty;

        var secondRoundDto = UIGvGSecondRoundManager.Instance.ApiController.SecondRoundDto;
        var selfTeamDto = secondRoundDto.SelfTeamGvGDto;
        var targetTeamDto = secondRoundDto.TargetTeamGvGDto;
        // A team total is the sum of every member's SecondHolyPoint.
        var currentPlayerHolyPoint = selfTeamDto.UserGvGDtos.Sum(x => x.SecondHolyPoint);
        var currentEnemyHolyPoint = targetTeamDto.UserGvGDtos.Sum(x => x.SecondHolyPoint);

        PlayerTeamName.text = selfTeamDto.TeamName;
        PlayerHolyPoint.text = string.Format("{0}pt", currentPlayerHolyPoint);
        EnemyTeamName.text = targetTeamDto.TeamName;
        EnemyHolyPoint.text = string.Format("{0}pt", currentEnemyHolyPoint);
        // When neither side has points the slider is left as it was, which avoids a maximum of
        // zero.
        if (currentPlayerHolyPoint <= 0 && currentEnemyHolyPoint <= 0)
        {
            return;
        }

        // E.g. player 300 and enemy 100 give a maximum of 400 and a value of 100, so the enemy
        // fills a quarter of the bar.
        PowerSlider.maxValue = currentPlayerHolyPoint + currentEnemyHolyPoint;
        PowerSlider.value = currentEnemyHolyPoint;
    }

    /// <summary>
    /// リザルト状態から表示する情報を設定する。
    /// </summary>
    public void SetResultData(Burst.Shared.Dto.GvG.GvGSecondRoundBattleResultDto resultDto)
    {
        PlayerPercentage.text = string.Empty;
        EnemyPercentage.text = string.Empty;
        // Each lookup falls back to 0, or to an empty team name, when that side has no key in the
        // result dictionary.
        _toPlayerHolyPoint = !resultDto.TotalHolyPoint.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player)
            ? 0
            : resultDto.TotalHolyPoint[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player];
        _toEnemyHolyPoint = !resultDto.TotalHolyPoint.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy)
            ? 0
            : resultDto.TotalHolyPoint[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy];
        _playerAddPoint = !resultDto.GotHolyPoint.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player)
            ? 0
            : resultDto.GotHolyPoint[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player];
        _enemyAddPoint = !resultDto.GotHolyPoint.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy)
            ? 0
            : resultDto.GotHolyPoint[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy];
        _addAllDeadBonus = resultDto.AddAllDeadBonusHolyPoint;
        // The earlier player total is the final total minus the points gained and the all-dead
        // bonus, e.g. 120 - 15 - 5 = 100.
        _fromPlayerHolyPoint = _toPlayerHolyPoint - _playerAddPoint - _addAllDeadBonus;
        _fromEnemyHolyPoint = _toEnemyHolyPoint - _enemyAddPoint - -_addAllDeadBonus;

        PlayerTeamName.text = !resultDto.TeamNames.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player)
            ? string.Empty
            : resultDto.TeamNames[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player];
        // The texts start at the earlier totals, and StartHeaderAnimation counts them to the final
        // ones.
        PlayerHolyPoint.text = string.Format("{0}pt", _fromPlayerHolyPoint);
        EnemyTeamName.text = !resultDto.TeamNames.ContainsKey(Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy)
            ? string.Empty
            : resultDto.TeamNames[Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Enemy];
        EnemyHolyPoint.text = string.Format("{0}pt", _fromEnemyHolyPoint);

        // Same zero guard as SetData, applied to the earlier totals.
        if (_fromPlayerHolyPoint <= 0 && _fromEnemyHolyPoint <= 0)
        {
            return;
        }

        PowerSlider.maxValue = _fromPlayerHolyPoint + _fromEnemyHolyPoint;
        PowerSlider.value = _fromEnemyHolyPoint;
    }

    /// <summary>
    /// ヘッダーアニメーション開始
    /// </summary>
    public IEnumerator StartHeaderAnimation()
    {
        Percentage.alpha = 0;
        // Gain as an integer percent of the final total, truncated, e.g. 100 to 120 gives 20 * 100
        // / 120 = 16; a final total of 0 shows 0 to avoid dividing by zero, and a drop gives a
        // negative percent.
        PlayerPercentage.text = string.Format("{0}%", _toPlayerHolyPoint == 0 ? 0 : (_toPlayerHolyPoint - _fromPlayerHolyPoint) * 100 / _toPlayerHolyPoint);
        EnemyPercentage.text = string.Format("{0}%", _toEnemyHolyPoint == 0 ? 0 : (_toEnemyHolyPoint - _fromEnemyHolyPoint) * 100 / _toEnemyHolyPoint);

        // The percentages fade in fully before any number moves.
        yield return StartCoroutine(AlphaChange());

        // Both counters and the slider go to StartCoroutineParallel in one call; the scale step
        // starts only after this yield returns.
        yield return this.StartCoroutineParallel(new[]
        {
            IncrementDecrementHolyPoint(PlayerHolyPoint, _fromPlayerHolyPoint, _toPlayerHolyPoint),
            IncrementDecrementHolyPoint(EnemyHolyPoint, _fromEnemyHolyPoint, _toEnemyHolyPoint),
            MoveSlider()
        }, null);

        yield return StartCoroutine(ScaleChange());
    }

    #endregion

    #region プライベート メソッド

    /// <summary>
    /// アルファ値
    /// </summary>
    private IEnumerator AlphaChange()
    {
        // Elapsed time is Time.time at start plus each frame's deltaTime, so progress follows the
        // frames this coroutine actually runs.
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            var value = easingFunction.Calculate(0f, 1f, percentage);
            Percentage.alpha = value;
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop can stop just short of the end, so the final alpha is set exactly.
        Percentage.alpha = 1f;
    }

    /// <summary>
    /// ポイント変更
    /// </summary>
    private IEnumerator ScaleChange()
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        // Over ChangeTime (0.5 s) one eased progress drives both the text scale from 1 to 2 and
        // the group alpha from 1 to 0, so the percentages grow while they fade.
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);
        while (currentTime < startTime + ChangeTime)
        {
            var percentage = (currentTime - startTime) / ChangeTime;
            var value = easingFunction.Calculate(1f, 2f, percentage);
            var alpha = easingFunction.Calculate(1f, 0f, percentage);
            PlayerPercentage.transform.localScale = new Vector3(value, value);
            EnemyPercentage.transform.localScale = new Vector3(value, value);
            Percentage.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }

        // Leaves the texts at double size and hidden; nothing in this class sets the scale back to
        // 1.
        PlayerPercentage.transform.localScale = new Vector3(2f, 2f);
        EnemyPercentage.transform.localScale = new Vector3(2f, 2f);
        Percentage.alpha = 0;
    }

    /// <summary>
    /// スライダー移動処理
    /// </summary>
    private IEnumerator MoveSlider()
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);
        // The maximum moves between the summed totals, e.g. 100 + 60 = 160 to 120 + 80 = 200,
        // while the value moves from the enemy's earlier to final total with the same progress.
        var fromSlider = _fromPlayerHolyPoint + _fromEnemyHolyPoint;
        var toSlider = _toPlayerHolyPoint + _toEnemyHolyPoint;

        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            var value = easingFunction.Calculate(fromSlider, toSlider, percentage);
            var enemyHolyPoint = easingFunction.Calculate(_fromEnemyHolyPoint, _toEnemyHolyPoint, percentage);
            PowerSlider.maxValue = value;
            PowerSlider.value = enemyHolyPoint;
            currentTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact final values after the eased loop.
        PowerSlider.maxValue = toSlider;
        PowerSlider.value = _toEnemyHolyPoint;
    }

    /// <summary>
    /// ダメージ / 回復
    /// </summary>
    private IEnumerator IncrementDecrementHolyPoint(Text textObject, int fromValue, int toValue)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            // The cast truncates toward zero, so the numbers in between can differ by one from the
            // eased value; the exact target is written after the loop.
            var value = (int)easingFunction.Calculate(fromValue, toValue, percentage);
            textObject.text = string.Format("{0}pt", value);
            currentTime += Time.deltaTime;
            yield return null;
        }

        textObject.text = string.Format("{0}pt", toValue);
    }

    #endregion
}
