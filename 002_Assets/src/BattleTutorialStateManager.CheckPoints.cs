/*
 * Runs the battle tutorial as a sequence of BattleTutorialState checkpoints. Start caches the
 * battle, UI and tutorial singletons and the input stream, hooks two burst attack events, and then
 * enters the first checkpoint. UpdateCheckPoint stores the new State. An explanation state calls
 * OnDisableEventSystem, shows its opening line and runs its remaining lines through Explain, whose
 * OK and NG handlers pick the next step. Any other state is a waiting state that hands control
 * back to the player.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UnityEngine;

public partial class BattleTutorialStateManager
{
    /// <summary>
    /// The State filters make each burst hook act only in its own waiting state: the player's
    /// cut-in end counts only in バーストアタック一回目発動待機中, and IsExecuting turning false counts only in
    /// バーストアタック二回目発動. Both subscriptions end when this object is destroyed.
    /// </summary>
    private void Start()
    {
        _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        _uiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
        _tutorialManager = SingletonMonoBehaviour<TutorialStateManager>.Instance;
        // ToDictionary throws if two command controllers share a DeckPosition, so each deck
        // position must appear only once.
        _commandButtons = _uiRootManager.CommandControllers.ToDictionary(x => x.DeckPosition);
        _click = _battleManager.InputObservable;

        // 一回目のバーストアタックはカットインが終わった時に次へ進む
        _battleManager.BurstAttackState.BurstAttackCutIns[BattleConstBase.PlayerType.Player]
            .OnCutInEndAnimationEventAsObservable()
            .Where(_ => State == BattleTutorialState.バーストアタック一回目発動待機中)
            .Subscribe(Processバーストアタック一回目カットイン終了)
            .AddTo(this);

        // 二回目のバーストアタックは撃ち終えた時に次へ進む
        _battleManager.BurstAttackState.IsExecuting
            .Where(x => !x && State == BattleTutorialState.バーストアタック二回目発動)
            .Subscribe(Processまだ発動可能)
            .AddTo(this);

        // This call comes last because the first checkpoint's Explain reads _click and the waiting
        // states use _tutorialManager, and both are set above.
        UpdateCheckPoint(BattleTutorialState.上画面説明);
    }

    /// <summary>
    /// チュートリアルを次の段階へ進める。説明の段階は吹き出しで説明し、待機の段階はプレイヤーの操作を待つ
    /// </summary>
    private void UpdateCheckPoint(BattleTutorialState state)
    {
        // State is set before any handler runs, so the burst filters from Start and the handlers
        // called below already see the new checkpoint.
        State = state;

        switch (state)
        {
            case BattleTutorialState.上画面説明:
                OnDisableEventSystem();
                Processｰチュートリアルバトルを開始します();
                // With three steps, Explain runs a grace wait and then Processｰ上画面説明へ, a tap and
                // then ProcessｰShowX上画面説明, and a grace wait and then Processｰ下画面説明へ. A last tap
                // then reaches ProcessｰOK上画面説明, and an error goes to ProcessｰNG上画面説明.
                Explain(Processｰ上画面説明へ, ProcessｰShowX上画面説明, Processｰ下画面説明へ)
                    .Subscribe(ProcessｰOK上画面説明, ProcessｰNG上画面説明).AddTo(this);
                break;

            case BattleTutorialState.下画面説明:
                OnDisableEventSystem();
                ProcessｰShowX下画面説明();
                // With one step, the sequence is a grace wait, then Processｰキャラクターコマンド説明へ, then
                // one tap before the OK handler runs.
                Explain(Processｰキャラクターコマンド説明へ)
                    .Subscribe(ProcessｰOK下画面説明, ProcessｰNG下画面説明).AddTo(this);
                break;

            case BattleTutorialState.キャラクターコマンド説明:
                OnDisableEventSystem();
                ProcessｰShowXキャラクターコマンド説明();
                Explain(Processｰキャラクターの攻撃はターン毎に1人1回しか実行できず)
                    .Subscribe(ProcessｰOKキャラ操作説明, ProcessｰNGキャラ操作説明).AddTo(this);
                break;

            case BattleTutorialState.キャラクター動かす:
                OnDisableEventSystem();
                Processｰキャラの動かし方();
                Explain(Processｰキャラ動かす説明)
                    .Subscribe(ProcessｰOKコマンド実行, ProcessｰNGコマンド実行).AddTo(this);
                break;

            case BattleTutorialState.シールド説明:
                OnDisableEventSystem();
                ProcessｰShowXシールド状態説明(Unit.Default);
                Explain(Processｰ解除方法の説明, Processｰ解除方法, Processｰマジック攻撃無視の説明へ, Processｰマジック攻撃無視の説明, Processｰ攻撃説明)
                    .Subscribe(ProcessｰOKシールド状態説明, ProcessｰNGシールド状態説明).AddTo(this);
                break;

            case BattleTutorialState.シールドブレイク成功:
                OnDisableEventSystem();
                ProcessｰShowXシールド条件クリア(Unit.Default);
                Explain(Processダメージ説明へ, Processダメージ説明, Processディフェンスシールド解除の説明へ, Processディフェンスシールド解除の説明, Processターン終了時の説明へ)
                    .Subscribe(ProcessｰOKシールドブレイク, ProcessｰNGシールドブレイク).AddTo(this);
                break;

            case BattleTutorialState.Enemyターンチェンジ:
                OnDisableEventSystem();
                ProcessｰShowXターン終了時は相手のターンに移行(Unit.Default);
                Explain(Processキャラクターの動作や攻撃については次のターンにリセットされて)
                    .Subscribe(ProcessｰOKEnemyターンチェンジ待機へ, ProcessｰNGEnemyターンチェンジ待機へ).AddTo(this);
                break;

            case BattleTutorialState.ターン数増加:
                OnDisableEventSystem();
                ProcessｰShowXターンは1とカウントされます(Unit.Default);
                Explain(Processターンの進行の流れを説明した後に２回目のバトルを開始します)
                    .Subscribe(ProcessｰOKPlayerターンチェンジ待機へ, ProcessｰNGPlayerターンチェンジ待機へ).AddTo(this);
                break;

            case BattleTutorialState.二回目のバトル開始:
                OnDisableEventSystem();
                Processｰガードの説明をする(Unit.Default);
                Explain(Processｰガード状態の説明へ, Processｰガード状態の解除の説明, Processｰガード操作の説明へ, Processｰガード操作の説明, Processｰガード操作へ)
                    .Subscribe(ProcessｰOK二回目のバトル開始待機, ProcessｰNG二回目のバトル開始待機).AddTo(this);
                break;

            case BattleTutorialState.ガード:
                OnDisableEventSystem();
                Processガード画像の説明(Unit.Default);
                Explain(Processガード状態を解除する方法の説明へ, Processガード状態を解除する方法の説明, Process三回目のバトル開始待機へ)
                    .Subscribe(ProcessｰOK三回目のバトル開始待機, ProcessｰNG三回目のバトル開始待機).AddTo(this);
                break;

            case BattleTutorialState.三回目のバトル開始:
                OnDisableEventSystem();
                Processｰバーストアタック操作の説明(Unit.Default);
                // Seven steps alternate grace, tap, grace, tap, grace, tap, grace, so
                // Processゲージをたくさん貯める説明へ follows a grace wait, and one more tap is still needed.
                Explain(Processゲージの最後に到達した時の説明へ, ProcessゲージのMAX状態説明, Processバーストアタックについての説明, ProcessArrowGaugeMaxの説明, Process必殺技ゲージを直接溜めるの説明へ, Process必殺技ゲージを直接溜めるの説明, Processゲージをたくさん貯める説明へ)
                    .Subscribe(ProcessｰOKバーストゲージ一回目満タンになるまで待機中, ProcessｰNGバーストゲージ一回目満タンになるまで待機中).AddTo(this);
                break;

            case BattleTutorialState.バーストゲージ一回目満タン:
                OnDisableEventSystem();
                Processｰ必殺技ゲージ１００の説明(Unit.Default);
                Explain(Processバーストアタック発動説明, ProcessバーストアタックをConditionClear, Process打ち消しの説明, Process打ち消し方法の説明, Processチュートリアルで早送りの説明へ, Processチュートリアルで早送りの説明, Process特殊攻撃操作の指示へ)
                    .Subscribe(ProcessｰOKバーストゲージ一回目満タン, ProcessｰNGバーストゲージ一回目満タン).AddTo(this);
                break;

            case BattleTutorialState.バーストアタック一回目カットイン終了:
                OnDisableEventSystem();
                Processバーストアタックゲージの説明(Unit.Default);
                Explain(Processバーストアタックの説明へ, Processバーストアタック効果の説明, Processポジションによって発動条件が異なる説明へ)
                    .Subscribe(ProcessｰOKバーストアタック発動待機1, ProcessｰNGバーストアタック発動待機1).AddTo(this);
                break;

            case BattleTutorialState.バーストゲージ二回目満タン:
                OnDisableEventSystem();
                Processバーストゲージ発動後の説明(Unit.Default);
                Explain(Processバーストゲージ連続発動の説明へ, Processキャラクターをバーストターゲットに指定の説明, Processバーストアタック二回目発動待機へ)
                    .Subscribe(ProcessｰOKバーストゲージ二回目満タンになるまで待機中, ProcessｰNGバーストゲージ二回目満タンになるまで待機中).AddTo(this);
                break;

            case BattleTutorialState.バーストアタック二回目終了:
                OnDisableEventSystem();
                Processバーストアタック終了時の説明(Unit.Default);
                Explain(Processバーストアタック発動のリスクの説明へ, Processそのタイミングをよく計って下さいの説明, Process発動できるのはここまで説明へ)
                    .Subscribe(ProcessｰOKバーストアタック発動待機2, ProcessｰNGバーストアタック発動待機2).AddTo(this);
                break;

            case BattleTutorialState.バーストチェイン発動:
                OnDisableEventSystem();
                Processバーストチェイン発動の説明(Unit.Default);
                Explain(Processタップ回数の説明へ, Processチェイン数カウントにタップ数が入るの説明, Processミス判定の説明へ, Processタップミスは不利になるのでタップの際には注意しましょうの説明, Process連続タップ実施の説明へ)
                    .Subscribe(Processあえて今はやらない, ex => Processバーストチェイン結果表示へ(Unit.Default)).AddTo(this);
                break;

            case BattleTutorialState.バーストチェイン結果表示:
                OnDisableEventSystem();
                Process必殺技が出来る事についての説明(Unit.Default);
                Explain(Processパーティ編成についての説明へ, Processパーティ編成についての説明, Processそれではの説明へ, Processそれではの説明, Processマルチプレイの説明へ)
                    .Subscribe(ProcessｰOKバーストチェイン発動待機, ProcessｰNGバーストチェイン発動待機).AddTo(this);
                break;

            default:
                // 待機の段階: 吹き出しを消し、時間と操作を戻してプレイヤーの操作を待つ
                _tutorialManager.BalloonController.gameObject.SetActive(false);
                OnResumeTime();
                OnEnableEventSystem();
                break;
        }
    }

    /// <summary>
    /// 説明を進める。最初の一行は出ている。偶数番目は猶予の後に（次へを出す）、奇数番目はタップで（次の行を出す）
    /// 順に行い、最後のタップで通知する
    /// </summary>
    private IObservable<Unit> Explain(params Action<Unit>[] steps)
    {
        // Observable.Return emits one Unit, so each step's Do runs once per call, and each wait is
        // subscribed only after the step before it has run.
        var chain = Observable.Return(Unit.Default);
        for (var i = 0; i < steps.Length; i++)
        {
            // Counting from zero, even indices wait for Grace and odd indices wait for one tap:
            // step 0 follows a grace wait, step 1 follows a tap, step 2 follows a grace wait.
            chain = (i % 2 == 0 ? chain.SelectMany(_ => Grace()) : chain.SelectMany(_ => _click.Take(1))).Do(steps[i]);
        }

        // The caller's OnNext handler waits on this closing tap; with zero steps, Explain is just
        // a single tap.
        return chain.SelectMany(_ => _click.Take(1));
    }

    /// <summary>
    /// クリックスキップしはじめるまでの猶予。時間を止めている間も進むよう実時間で待つ
    /// </summary>
    private IObservable<Unit> Grace()
    {
        // realtimeSinceStartup ignores Time.timeScale, and FromCoroutine emits one Unit when the
        // coroutine finishes.
        return Observable.FromCoroutine(() => WaitRealtime((float)_skipDelay.TotalSeconds));
    }

    private static IEnumerator WaitRealtime(float seconds)
    {
        // A delay of zero or less means end is already reached, so the loop never yields and the
        // wait completes at once.
        var end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
