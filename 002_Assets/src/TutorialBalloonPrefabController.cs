/*
 * Drives a tutorial speech balloon in Unity UI. Each public setter picks a Japanese caption for a
 * Voice value, and for battle captions also places the balloon at an upper or lower position. A
 * Voice the setter does not handle hides the whole object instead. Every setter first calls
 * InitBalloon, which reactivates the object, clears the caption and restarts two endless
 * coroutines: one pulses the speaker icon and one rocks the balloon. OnNextToVoice later replaces
 * those with a pulsing tap marker. A second part turns subscriptions to its step observables into
 * a queue that fires one subscriber per tap or per one-second pause, in subscription order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour on the balloon prefab. The five public UI fields are used without null checks:
/// every setter writes VoiceBalloonText, and the coroutines write Speaker, VoiceBalloon and
/// TapTransform. All three easing functions are separate per-instance objects of the ease-out sine
/// type. All animation timing reads Time.realtimeSinceStartup and yields once per frame, so it
/// keeps running at the same speed whatever Time.timeScale is.
/// </summary>
public class TutorialBalloonPrefabController : MonoBehaviour
{
    /// <summary> 繰り返しの回数 </summary>
    private const int LoopCount = 3;

    /// <summary> SE発声後の待機時間 </summary>
    private const float WaitCount = 0.5f;

    #region スピーカー

    /// <summary> スピーカーの1回に掛ける時間 </summary>
    private const float SpeakProcTime = 0.1f;

    /// <summary> スピーカーの最小拡縮値 </summary>
    private const float SpeakMinScale = 1.0f;

    /// <summary> スピーカーの最大拡縮値 </summary>
    private const float SpeakMaxScale = 1.1f;

    /// <summary> スピーカーのイージング関数 </summary>
    private readonly Assets.Scripts.Core.EasingFunctions.IEasingFunction _speakerEasingFunction =
        Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutSine);

    #endregion

    #region 吹き出し

    /// <summary> 吹き出しの1回に掛ける時間 </summary>
    private const float BalloonProcTime = 0.2f;

    /// <summary> 吹き出しの最小回転値 </summary>
    private const float BalloonMinRotat = -0.2f;

    /// <summary> 吹き出しの最大回転値 </summary>
    private const float BalloonMaxRotat = 0.2f;

    /// <summary> 吹き出しのイージング関数 </summary>
    private readonly Assets.Scripts.Core.EasingFunctions.IEasingFunction _balloonEasingFunction =
        Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutSine);

    #endregion

    #region タップのアニメーション

    /// <summary> タップの1回に掛ける時間 </summary>
    private const float TapProcTime = 0.3f;

    /// <summary> タップの最小拡縮値 </summary>
    private const float TapMinScale = 1.0f;

    /// <summary> タップの最大拡縮値 </summary>
    private const float TapMaxScale = 1.2f;

    /// <summary> タップのイージング関数 </summary>
    private readonly Assets.Scripts.Core.EasingFunctions.IEasingFunction _tapEasingFunction =
        Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutSine);

    #endregion

    #region UI

    /// <summary> 親オブジェクト </summary>
    public RectTransform CurrenTransform;

    /// <summary> スピーカー </summary>
    public RectTransform Speaker;

    /// <summary> ボイス吹出し </summary>
    public RectTransform VoiceBalloon;

    /// <summary> タップオブジェクト </summary>
    public RectTransform TapTransform;

    /// <summary> ボイス吹出し テキストUI </summary>
    public Text VoiceBalloonText;

    #endregion

    /// <summary>
    /// Shared reset run by every public setter before it chooses a caption. The order matters. The
    /// object is activated first because Unity does not start a coroutine on an inactive
    /// GameObject. StopAllCoroutines runs before the two StartCoroutine calls, so repeated setter
    /// calls do not stack extra speaker or balloon loops on top of the ones already running.
    /// </summary>
    private void InitBalloon()
    {
        // activeSelf reads only this object's own flag. If a parent is inactive, the object stays
        // hidden in the hierarchy and the coroutines below cannot start, so the parent must
        // already be active.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        // This also ends a TapAnimation started by OnNextToVoice. The tap marker is then hidden
        // two lines below, so each new caption starts without it.
        StopAllCoroutines();

        // Clearing here means a Voice that passes a setter's switch without matching a text case
        // leaves an empty caption rather than the previous one.
        VoiceBalloonText.text = string.Empty;
        TapTransform.gameObject.SetActive(false);

        // The speaker and balloon loops run side by side and never finish on their own. They stop
        // only through StopAllCoroutines (here or in OnNextToVoice) or when the object is
        // deactivated.
        StartCoroutine(SpeakerAnimation());
        StartCoroutine(BalloonAnimation());
    }

    /// <summary>
    /// 主人公から別のキャラクターの発声に切り替わった瞬間
    /// </summary>
    public void OnNextToVoice()
    {
        // Stops the speaker pulse and balloon rocking mid-motion. Speaker scale and VoiceBalloon
        // rotation keep whatever value the last frame wrote; they do not return to 1 and zero.
        StopAllCoroutines();

        // The marker's own active flag is set even while the balloon object is inactive. Only
        // starting the animation depends on the check below.
        TapTransform.gameObject.SetActive(true);

        // Unity refuses to start a coroutine on an object that is not active in the hierarchy, so
        // the pulse is started only when it can run.
        if (gameObject.activeInHierarchy)
            StartCoroutine(TapAnimation());
    }

    /// <summary>
    /// 戦闘時に再生する吹き出しのTransformを設定する
    /// </summary>
    public void SetBattleBalloonTransform(Assets.Scripts.EnumValues.Voice voiceData)
    {
        // Battle captions also go through InitBalloon first. Even a Voice that ends up hidden
        // briefly reactivates the object and restarts its coroutines before the default branch
        // switches it off again.
        InitBalloon();

        // The labels here are grouped only by screen position; the caption text itself is chosen
        // separately by SetBattleBalloonText.
        switch (voiceData)
        {
            // Any Voice not listed below hides the balloon. Deactivating the GameObject also stops
            // the coroutines InitBalloon just started, because Unity halts the coroutines of an
            // inactive object.
            default:
                gameObject.SetActive(false);
                break;

            case Voice.チュートリアルバトルを開始します:
            case Voice.音声ガイダンスで進行致しますので音量をONにしてください:
            case Voice.上画面右側があなたのパーティで左側が相手のパーティです:
            case Voice.キャラクターにはディフェンスシールドが展開されており:
            case Voice.解除するには沢山のクリティカルを重ねてシールド状態を:
            case Voice.魔法攻撃の場合はそれを無視してブレイクさせる事ができます:
            case Voice.相手のシールドをブレイクさせる事に成功しました:
            case Voice.ここからはより多くのダメージを与える事ができさらにコンボのカウントも始まります:
            case Voice.それでは残りのキャラクターも全てタップして攻撃してみましょう:
            case Voice.こちらの攻撃可能キャラクターがいなくなったら相手の攻撃ターンに移ります:
            case Voice.ターンはあなたと相手の攻撃が終わった時点で1とカウントされます:
            case Voice.ここではHPを回復させるスキルを使用してみましょう:
            case Voice.キャラクターのスキルをタップしてください:
            case Voice.このようにバーストアタックを打つと100あるバーストゲージが徐々に減少していきます:
            case Voice.今発動しているバーストアタックによりもう一度100までたまれば2キャラクター目の:
            case Voice.バーストアタックを連発させればさせる程その時のゲージ減少幅は大きくなります:
            case Voice.今回のバーストアタックでは100まで溜まらなかったので技を発動出来るのはここまでです:
            case Voice.キャラクター2人のバーストアタックを続けて打つことができたのでバーストチェインが発生しました:
            case Voice.チェイン数分のカウント内にできるだけ多くの連続タップを行います:
            case Voice.バーストアタックの種類によって技の発動でどれだけバーストゲージを溜められるかが異なります:
            case Voice.全員のバーストチェインが発動可能になるパーティ編成を目指してみてください:
            case Voice.それでは相手を全滅させましょう:
                // false selects y = -620 in the parent's local space, with x and z at 0.
                SetTransform(false);
                SetBattleBalloonText(voiceData);
                break;

            // This group uses the upper position, y = 400. Otherwise it takes the same text path
            // as the group above.
            case Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが:
            case Voice.キャラクターコマンドの左にある白いバーはキャラクターの:
            case Voice.それでは実際に1キャラクターだけ動かしてみましょう:
            case Voice.下画面のキャラクターをタップして攻撃を開始してください:
            case Voice.それでは他のキャラクターもタップしてみましょう:
            case Voice.それではキャラクターコマンドをタップして相手を全滅させてみましょう:
            case Voice.このターンではスキルを使用してみましょう:
            case Voice.画面右下のスキルボタンをタップしてください:
            case Voice.回復させたいキャラクターを下の画面でタップしましょう:
            case Voice.キャラクターを選択したらUSEボタンをタップしてください:
            case Voice.スキルはそれぞれがもつ発動に必要なターンを経過すると使用可能になります:
            case Voice.それではキャラクターコマンドをタップして相手を全滅させましょう:
            case Voice.このバトルでは必殺技であるバーストアタックについて説明します:
            case Voice.画面中央にある矢印ゲージはHIT数やブレイククリティカル等:
            case Voice.これが100まで満たされると必殺技の発動可能状態になります:
            case Voice.今回は一気に溜まる様に調整していますのでまずはキャラクターをタップして攻撃してみましょう:
            case Voice.バーストゲージが100溜まった状態になりました:
            case Voice.この状態でバーストアタックを打たせたいキャラクターの:
            case Voice.尚通常では中央の帯を下方向にフリックするか発動せずに:
            case Voice.キャラクターコマンドを左右どちらかにフリックする事でガード状態になります:
            case Voice.ガードはターンの開始時のみ行う事が可能です:
            case Voice.それでは中央のキャラクターを左右どちらかにフリックしてガードをしてみましょう:
            case Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります:
            case Voice.それでは中央のキャラクターを上方向にフリックしてみましょう:
            case Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの:
            case Voice.キャラクターコマンドを上方向にフリックしましょう:
            case Voice.それでは下画面を沢山タップしてみましょう:
                SetTransform(true);
                SetBattleBalloonText(voiceData);
                break;
        }
    }

    /// <summary>
    /// 親のtransformを設定する
    /// </summary>
    /// <param name="setTop">true=上画面, false=下画面</param>
    private void SetTransform(bool setTop)
    {
        // 上、左下合わせ
        CurrenTransform.localPosition = !setTop ? new Vector3(0f, -620f, 0f) : new Vector3(0f, 400f, 0f);
    }

    /// <summary>
    /// 戦闘時に再生するボイスのテキストを設定する
    /// </summary>
    /// <param name="voice">ボイスデータ</param>
    private void SetBattleBalloonText(Voice voice)
    {
        // A voice with no case here leaves the caption empty, because InitBalloon has already
        // cleared it. Line breaks inside a caption come from the Environment.NewLine joins, so
        // they sit at fixed points in each string.
        switch (voice)
        {
            case Voice.チュートリアルバトルを開始します:
                VoiceBalloonText.text = "チュートリアルバトルを開始します。";
                break;

            case Voice.音声ガイダンスで進行致しますので音量をONにしてください:
                // Environment.NewLine is the platform's newline sequence, so the exact break
                // characters depend on the platform the build runs on.
                VoiceBalloonText.text = "音声ガイダンスで進行致しますので、" + Environment.NewLine +
                                        "音量をONにしてください。";
                break;

            case Voice.上画面右側があなたのパーティで左側が相手のパーティです:
                VoiceBalloonText.text = "上画面右側があなたのパーティで" + Environment.NewLine +
                                        "左側が相手のパーティです。";
                break;

            case Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが:
                VoiceBalloonText.text = "下画面のキャラクターコマンドをタップする事で" + Environment.NewLine +
                                        "そのキャラクターが攻撃を開始します。";
                break;

            case Voice.キャラクターコマンドの左にある白いバーはキャラクターの:
                // Three-line captions like this one need the balloon's Text area to be tall enough
                // for three rows; nothing here shrinks or clips the text.
                VoiceBalloonText.text = "キャラクターコマンドの左にある白いバーは" + Environment.NewLine +
                                        "キャラクターの攻撃可能回数を示しており、" + Environment.NewLine +
                                        "2つあるキャラクターは2回タップする事ができます。";
                break;

            case Voice.それでは実際に1キャラクターだけ動かしてみましょう:
                VoiceBalloonText.text = "それでは実際に1キャラクターだけ" + Environment.NewLine +
                                        "動かしてみましょう。";
                break;

            case Voice.下画面のキャラクターをタップして攻撃を開始してください:
                VoiceBalloonText.text = "下画面のキャラクターをタップして" + Environment.NewLine +
                                        "攻撃を開始してください。";
                break;

            case Voice.キャラクターにはディフェンスシールドが展開されており:
                VoiceBalloonText.text = "キャラクターにはディフェンスシールドが" + Environment.NewLine +
                                        "展開されており、このままだと充分なダメージを" + Environment.NewLine +
                                        "与える事ができません。";
                break;

            case Voice.解除するには沢山のクリティカルを重ねてシールド状態を:
                VoiceBalloonText.text = "解除するには沢山のクリティカルを重ねて、" + Environment.NewLine +
                                        "シールド状態をブレイクさせる必要があります。" + Environment.NewLine +
                                        "（※2人以上のHITを同時に重ねるとクリティカル）";
                break;

            case Voice.魔法攻撃の場合はそれを無視してブレイクさせる事ができます:
                VoiceBalloonText.text = "魔法攻撃の場合はそれを無視して" + Environment.NewLine +
                                        "ブレイクさせる事ができます(確率30%)。";
                break;

            case Voice.それでは他のキャラクターもタップしてみましょう:
                VoiceBalloonText.text = "それでは他のキャラクターもタップしてみましょう。";
                break;

            case Voice.相手のシールドをブレイクさせる事に成功しました:
                VoiceBalloonText.text = "相手のシールドをブレイクさせる事に成功しました。";
                break;

            case Voice.ここからはより多くのダメージを与える事ができさらにコンボのカウントも始まります:
                VoiceBalloonText.text = "ここからはより多くのダメージを与える事ができ、" + Environment.NewLine +
                                        "さらにコンボのカウントも始まります。";
                break;

            case Voice.それでは残りのキャラクターも全てタップして攻撃してみましょう:
                VoiceBalloonText.text = "それでは残りのキャラクターも全てタップして" + Environment.NewLine +
                                        "攻撃してみましょう。";
                break;

            case Voice.こちらの攻撃可能キャラクターがいなくなったら相手の攻撃ターンに移ります:
                VoiceBalloonText.text = "こちらの攻撃可能キャラクターがいなくなったら" + Environment.NewLine +
                                        "相手の攻撃ターンに移ります。";
                break;

            case Voice.ターンはあなたと相手の攻撃が終わった時点で1とカウントされます:
                VoiceBalloonText.text = "ターンはあなたと相手の攻撃が終わった時点で" + Environment.NewLine +
                                        "1とカウントされます。";
                break;

            case Voice.それではキャラクターコマンドをタップして相手を全滅させてみましょう:
                VoiceBalloonText.text = "それではキャラクターコマンドをタップして" + Environment.NewLine +
                                        "相手を全滅させてみましょう。";
                break;

            case Voice.このターンではスキルを使用してみましょう:
                VoiceBalloonText.text = "このターンではスキルを使用してみましょう。";
                break;

            case Voice.画面右下のスキルボタンをタップしてください:
                VoiceBalloonText.text = "画面右下のスキルボタンをタップしてください。";
                break;

            case Voice.ここではHPを回復させるスキルを使用してみましょう:
                VoiceBalloonText.text = "ここではHPを回復させるスキルを" + Environment.NewLine +
                                        "使用してみましょう。";
                break;

            case Voice.キャラクターのスキルをタップしてください:
                VoiceBalloonText.text = "キャラクターのスキルをタップしてください。";
                break;

            case Voice.回復させたいキャラクターを下の画面でタップしましょう:
                VoiceBalloonText.text = "回復させたいキャラクターを下の画面で" + Environment.NewLine +
                                        "タップしましょう。";
                break;

            case Voice.キャラクターを選択したらUSEボタンをタップしてください:
                VoiceBalloonText.text = "キャラクターを選択したら、" + Environment.NewLine +
                                        "USEボタンをタップしてください。";
                break;

            case Voice.スキルはそれぞれがもつ発動に必要なターンを経過すると使用可能になります:
                VoiceBalloonText.text = "スキルはそれぞれがもつ発動に必要なターンを" + Environment.NewLine +
                                        "経過すると使用可能になります。";
                break;

            case Voice.それではキャラクターコマンドをタップして相手を全滅させましょう:
                VoiceBalloonText.text = "それではキャラクターコマンドをタップして相手を" + Environment.NewLine +
                                        "全滅させましょう。";
                break;

            case Voice.このバトルでは必殺技であるバーストアタックについて説明します:
                VoiceBalloonText.text = "このバトルでは必殺技である" + Environment.NewLine +
                                        "バーストアタックについて説明します。";
                break;

            case Voice.画面中央にある矢印ゲージはHIT数やブレイククリティカル等:
                VoiceBalloonText.text = "画面中央にある矢印ゲージは" + Environment.NewLine +
                                        "HIT数やブレイク、クリティカル等様々な事象で、" + Environment.NewLine +
                                        "パワーが充填されていきます。";
                break;

            case Voice.これが100まで満たされると必殺技の発動可能状態になります:
                VoiceBalloonText.text = "これが100%まで満たされると" + Environment.NewLine +
                                        "必殺技の発動可能状態になります。";
                break;

            case Voice.今回は一気に溜まる様に調整していますのでまずはキャラクターをタップして攻撃してみましょう:
                VoiceBalloonText.text = "今回は一気に溜まる様に調整していますので、" + Environment.NewLine +
                                        "まずはキャラクターをタップして攻撃してみましょう。";
                break;

            case Voice.バーストゲージが100溜まった状態になりました:
                VoiceBalloonText.text = "バーストゲージが100％溜まった状態になりました。";
                break;

            case Voice.この状態でバーストアタックを打たせたいキャラクターの:
                VoiceBalloonText.text = "この状態でバーストアタックを打たせたい" + Environment.NewLine +
                                        "キャラクターのコマンドを上方向にフリックすると" + Environment.NewLine +
                                        "技が発動します。";
                break;

            case Voice.尚通常では中央の帯を下方向にフリックするか発動せずに:
                VoiceBalloonText.text = "尚、通常では中央の帯を下方向にフリックするか、" + Environment.NewLine +
                                        "発動せずに5秒を経過すると" + Environment.NewLine +
                                        "そのチャンスが失われます。";
                break;

            case Voice.キャラクターコマンドを左右どちらかにフリックする事でガード状態になります:
                VoiceBalloonText.text = "キャラクターコマンドを左右どちらかにフリック" + Environment.NewLine +
                                        "する事でガード状態になります。";
                break;

            case Voice.ガードはターンの開始時のみ行う事が可能です:
                VoiceBalloonText.text = "ガードはターンの開始時のみ行う事が可能です。";
                break;

            case Voice.それでは中央のキャラクターを左右どちらかにフリックしてガードをしてみましょう:
                VoiceBalloonText.text = "それでは中央のキャラクターを左右どちらかに" + Environment.NewLine +
                                        "フリックしてガードをしてみましょう。";
                break;

            case Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります:
                VoiceBalloonText.text = "ガード中はダメージを大幅に軽減する事ができますが、" + Environment.NewLine +
                                        "そのターンは攻撃に参加できなくなります。";
                break;

            case Voice.それでは中央のキャラクターを上方向にフリックしてみましょう:
                VoiceBalloonText.text = "それでは中央のキャラクターを" + Environment.NewLine +
                                        "上方向にフリックしてみましょう。";
                break;

            case Voice.このようにバーストアタックを打つと100あるバーストゲージが徐々に減少していきます:
                VoiceBalloonText.text = "このようにバーストアタックを打つと、" + Environment.NewLine +
                                        "100%あるバーストゲージが徐々に" + Environment.NewLine +
                                        "減少していきます。";
                break;

            case Voice.今発動しているバーストアタックによりもう一度100までたまれば2キャラクター目の:
                VoiceBalloonText.text = "今発動しているバーストアタックにより" + Environment.NewLine +
                                        "もう一度100%たまれば、2キャラクター目の" + Environment.NewLine +
                                        "バーストアタックも連続して打てる様になります。";
                break;

            case Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの:
                VoiceBalloonText.text = "1人目のバーストアタックで再度ゲージが100%まで" + Environment.NewLine +
                                        "溜まりましたので、他のキャラクターの" + Environment.NewLine +
                                        "バーストアタックを続けて発動する事ができます。";
                break;

            case Voice.キャラクターコマンドを上方向にフリックしましょう:
                VoiceBalloonText.text = "キャラクターコマンドを上方向にフリックしましょう。";
                break;

            case Voice.バーストアタックを連発させればさせる程その時のゲージ減少幅は大きくなります:
                VoiceBalloonText.text = "バーストアタックを連発させればさせる程、" + Environment.NewLine +
                                        "その時のゲージ減少幅は大きくなります。";
                break;

            case Voice.今回のバーストアタックでは100まで溜まらなかったので技を発動出来るのはここまでです:
                VoiceBalloonText.text = "今回のバーストアタックでは100%まで" + Environment.NewLine +
                                        "溜まらなかったので、" + Environment.NewLine +
                                        "技を発動出来るのはここまでです。";
                break;

            case Voice.キャラクター2人のバーストアタックを続けて打つことができたのでバーストチェインが発生しました:
                VoiceBalloonText.text = "キャラクター2人の" + Environment.NewLine +
                                        "バーストアタックを続けて打つことができたので、" + Environment.NewLine +
                                        "バーストチェインが発生しました。";
                break;

            case Voice.チェイン数分のカウント内にできるだけ多くの連続タップを行います:
                VoiceBalloonText.text = "チェイン数分のカウント内に、" + Environment.NewLine +
                                        "できるだけ多くの連続タップを行います。";
                break;

            case Voice.それでは下画面を沢山タップしてみましょう:
                VoiceBalloonText.text = "それでは下画面を沢山タップしてみましょう。";
                break;

            case Voice.バーストアタックの種類によって技の発動でどれだけバーストゲージを溜められるかが異なります:
                VoiceBalloonText.text = "バーストアタックの種類によって、技の発動でどれだけ" + Environment.NewLine +
                                        "バーストゲージを溜められるかが異なります。";
                break;

            case Voice.全員のバーストチェインが発動可能になるパーティ編成を目指してみてください:
                VoiceBalloonText.text = "5人全員のバーストチェインが発動可能になる" + Environment.NewLine +
                                        "パーティ編成を目指してみてください。";
                break;

            case Voice.それでは相手を全滅させましょう:
                VoiceBalloonText.text = "それでは相手を全滅させましょう。";
                break;
        }
    }
    
    /// <summary>
    /// バトルの吹き出しを設定する
    /// </summary>
    /// <param name="voice">再生するボイス内容</param>
    public void SetBattleResultBalloonText(Voice voice)
    {
        // Same pattern as the other setters: reset first, then either set one of the listed
        // captions or hide the object. Unlike SetBattleBalloonTransform, it never calls
        // SetTransform, so the balloon stays at whatever local position was last set.
        InitBalloon();

        switch (voice)
        {
            // Hiding happens after InitBalloon has activated the object. A Voice outside this list
            // therefore always leaves the balloon hidden with its coroutines stopped, whatever its
            // earlier state.
            default:
                gameObject.SetActive(false);
                break;

            case Voice.クエストを進めていくとアニメーションムービーが開放されることがあります:
                VoiceBalloonText.text = "クエストを進めていくと、アニメーションムービーが" + Environment.NewLine +
                                        "開放されることがあります。";
                break;

            case Voice.ストーリーフィルムからいつでも好きなときに閲覧できますのでお時間があるときにご覧下さい:
                VoiceBalloonText.text = "ストーリーフィルムからいつでも好きなときに" + Environment.NewLine +
                                        "閲覧できますので、お時間があるときにご覧下さい。";
                break;
        }
    }

    /// <summary>
    /// 吹き出しテキストを設定する
    /// </summary>
    /// <param name="voice">再生するボイス内容</param>
    public void SetBalloonText(Voice voice)
    {
        // Largest of the plain caption setters. Like the others it does not move the balloon, and
        // the comments inside the switch only group the voices by tutorial section.
        InitBalloon();

        // Each case below only assigns VoiceBalloonText. Visibility was already restored by
        // InitBalloon, and only the default branch changes it again.
        switch (voice)
        {
            default:
                gameObject.SetActive(false);
                break;

            // バトルチュートリアルスキップ時
            case Voice.バトルの基本チュートリアルお疲れさまでした:
                VoiceBalloonText.text = "バトルの基本チュートリアル、お疲れ様でした。";
                break;

            // ダイヤガチャ
            case Voice.クリア報酬として強力なキャラクターが入手出来るダイヤガチャ:
                VoiceBalloonText.text = "クリア報酬として強力なキャラクターが" + Environment.NewLine +
                                        "入手出来るダイヤガチャが引ける様になりましたので、" + Environment.NewLine +
                                        "さっそくやってみましょう。";
                break;

            case Voice.フッターメニューにあるガチャボタンをタップしてください:
                VoiceBalloonText.text = "フッターメニューにあるガチャボタンを" + Environment.NewLine +
                                        "タップしてください。";
                break;

            case Voice.続いてダイヤガチャボタンをタップしてください:
                VoiceBalloonText.text = "続いてダイヤガチャボタンをタップしてください。";
                break;

            case Voice.ダイヤを消費してガチャを引きます:
                VoiceBalloonText.text = "ダイヤを消費してガチャを引きます。";
                break;

            case Voice.ガチャるボタンをタップしてください:
                VoiceBalloonText.text = "ガチャるボタンをタップしてください。";
                break;

            case Voice.おめでとうございます新しいキャラクターを入手しました:
                VoiceBalloonText.text = "おめでとうございます。" + Environment.NewLine +
                                        "新しいキャラクターを入手しました。";
                break;

            case Voice.画面をタップしてください:
                VoiceBalloonText.text = "画面をタップしてください。";
                break;

            // キャラクターステータス強化
            case Voice.次はキャラクターステータスを強化してみましょう:
                VoiceBalloonText.text = "次はキャラクターステータスを強化してみましょう。";
                break;

            case Voice.フッターメニューにあるパーティボタンをタップしてください:
                VoiceBalloonText.text = "フッターメニューにあるパーティボタンを" + Environment.NewLine +
                                        "タップしてください。";
                break;

            case Voice.強化合成ボタンをタップしてください:
                VoiceBalloonText.text = "強化合成ボタンをタップしてください。";
                break;

            case Voice.まずは強化したいキャラクターを選択します:
                VoiceBalloonText.text = "まずは強化したいキャラクターを選択します。";
                break;

            case Voice.キャラクターをタップで選択し決定ボタンを押してください:
                VoiceBalloonText.text = "キャラクターをタップで選択し、" + Environment.NewLine +
                                        "決定ボタンを押してください。";
                break;

            case Voice.強化したいキャラクターが選択されました:
                VoiceBalloonText.text = "強化したいキャラクターが選択されました。";
                break;

            case Voice.続いて強化の為の素材キャラクターを選択しましょう:
                VoiceBalloonText.text = "続いて強化の為の素材キャラクターを選択しましょう。";
                break;

            case Voice.先ほどクエストで入手したキャラクターを全てタップで選択し確認ボタンを押して下さい:
                VoiceBalloonText.text = "先ほどクエストで入手したキャラクターを" + Environment.NewLine +
                                        "全てタップで選択し、確認ボタンを押してください。";
                break;

            case Voice.この内容で強化合成を開始します:
                VoiceBalloonText.text = "この内容で強化合成を開始します。";
                break;

            case Voice.合成開始ボタンをタップしてください:
                VoiceBalloonText.text = "合成開始ボタンをタップしてください。";
                break;

            case Voice.キャラクターステータスの強化が完了しました:
                VoiceBalloonText.text = "キャラクターステータスの強化が完了しました。";
                break;

            // パーティ制作
            case Voice.最後に先ほどガチャで入手したキャラクターをパーティに設定してみましょう:
                VoiceBalloonText.text = "最後に先ほどガチャで入手したキャラクターを" + Environment.NewLine +
                                        "パーティに設定してみましょう。";
                break;

            case Voice.フッターメニューのパーティボタンをタップしてください:
                VoiceBalloonText.text = "フッターメニューのパーティボタンを" + Environment.NewLine +
                                        "タップしてください。";
                break;

            case Voice.続いてパーティ編成ボタンをタップしてください:
                VoiceBalloonText.text = "続いてパーティ編成ボタンをタップしてください。";
                break;

            case Voice.こちらの画面ではキャラクターの編成配置換えリーダー変更を行う事ができます:
                VoiceBalloonText.text = "こちらの画面では、キャラクターの編成、配置換え、" + Environment.NewLine +
                                        "リーダーの変更を行う事ができます。";
                break;

            case Voice.それでは編成ボタンをタップしてください:
                VoiceBalloonText.text = "それでは編成ボタンをタップしてください。";
                break;

            case Voice.入れ替えたいキャラクターをタップで選択しましょう:
                VoiceBalloonText.text = "入れ替えたいキャラクターをタップで選択しましょう。";
                break;

            case Voice.先ほどガチャで入手したキャラクターをタップで選択しましょう:
                VoiceBalloonText.text = "先ほどガチャで入手したキャラクターを" + Environment.NewLine +
                                        "タップで選択しましょう。";
                break;

            case Voice.セーブボタンをタップするとパーティ編成が完了します:
                VoiceBalloonText.text = "セーブをタップすると、パーティ編成が完了します。";
                break;

            case Voice.以上がパーティの編成方法です:
                VoiceBalloonText.text = "以上がパーティの編成方法です。";
                break;

            case Voice.それではHOMEにもどりましょう:
                VoiceBalloonText.text = "それではホームにもどりましょう。";
                break;

            case Voice.フッターメニューのホームボタンをタップしてください:
                VoiceBalloonText.text = "フッターメニューのホームボタンを" + Environment.NewLine +
                                        "タップしてください。";
                break;

            case Voice.最後はクエストの進め方をレクチャーします:
                VoiceBalloonText.text = "最後はクエストの進め方をレクチャーします。";
                break;

            case Voice.バトルボタンをタップしてください:
                VoiceBalloonText.text = "バトルボタンをタップしてください。";
                break;

            case Voice.クエストボタンをタップしてください:
                VoiceBalloonText.text = "クエストボタンをタップしてください。";
                break;
        }
    }

    /// <summary>
    /// クエストの吹き出し設定
    /// </summary>
    public void SetQuestBalloonText(Voice voice)
    {
        // Quest captions follow the same reset-then-switch pattern, with no position change.
        InitBalloon();

        switch (voice)
        {
            default:
                gameObject.SetActive(false);
                break;

            case Voice.一人で遊ぶか周りの友達と遊ぶかを選択します:
                VoiceBalloonText.text = "一人で遊ぶか、周りの友達と遊ぶかを選択します。";
                break;

            case Voice.ここではソロプレイを選択しましょう:
                VoiceBalloonText.text = "ここではソロプレイを選択しましょう。";
                break;

            case Voice.メインクエストを選択します:
                VoiceBalloonText.text = "メインクエストを選択します。";
                break;

            case Voice.続いてステージを選択します:
                VoiceBalloonText.text = "続いてステージを選択します。";
                break;

            case Voice.最後にエリアを選択します:
                VoiceBalloonText.text = "最後にエリアを選択します。";
                break;

            case Voice.クエストに参加させることができるのは4体までですが5体目をフレンドや:
                VoiceBalloonText.text = "クエストに参加させることができるのは4体まで" + Environment.NewLine +
                                        "ですが、5体目をフレンドや他のプレイヤーから" + Environment.NewLine +
                                        "助っ人としてレンタルすることができます。";
                break;

            case Voice.好きなキャラクターをタップしてください:
                VoiceBalloonText.text = "好きなキャラクターをタップしてください。";
                break;

            case Voice.これでクエストに行く準備が整いました:
                VoiceBalloonText.text = "これでクエストに行く準備が整いました。";
                break;

            case Voice.スタートボタンをタップしてバトルに向かいましょう:
                VoiceBalloonText.text = "スタートボタンをタップしてバトルに向かいましょう。";
                break;

            case Voice.クエストを進めていくと多人数協力型コンテンツであるレイドバトルが開放:
                VoiceBalloonText.text = "クエストを進めていくと多人数協力型コンテンツである" + Environment.NewLine +
                                        "レイドバトルが開放されたり、より強力なキャラクター" + Environment.NewLine +
                                        "が入手可能になっていきます。";
                break;
        }
    }

    /// <summary>
    /// チュートリアル終了時の吹き出し設定
    /// </summary>
    public void SetTutorialEndBalloonText(Voice voice)
    {
        // End-of-tutorial captions; an unlisted Voice hides the balloon exactly as in the other
        // setters.
        InitBalloon();

        switch (voice)
        {
            default:
                gameObject.SetActive(false);
                break;

            case Voice.基本のチュートリアルはここまでですお疲れ様でした:
                VoiceBalloonText.text = "基本のチュートリアルはここまでです。" + Environment.NewLine +
                                        "お疲れ様でした。";
                break;

            case Voice.当面はクエストを進めキャラクターを強化していきましょう:
                VoiceBalloonText.text = "当面はクエストを進め" + Environment.NewLine +
                                        "キャラクターを強化していきましょう。";
                break;

            case Voice.余裕が出てきたら様々なメリットがあるチーム機能のご利用をお勧めします:
                VoiceBalloonText.text = "余裕が出てきたら様々なメリットがある" + Environment.NewLine +
                                        "チーム機能のご利用をお勧めします。";
                break;

            case Voice.わからない事がありましたらヘルプページをご確認ください:
                VoiceBalloonText.text = "わからない事がありましたら" + Environment.NewLine +
                                        "ヘルプページをご確認ください。";
                break;
        }
    }

    /// <summary>
    /// レイドバトルまわりの吹き出し設定
    /// </summary>
    public void SetRaidBalloonText(Voice voice)
    {
        // Raid captions; the same reset-then-switch pattern with no position change.
        InitBalloon();

        switch (voice)
        {
            default:
                gameObject.SetActive(false);
                break;

            case Voice.レイドバトルは最大10人のプレイヤーパーティと協力して:
                VoiceBalloonText.text = "レイドバトルは、最大10人の" + Environment.NewLine +
                                        "プレイヤーパーティと協力して、" + Environment.NewLine +
                                        "強力な相手の討伐を目指すコンテンツです。";
                break;

            case Voice.通常クエストのステージを進んでいくと順次解放されていきます:
                VoiceBalloonText.text = "通常クエストのステージを進んでいくと" + Environment.NewLine +
                                        "順次解放されていきます。";
                break;

            case Voice.それでは参加方式を選択しましょう:
                VoiceBalloonText.text = "それでは参加方式を選択しましょう。";
                break;

            case Voice.ホストボタンをタップしてください:
                VoiceBalloonText.text = "ホストボタンをタップしてください。";
                break;

            case Voice.レイドバトルを行うには通常クエストで入手する事ができる証:
                VoiceBalloonText.text = "レイドバトルを行うには通常クエストで" + Environment.NewLine +
                                        "入手する事ができる証アイテムが必要となります。";
                break;

            case Voice.証アイテムは属性毎に種類があります:
                VoiceBalloonText.text = "証アイテムは属性毎に種類があります。";
                break;

            case Voice.ステージタイトルをタップしてください:
                VoiceBalloonText.text = "ステージタイトルをタップしてください。";
                break;

            case Voice.クエストタイトルを選択してください:
                VoiceBalloonText.text = "クエストタイトルを選択してください。";
                break;

            case Voice.難易度を選択してください:
                VoiceBalloonText.text = "難易度を選択してください。";
                break;

            case Voice.設定ボタンにより乱入してこれるプレイヤーに制限をかける事ができます:
                VoiceBalloonText.text = "設定ボタンにより、乱入してこれる" + Environment.NewLine +
                                        "プレイヤーに制限をかける事ができます。";
                break;

            case Voice.レイドクエストを攻略すると一定数のトークンアイテムと聖戦で:
                VoiceBalloonText.text = "レイドクエストを攻略すると一定数の" + Environment.NewLine +
                                        "トークンアイテムと聖戦で必要になる証アイテムを" + Environment.NewLine +
                                        "報酬として獲得する事ができます。" + Environment.NewLine +
                                        "※聖域の証は聖戦解禁より獲得可能。";
                break;

            case Voice.トークンアイテムは任意のキャラクターと交換出来るアイテムです:
                VoiceBalloonText.text = "トークンアイテムは任意のキャラクターと" + Environment.NewLine +
                                        "交換出来るアイテムです。";
                break;

            case Voice.バトル中に得たものは参加者のうち誰が獲得できるかの抽選を行います:
                VoiceBalloonText.text = "バトル中に得たものは参加者のうち、" + Environment.NewLine +
                                        "誰が獲得できるかの抽選を行います。";
                break;

            case Voice.トークンアイテムには週に獲得出来る数と所持していられる総数に制限があります:
                VoiceBalloonText.text = "トークンアイテムには週に獲得出来る数と、" + Environment.NewLine +
                                        "所持していられる総数に制限があります。";
                break;

            case Voice.週の獲得制限に関しては毎週月曜日の正午にリセットされます:
                VoiceBalloonText.text = "週の獲得制限に関しては" + Environment.NewLine +
                                        "毎週月曜日の正午にリセットされます。";
                break;

            case Voice.一定数のトークンアイテムと引き換えに強力なキャラクターと交換する事ができます:
                VoiceBalloonText.text = "一定数のトークンアイテムと引き換えに" + Environment.NewLine +
                                        "強力なキャラクターと交換する事ができます。";
                break;

            case Voice.カテゴリーをタップして報酬を確認してみましょう:
                VoiceBalloonText.text = "カテゴリーをタップして報酬を確認してみましょう。";
                break;

            case Voice.以上でレイドバトルのチュートリアルを終了します:
                VoiceBalloonText.text = "以上でレイドバトルのチュートリアルを終了します。";
                break;

            case Voice.助っ人をタップで選択してください:
                VoiceBalloonText.text = "助っ人をタップで選択してください。";
                break;

            case Voice.出撃させたいパーティをフリックで選択しスタートボタンをタップしましょう:
                VoiceBalloonText.text = "出撃させたいパーティをフリックで選択し、" + Environment.NewLine +
                                        "スタートボタンをタップしましょう。";
                break;
        }
    }

    /// <summary>
    /// スピーカーのアニメーションコルーチン
    /// </summary>
    public IEnumerator SpeakerAnimation()
    {
        // Runs until stopped. Each cycle is LoopCount pulses, each an eased grow from scale 1.0 to
        // 1.1 over SpeakProcTime and a shrink back over the same time, followed by a pause of
        // WaitCount. Example: 3 pulses × (0.1 + 0.1) s is about 0.6 s of pulsing, then 0.5 s of
        // rest. In practice each half runs a little longer, since it ends only on the first frame
        // past its duration.
        while (true)
        {
            // 決められたループ回数分繰り返す
            var i = 0;
            // i counts finished pulses and is reset to 0 at the start of every outer cycle, so
            // each cycle has exactly three pulses.
            while (i < LoopCount)
            {
                // コルーチンの実行及び待機
                yield return this.StartCoroutineContinue(new IEnumerator[]
                {
                    ExecuteSpeaker(SpeakMinScale, SpeakMaxScale),
                    ExecuteSpeaker(SpeakMaxScale, SpeakMinScale)
                }, null);
                i++;
            }

            // 待機処理
            var startTime = Time.realtimeSinceStartup;
            // The pause polls real time once per frame rather than using WaitForSeconds, which
            // follows Time.timeScale. Because currentTime starts equal to startTime, at least one
            // frame is always yielded.
            var currentTime = Time.realtimeSinceStartup;
            while (currentTime < startTime + WaitCount)
            {
                // Adding the difference simply sets currentTime to the current real time. The loop
                // therefore ends on the first frame at or after startTime + WaitCount.
                currentTime += (Time.realtimeSinceStartup - currentTime);
                yield return null;
            }
        }
    }

    /// <summary>
    /// スピーカーのアニメーションコルーチン
    /// </summary>
    /// <param name="startVal">イージングの開始値</param>
    /// <param name="endVal">イージングの終了値</param>
    private IEnumerator ExecuteSpeaker(float startVal, float endVal)
    {
        // Interpolates between startVal and endVal over SpeakProcTime of real time, writing the
        // Speaker scale once per frame. The first frame uses fraction 0.
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        // The fraction given to the easing function is elapsed / SpeakProcTime; for example, 0.05
        // s elapsed gives 0.5. It stays below 1 because the loop exits as soon as elapsed reaches
        // the duration, so this loop never writes the exact endVal.
        while (currentTime < startTime + SpeakProcTime)
        {
            // イージング値を算出
            var percentage = (currentTime - startTime) / SpeakProcTime;
            var scale =
                _speakerEasingFunction.Calculate(startVal, endVal, percentage);
            // localScale is a Vector3, and the Vector2 converts with z = 0, so only x and y carry
            // the eased value.
            Speaker.localScale = new Vector2(scale, scale);

            // 時間計算
            currentTime += (Time.realtimeSinceStartup - currentTime);
            // Yielding null resumes on the next frame, independent of Time.timeScale.
            yield return null;
        }
    }

    /// <summary>
    /// 吹き出しのアニメーションコルーチン
    /// </summary>
    public IEnumerator BalloonAnimation()
    {
        // Rocks the balloon forever. Each pass is an eased swing from -0.2 to 0.2 and back, each
        // half lasting BalloonProcTime (0.2 s), so about 0.4 s per pass.
        while (true)
        {
            // コルーチンの実行及び待機
            yield return this.StartCoroutineContinue(new IEnumerator[]
            {
                ExecuteVoiceBalloon(BalloonMinRotat, BalloonMaxRotat),
                ExecuteVoiceBalloon(BalloonMaxRotat, BalloonMinRotat)
            }, null);
            // Resets the balloon to a known zero rotation between passes, since the swing loop
            // stops one frame short of its exact end value.
            VoiceBalloon.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// 吹き出しのアニメーションコルーチン
    /// </summary>
    /// <param name="startVal">イージングの開始値</param>
    /// <param name="endVal">イージングの終了値</param>
    private IEnumerator ExecuteVoiceBalloon(float startVal, float endVal)
    {
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;

        // Same real-time loop as ExecuteSpeaker but over BalloonProcTime; for example, 0.1 s
        // elapsed gives fraction 0.5.
        while (currentTime < startTime + BalloonProcTime)
        {
            // イージング値を算出
            var percentage = (currentTime - startTime) / BalloonProcTime;
            var rotat =
                _balloonEasingFunction.Calculate(startVal, endVal, percentage);
            // Quaternion.Euler takes degrees, so the ±0.2 range is a very slight tilt around the z
            // axis only.
            VoiceBalloon.localRotation = Quaternion.Euler(0f, 0f, rotat);

            // 時間計算
            currentTime += (Time.realtimeSinceStartup - currentTime);
            yield return null;
        }
    }

    /// <summary>
    /// タップのアニメーションコルーチン
    /// </summary>
    public IEnumerator TapAnimation()
    {
        // Pulses the tap marker endlessly, 1.0 to 1.2 and back, each half TapProcTime (0.3 s)
        // long, with no pause between pulses. It ends only through StopAllCoroutines or
        // deactivation, which happens on the next setter call via InitBalloon.
        while (true)
        {
            // コルーチンの実行及び待機
            yield return this.StartCoroutineContinue(new IEnumerator[]
            {
                ExecuteTap(TapMinScale, TapMaxScale),
                ExecuteTap(TapMaxScale, TapMinScale)
            }, null);
        }
    }

    /// <summary>
    /// タップのアニメーションコルーチン
    /// </summary>
    /// <param name="startVal">イージングの開始値</param>
    /// <param name="endVal">イージングの終了値</param>
    private IEnumerator ExecuteTap(float startVal, float endVal)
    {
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        // For example, 0.15 s elapsed gives fraction 0.5 of the 0.3 s half. As in the other loops,
        // the exact end scale is never written.
        while (currentTime < startTime + TapProcTime)
        {
            // イージング値を算出
            var percentage = (currentTime - startTime) / TapProcTime;
            var scale =
                _tapEasingFunction.Calculate(startVal, endVal, percentage);
            TapTransform.localScale = new Vector2(scale, scale);

            // 時間計算
            currentTime += (Time.realtimeSinceStartup - currentTime);
            yield return null;
        }
    }

    #region チュートリアルの進行

    /// <summary> 一行を言い終えたとみなすまでの時間（ナビゲーターのクリックスキップ猶予と同じ） </summary>
    private static readonly TimeSpan LineTime = TimeSpan.FromSeconds(1);

    /// <summary> 進行の手順。購読された順に一つずつ実行する（true=タップで、false=前の手順からLineTime後に） </summary>
    private readonly List<KeyValuePair<bool, IObserver<Unit>>> _steps = new List<KeyValuePair<bool, IObserver<Unit>>>();

    /// <summary>
    /// Subscription waiting on the head step's trigger, either a tap or the LineTime timer. A null
    /// value means the queue is idle, and AddStep uses that to know it must start waiting again. It
    /// is replaced each time a step fires.
    /// </summary>
    private IDisposable _stepTrigger;

    /// <summary> スキップ </summary>
    public Subject<Unit> OnSkipTutorialObservable { get; } = new Subject<Unit>();

    /// <summary>
    /// Read-only view of the same subject. Nothing in this class pushes values into it, so any
    /// emission comes from code holding OnSkipTutorialObservable.
    /// </summary>
    public IObservable<Unit> OnSkipTutorialObservableAsObservable { get { return OnSkipTutorialObservable; } }

    /// <summary> 最初のタップ（一行目を出す） </summary>
    public IObservable<Unit> ClickActionSubject { get { return new Step(this, true); } }

    /// <summary> 次の行を出すタップ </summary>
    public IObservable<Unit> VoiceStartSubject { get { return new Step(this, true); } }

    /// <summary> 一行を言い終えた時 </summary>
    public IObservable<Unit> VoiceEndSubject { get { return new Step(this, false); } }

    /// <summary> 最後の行を言い終えてから少し後 </summary>
    public IObservable<Unit> VoicedEndDelaySubject { get { return new Step(this, false); } }

    // 吹き出しを読み終えて次へ進むタップ（進む先ごとの名前）
    public IObservable<Unit> OnNextToReleaseObservableAsObservable { get { return NextTap(); } }
    /// <summary>
    /// Each of these names returns an independent one-shot tap stream, not a queued Step. Several
    /// of them subscribed at once all fire on the same click, and they do not wait behind the step
    /// queue.
    /// </summary>
    public IObservable<Unit> OnNextToReplayObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextReplayObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextToZoomInObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextSelectObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextToSelectObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextToReward1ObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextToHelperSelectObservableAsObservable { get { return NextTap(); } }
    public IObservable<Unit> OnNextToSettingObservableAsObservable { get { return NextTap(); } }

    /// <summary>
    /// 最初のタップで行う処理を設定する
    /// </summary>
    public IDisposable SetClickAction(Action<Unit> action)
    {
        // Subscribing enqueues a tap step. Disposing the returned handle removes that step; if it
        // is disposed before its tap arrives, the action is never called.
        return ClickActionSubject.Subscribe(action);
    }

    /// <summary> 次のタップ（ステップ中はEventSystemが止まっているため入力を直接見る） </summary>
    private static IObservable<Unit> NextTap()
    {
        // Polls Input every frame and completes after the first frame on which the primary mouse
        // button goes down. Each call builds a new stream, so it only sees clicks made after its
        // own subscription.
        return Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).Take(1).AsUnitObservable();
    }

    /// <summary>
    /// Called for every subscription to a Step. Steps are kept in subscription order and only the
    /// head one is waited on.
    /// </summary>
    private IDisposable AddStep(bool onTap, IObserver<Unit> observer)
    {
        var step = new KeyValuePair<bool, IObserver<Unit>>(onTap, observer);
        _steps.Add(step);
        // Starts the chain only when it is idle; otherwise the new step just waits its turn. For a
        // timer step added to an idle queue, the one-second wait counts from this call.
        if (_stepTrigger == null)
        {
            WaitNextStep();
        }

        // List.Remove compares the pair by its bool and observer. If the same observer is queued
        // twice with the same kind, disposing either handle removes the first matching entry.
        return Disposable.Create(() => _steps.Remove(step));
    }

    /// <summary>
    /// Waits for the head step's trigger, fires it, then calls itself to wait on the next, so steps
    /// run strictly one after another. Example: subscribing VoiceStartSubject then VoiceEndSubject
    /// makes the first step fire on a tap and the second one second after that tap.
    /// </summary>
    private void WaitNextStep()
    {
        if (_steps.Count == 0)
        {
            // Clearing the field marks the queue idle so the next AddStep restarts it.
            _stepTrigger = null;
            return;
        }

        // The step is read but stays in the list until its trigger fires. Disposing it while it
        // waits therefore removes it, and the check below then skips it.
        var step = _steps[0];
        // Tap steps wait for the next click. Timer steps wait LineTime counted from when they
        // reach the head of the queue, not from when they were subscribed. Both sources emit once.
        _stepTrigger = (step.Key ? NextTap() : Observable.Timer(LineTime).AsUnitObservable())
            .Subscribe(_ =>
            {
                // 待っている間に購読が破棄された手順は実行しない
                if (_steps.Remove(step))
                {
                    // The observer receives only OnNext; no OnCompleted is sent.
                    step.Value.OnNext(Unit.Default);
                }

                // Called even when the step was skipped, so a disposed head step does not stall
                // the queue. A skipped tap step still uses up the click that ended its wait.
                WaitNextStep();
            });
    }

    /// <summary> 購読を手順として登録する </summary>
    private sealed class Step : IObservable<Unit>
    {
        /// <summary>
        /// Controller whose queue receives every subscription made to this Step.
        /// </summary>
        private readonly TutorialBalloonPrefabController _balloon;
        private readonly bool _onTap;

        public Step(TutorialBalloonPrefabController balloon, bool onTap)
        {
            _balloon = balloon;
            _onTap = onTap;
        }

        /// <summary>
        /// Every property access builds a new Step, and every Subscribe call on it queues a
        /// separate step. Subscribing the same instance twice therefore waits for two triggers.
        /// </summary>
        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            // The handle from AddStep only removes the queued entry; it does not cancel a trigger
            // that is already waiting.
            return _balloon.AddStep(_onTap, observer);
        }
    }

    #endregion
}
