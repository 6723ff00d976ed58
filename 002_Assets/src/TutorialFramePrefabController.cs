/*
 * Places highlight frames over the tutorial battle screen for each spoken guidance line or enemy
 * deck position, then keeps every shown frame pulsing. SetDescCursor first calls Init, which hides
 * every frame, clears the texts and stops all coroutines on this component. It then sets position,
 * size and colour for none, one, two, four or five frames and starts an OnCanvasSwitch loop on
 * each one it shows. SetEnemyCursor reuses frame 0 without calling Init. OnCanvasSwitch repeats
 * forever, so the pulse runs until Init's StopAllCoroutines ends it. The four public arrays are
 * parallel: index i of each belongs to the same frame.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFramePrefabController : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of one fade, so one full pulse (down and back up) takes 1.6 seconds.
    /// </summary>
    private const float ProcTime = 0.8f;
    /// <summary>
    /// Used as the lowest alpha of the pulse, not as a scale factor.
    /// </summary>
    private const float MinScale = 0.6f;
    private const float MaxScale = 1f;

    /// <summary>
    /// The loops in SetDescCursor address indexes 0 to 4, so each of the four arrays needs at least
    /// five elements in the same frame order.
    /// </summary>
    public RectTransform[] CurrenTransforms;

    public Text[] DescriptionTexts;

    public Image[] DescriptionImages;

    public CanvasGroup[] CurrentCanvasGroups;

    /// <summary>
    /// One local position per command button slot, indexed like the frame arrays; index 4 is the
    /// centre slot at (0, -630), between the side slots at x = -350 and x = 350.
    /// </summary>
    private readonly Vector2[] _commandBtnPositions = 
    {
        new Vector2(0f, -420f),
        new Vector2(-350f, -630f),
        new Vector2(0f, -840f),
        new Vector2(350f, -630f),
        new Vector2(0f, -630f),
    };

    private readonly Vector2 _commandSize = new Vector2(340f, 200f);

    /// <summary>
    /// Each entry keeps the y of the matching command slot and sits about 133 further left (0 to
    /// -133, -350 to -483, 350 to 218), so these narrow frames line up beside the buttons.
    /// </summary>
    private readonly Vector2[] _atkCountPositions =
    {
        new Vector2(-133f, -420f),
        new Vector2(-483f, -630f),
        new Vector2(-133f, -840f),
        new Vector2(218f, -630f),
        new Vector2(-133f, -630f),
    };

    private readonly Vector2 _atkCountSize = new Vector2(100f, 210f);


    /// <summary>
    /// StopAllCoroutines ends every pulse loop started by this component, but alpha is not reset,
    /// so a frame can keep a partly faded alpha until it is pulsed again.
    /// </summary>
    public void Init()
    {
        CurrenTransforms.ForEach(x => x.gameObject.SetActive(false));
        DescriptionTexts.ForEach(x => x.text = string.Empty);
        StopAllCoroutines();
    }

    /// <summary>
    /// Because Init runs first, each call replaces the previous highlight rather than adding to it,
    /// and a voice value with no case leaves every frame hidden.
    /// </summary>
    public void SetDescCursor(Voice voiceData)
    {
        Init();

        switch (voiceData)
        {
            case Voice.上画面右側があなたのパーティで左側が相手のパーティです:
                // The only case that writes label text: two tall frames mirrored at x = ±290, blue
                // for the player's side on the right and red for the opponent on the left. The
                // chained assignment gives the text and its image the same colour.
                CurrenTransforms[0].localPosition = new Vector2(290f, 240f);
                CurrenTransforms[0].sizeDelta = new Vector2(500f, 620f);
                DescriptionTexts[0].text = "あなたのパーティ";
                DescriptionTexts[0].color = DescriptionImages[0].color = Color.blue;
                CurrenTransforms[0].gameObject.SetActive(true);

                CurrenTransforms[1].localPosition = new Vector2(-290f, 240f);
                CurrenTransforms[1].sizeDelta = new Vector2(500f, 620f);
                DescriptionTexts[1].text = "相手のパーティ";
                DescriptionTexts[1].color = DescriptionImages[1].color = Color.red;
                CurrenTransforms[1].gameObject.SetActive(true);

                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[1]));
                break;

            case Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが:
            case Voice.この状態でバーストアタックを打たせたいキャラクターの:
            case Voice.キャラクターコマンドを左右どちらかにフリックする事でガード状態になります:
                // All five command slots get a blue frame of the same size.
                for (var i = 0; i < 5; ++i)
                {
                    CurrenTransforms[i].localPosition = _commandBtnPositions[i];
                    CurrenTransforms[i].sizeDelta = _commandSize;
                    DescriptionImages[i].color = Color.blue;
                    CurrenTransforms[i].gameObject.SetActive(true);
                    StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[i]));
                }

                break;

            case Voice.キャラクターコマンドの左にある白いバーはキャラクターの:
                // The same five slots, but with narrow yellow frames at the positions beside the
                // buttons.
                for (var i = 0; i < 5; ++i)
                {
                    CurrenTransforms[i].localPosition = _atkCountPositions[i];
                    CurrenTransforms[i].sizeDelta = _atkCountSize;
                    DescriptionImages[i].color = Color.yellow;
                    CurrenTransforms[i].gameObject.SetActive(true);
                    StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[i]));
                }

                break;

            case Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります:
                // Highlights only the centre command slot, index 4.
                CurrenTransforms[4].localPosition = _commandBtnPositions[4];
                CurrenTransforms[4].sizeDelta = _commandSize;
                DescriptionImages[4].color = Color.blue;
                CurrenTransforms[4].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[4]));
                break;

            case Voice.画面中央にある矢印ゲージはHIT数やブレイククリティカル等:
            case Voice.バーストゲージが100溜まった状態になりました:
            case Voice.このようにバーストアタックを打つと100あるバーストゲージが徐々に減少していきます:
            case Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの:
                // One wide yellow frame left of centre; four voice lines share this layout.
                CurrenTransforms[0].localPosition = new Vector2(-280f, -190f);
                CurrenTransforms[0].sizeDelta = new Vector2(500f, 290f);
                DescriptionImages[0].color = Color.yellow;
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;

            case Voice.尚通常では中央の帯を下方向にフリックするか発動せずに:
                CurrenTransforms[0].localPosition = new Vector2(0f, 0f);
                CurrenTransforms[0].sizeDelta = new Vector2(400f, 300f);
                DescriptionImages[0].color = Color.yellow;
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;


            case Voice.キャラクターコマンドを上方向にフリックしましょう:
                // Index 4 is hidden again after the loop, so only the four outer command slots
                // stay visible.
                for (var i = 0; i < 5; ++i)
                {
                    CurrenTransforms[i].localPosition = _commandBtnPositions[i];
                    CurrenTransforms[i].sizeDelta = _commandSize;
                    DescriptionImages[i].color = Color.blue;
                    CurrenTransforms[i].gameObject.SetActive(true);
                    StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[i]));
                }

                CurrenTransforms[4].gameObject.SetActive(false);
                break;

            case Voice.キャラクターにはディフェンスシールドが展開されており:
            case Voice.解除するには沢山のクリティカルを重ねてシールド状態を:
            case Voice.魔法攻撃の場合はそれを無視してブレイクさせる事ができます:
            case Voice.下画面のキャラクターをタップして攻撃を開始してください:
            case Voice.相手のシールドをブレイクさせる事に成功しました:
            case Voice.ここからはより多くのダメージを与える事ができさらにコンボのカウントも始まります:
            case Voice.こちらの攻撃可能キャラクターがいなくなったら相手の攻撃ターンに移ります:
            case Voice.それでは残りのキャラクターも全てタップして攻撃してみましょう:
            case Voice.ターンはあなたと相手の攻撃が終わった時点で1とカウントされます:
            case Voice.それではキャラクターコマンドをタップして相手を全滅させてみましょう:
            case Voice.このターンではスキルを使用してみましょう:
            case Voice.画面右下のスキルボタンをタップしてください:
            case Voice.ここではHPを回復させるスキルを使用してみましょう:
            case Voice.キャラクターのスキルをタップしてください:
            case Voice.回復させたいキャラクターを下の画面でタップしましょう:
            case Voice.キャラクターを選択したらUSEボタンをタップしてください:
            case Voice.スキルはそれぞれがもつ発動に必要なターンを経過すると使用可能になります:
            case Voice.それでは実際に1キャラクターだけ動かしてみましょう:
            case Voice.それでは他のキャラクターもタップしてみましょう:
            case Voice.それではキャラクターコマンドをタップして相手を全滅させましょう:
            case Voice.このバトルでは必殺技であるバーストアタックについて説明します:
            case Voice.これが100まで満たされると必殺技の発動可能状態になります:
            case Voice.今回は一気に溜まる様に調整していますのでまずはキャラクターをタップして攻撃してみましょう:
            case Voice.それでは中央のキャラクターを上方向にフリックしてみましょう:
            case Voice.今発動しているバーストアタックによりもう一度100までたまれば2キャラクター目の:
            case Voice.バーストアタックを連発させればさせる程その時のゲージ減少幅は大きくなります:
            case Voice.今回のバーストアタックでは100まで溜まらなかったので技を発動出来るのはここまでです:
            case Voice.キャラクター2人のバーストアタックを続けて打つことができたのでバーストチェインが発生しました:
            case Voice.チェイン数分のカウント内にできるだけ多くの連続タップを行います:
            case Voice.それでは下画面を沢山タップしてみましょう:
            case Voice.バーストアタックの種類によって技の発動でどれだけバーストゲージを溜められるかが異なります:
            case Voice.全員のバーストチェインが発動可能になるパーティ編成を目指してみてください:
            case Voice.それでは相手を全滅させましょう:
                // These lines show no frame. Init has already hidden everything at the top of the
                // method.
                Init();
                break;
        }
    }

    /// <summary>
    /// Init is not called here, so frames and pulse loops that are already running stay. Each call
    /// starts one more loop on frame 0's CanvasGroup.
    /// </summary>
    public void SetEnemyCursor(DeckPosition deckPosition)
    {
        // The size and red colour are set before the switch, so they apply even for a deck
        // position with no case, where frame 0's visibility is left as it was.
        CurrenTransforms[0].sizeDelta = new Vector2(260f, 360f);
        DescriptionImages[0].color = Color.red;

        switch (deckPosition)
        {
            case DeckPosition.Position1:
                CurrenTransforms[0].localPosition = new Vector2(-340f, 420f);
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;

            case DeckPosition.Position2:
                CurrenTransforms[0].localPosition = new Vector2(-140f, 360f);
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;

            case DeckPosition.Position3:
                CurrenTransforms[0].localPosition = new Vector2(-210f, 80f);
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;

            case DeckPosition.Position4:
                CurrenTransforms[0].localPosition = new Vector2(-410f, 160f);
                CurrenTransforms[0].gameObject.SetActive(true);
                StartCoroutine(OnCanvasSwitch(CurrentCanvasGroups[0]));
                break;
        }
    }

    /// <summary>
    /// Callers must pass this to StartCoroutine. Each pass gives StartCoroutineContinue the fade
    /// from 1 down to MinScale and the fade from MinScale back to 1, then waits on it. The endless
    /// loop repeats the pulse.
    /// </summary>
    public IEnumerator OnCanvasSwitch(CanvasGroup canvasAlpha)
    {
        while (true)
        {
            yield return this.StartCoroutineContinue(
            ExecuteAnimation(canvasAlpha, 1f, MinScale),
            ExecuteAnimation(canvasAlpha, MinScale, 1f)
            );
        }
    }


    /// <summary>
    /// Timing uses realtimeSinceStartup, so the fade ignores Time.timeScale. Example: 0.4 s after
    /// start, percentage = 0.4 / 0.8 = 0.5 is passed to the ease-in-cubic curve.
    /// </summary>
    private IEnumerator ExecuteAnimation(CanvasGroup canvasAlpha, float startVal, float endVal)
    {
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInCubic);

        while (currentTime < startTime + ProcTime)
        {
            var percentage = (currentTime - startTime) / ProcTime;

            var alpha = easingFunction.Calculate(startVal, endVal, percentage);
            canvasAlpha.alpha = alpha;

            // This amounts to currentTime = Time.realtimeSinceStartup, read before the yield. Each
            // frame's alpha therefore uses the time taken at the end of the previous frame, and
            // the loop ends once that time passes start + 0.8.
            currentTime += (Time.realtimeSinceStartup - currentTime);
            yield return null;
        }

        // The last computed percentage is always below 1, so alpha is snapped to the exact end
        // value.
        canvasAlpha.alpha = endVal;
    }
}
