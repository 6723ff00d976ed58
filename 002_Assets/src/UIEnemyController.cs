/*
 * Shows the targeted enemy's name, element icon, HP gauges and HP percentage, and redraws them
 * when the target changes or a next-battle preparation ends. The foreground gauge jumps to the new
 * HP at once, while the background gauge eases toward it over ProcTime seconds of real time. Start
 * polls each frame until the battle manager and its battle, enemies, target position and turn
 * exist, then subscribes. UpdateEnemyInfo draws only on the player's turn and subscribes to the
 * drawn enemy's HP.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIEnemyController : MonoBehaviour
{
    public Slider EnemyHpGaungeFgObj;
    public Slider EnemyHpGaungeBgObj;
    public ElementIcon EnemyElementObj;
    public Text EnemyNameLabel;
    public Text EnemyHpLabel;
    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    private readonly System.Collections.Generic.List<Character> _subscribers = new System.Collections.Generic.List<Character>();
    private BattleManager battleManager { get; set; }
    /// <summary>
    /// The deck position currently drawn; HP updates from any other enemy are ignored.
    /// </summary>
    private DeckPosition _targetDeckPosition;
    
    /// <summary>
    /// Start
    /// </summary>
    public System.Collections.IEnumerator Start()
    {
        while (battleManager == null)
        {
            battleManager = FindObjectOfType<BattleManager>();
            yield return null;
        }

        while (battleManager.Battle == null ||
               battleManager.Enemies == null ||
               battleManager.TargetDeckPosition == null ||
               battleManager.Turn == null)
        {
            yield return null;
        }

        _targetDeckPosition = battleManager.TargetDeckPosition.Value;

        // 対象変更時再描画
        battleManager.TargetDeckPosition
            .Where(x => !SingletonMonoBehaviour<BattleManager>.Instance.Battle.IsPreparingNextBattle.Value)
            .Select(x => x)
            .Subscribe(__ =>
            {
                // Stops any running background-gauge animation before redrawing for the new
                // target. Target changes during next-battle preparation are filtered out above.
                StopAllCoroutines();
                UpdateEnemyInfo();
            }, ex => { }).AddTo(gameObject);

        // 次のバトル準備中は表示を消し、準備完了で再描画
        battleManager.Battle.IsPreparingNextBattle.Subscribe(a =>
        {
            // Reads the current value from the BattleManager singleton instead of the emitted
            // value.
            if (SingletonMonoBehaviour<BattleManager>.Instance.Battle.IsPreparingNextBattle.Value)
            {
                EnemyElementObj.ChangeNone();
                EnemyNameLabel.text = string.Empty;
            }
            else
            {
                UpdateEnemyInfo();
            }
        }, ex => { }).AddTo(gameObject);
    }

    public void UpdateEnemyInfo()
    {
        // Nothing is redrawn outside the player's turn.
        if (!battleManager.Turn.IsPlayer.Value)
        {
            return;
        }

        _targetDeckPosition = battleManager.TargetDeckPosition.Value;
        var character = battleManager.GetTargetCharacterController(_targetDeckPosition).Character;
        var hitPoint = (int)character.HitPoint;
        var maxHitPoint = character.MaxHitPoint.Get();

        EnemyHpGaungeFgObj.maxValue = maxHitPoint;
        EnemyHpGaungeFgObj.value = hitPoint;
        EnemyHpGaungeBgObj.maxValue = maxHitPoint;
        EnemyHpGaungeBgObj.value = hitPoint;

        // Example: 37 of 120 HP gives 30.83, shown as "31"; Ceil keeps an enemy with a tiny HP
        // fraction above "0".
        var hitPointPercentage = (float)hitPoint / maxHitPoint * 100.0f;
        EnemyHpLabel.text = Mathf.Ceil(hitPointPercentage).ToString();

        // 敵の属性
        EnemyElementObj.ChangeElementIcon(character.ElementType);

        EnemyNameLabel.text = character.CharacterName;

        // Each call adds a new subscription for the drawn enemy.
        SubscribeEnemyHitPoint(character);
    }

    private System.Collections.IEnumerator ExecuteAnimation(float startVal, float endVal)
    {
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuad);

        while (currentTime < startTime + ProcTime)
        {
            // Example: one second into a ProcTime of 2.0 gives 0.5 for the easing.
            var percentage = (currentTime - startTime)/ProcTime;
            var hpValue = easingFunction.Calculate(startVal, endVal, percentage);
            EnemyHpGaungeBgObj.value = hpValue;
            // This sets currentTime to the current real time, so the animation ignores
            // Time.timeScale.
            currentTime += Time.realtimeSinceStartup - currentTime;
            yield return null;
        }
        // The loop ends before the percentage reaches 1, so the end value is set explicitly.
        EnemyHpGaungeBgObj.value = endVal;
    }

    private const float ProcTime = 2.0f;

    /// <summary>
    /// 敵HP購読処理
    /// </summary>
    /// <param name="enemy">敵キャラ</param>
    private void SubscribeEnemyHitPoint(Character enemy)
    {
        // 前回のHPを保存する変数
        var beforeHitPoint = enemy.HitPoint;

        // beforeHitPoint lives in this closure, so each subscription keeps its own last HP as the
        // start of the next background animation.
        enemy.OnChangeHitPointAsObserverable().Select(x => x).Subscribe(hitPoint =>
        {
            // 表示中の対象でない場合は処理を抜ける
            if (_targetDeckPosition != enemy.DeckPosition)
            {
                // Compared against the position last drawn by UpdateEnemyInfo.
                return;
            }

            EnemyHpGaungeFgObj.value = hitPoint;

            var hpPercentage = (float) hitPoint/(enemy.MaxHitPoint.Get())*100;
            EnemyHpLabel.text = Mathf.Ceil(hpPercentage).ToString();
            // Starts another animation without stopping earlier ones; only a target change stops
            // them all.
            StartCoroutine(ExecuteAnimation(beforeHitPoint, hitPoint));

            // Read again after the update, so the next change animates from this value.
            beforeHitPoint = enemy.HitPoint;
        }, ex => { });
    }
}
