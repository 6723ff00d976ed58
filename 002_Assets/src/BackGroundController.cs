/*
 * Drives the battle background: a sprite chosen from loaded background assets, plus colour overlay
 * objects that are shown, hidden, faded or flashed on request. Start records the base colours of
 * the first four overlays and waits for battle data. It then loads every distinct background
 * sprite with retries and an error dialog, reports progress to BattleManager, shows the first
 * battle's background and sets IsReady. OnChangeColor maps each BackGroundColorType onto overlays
 * 0 to 4 and runs SetColor or one of the fade and flash coroutines, which restore alpha from the
 * recorded base colours.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine.Events;

public class BackGroundController : SingletonMonoBehaviour<BackGroundController>
{
    private const float ShowAlpha = 1.0f;
    private const float HideAlpha = 0.0f;

    /// <summary>
    /// Indices 0 to 3 are colour overlays whose base colours Start records; Start replaces index 4
    /// with the spawned chase line background.
    /// </summary>
    public GameObject[] ColorObjects;

    public bool IsShowForeGrand { get; set; }
    private SpriteRenderer SelfSpriteRenderer { get; set; }

    private readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Original colour of each overlay, read once so alpha can be restored after a fade has set it
    /// to zero.
    /// </summary>
    private readonly Dictionary<GameObject, Color> BaseColors = new Dictionary<GameObject, Color>();
    public bool IsReady { get; set; }

    private IEnumerator Start()
    {
        SelfSpriteRenderer = GetComponent<SpriteRenderer>();
        BaseColors[ColorObjects[0]] = ColorObjects[0].GetComponent<SpriteRenderer>().color;
        BaseColors[ColorObjects[1]] = ColorObjects[1].GetComponent<SpriteRenderer>().color;
        BaseColors[ColorObjects[2]] = ColorObjects[2].GetComponent<SpriteRenderer>().color;
        BaseColors[ColorObjects[3]] = ColorObjects[3].GetComponent<SpriteRenderer>().color;

        // Polls once per frame until the resource manager exists and quest data is set, since both
        // are read below.
        while (!SingletonMonoBehaviour<BattleResourceManager>.Exists ||
               SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster == null)
        {
            yield return null;
        }

        // One asset bundle per distinct background id across the quest's battles, so a background
        // shared by several battles is loaded once.
        var assetBundles = SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.BattleMasters
            .Distinct(x => x.BackGroundId)
            .Select(x => BattleAssetBundle.GetBackGroundAssetBundleStruct(x.BackGroundId)).ToArray();
        // Raises the total that loading progress counts against; each successful load below
        // increments LoadedResourceCount.
        SingletonMonoBehaviour<BattleManager>.Instance.NeedTotalResourceCount += assetBundles.Length;

        //ライン背景使う
        var battleResource = SingletonMonoBehaviour<BattleResourceManager>.Instance;
        ColorObjects[4] = SingletonMonoBehaviour<BattleResourceManager>.Instance.Spawn(
            battleResource.ChaseBackGroundLinePrefab, battleResource.ChaseBackGroundLineParent);

        for (var i = 0; i < assetBundles.Length; i++)
        {
            // Copied so the load callbacks capture this iteration's index.
            var index = i;
            var isSucceed = false;
            var retryCount = 0;
            while (!isSucceed)
            {
                //リトライ
                if (retryCount > 0)
                {
                    // Quadratic back-off: with RetryInterval 1, the first, second and third
                    // retries wait 1, 4 and 9 seconds.
                    var waitSeconds = Mathf.Pow(retryCount, 2) * BattleAssetBundleLoader.RetryInterval;
                    yield return BattleYielders.WaitForSeconds(waitSeconds);
                }

                //読み込み
                yield return StartCoroutine(BattleAssetBundleLoader.Load<Sprite>(
                    assetBundles[index], sprite =>
                    {
                        Sprites.Add(assetBundles[index].AssetName, sprite);
                        SingletonMonoBehaviour<BattleManager>.Instance.LoadedResourceCount ++;
                        isSucceed = true;
                    }, () =>
                    {
                        retryCount++;
                        isSucceed = false;
                    }));

                // 一定回数失敗したら、通信エラー画面を表示して、クリックしたらやり直しとする
                if (retryCount > BattleAssetBundleLoader.MaxRetryCount)
                {
                    // Reached on the fourth failed attempt, once retryCount exceeds MaxRetryCount
                    // of 3. The dialog is created only while no short notice is showing, and this
                    // loop polls every 0.2 seconds until its button is pressed.
                    var isClicked = false;
                    while (!isClicked)
                    {
                        if (!isClicked && !NoticeManager.Instance.NoticeShortController.gameObject.activeSelf)
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                            NoticeManager.Instance.CreateNoticeShort("エラーが発生しました",
                                "通信エラーが発生しました。\n電波の良い所で再度お試しください。", "リトライ",
                                () =>
                                {
                                    // Resetting the count makes the next attempt run at once
                                    // without back-off and allows four more attempts before the
                                    // dialog returns.
                                    retryCount = 0;
                                    isClicked = true;
                                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
                                });
                        }

                        yield return BattleYielders.WaitForSeconds(0.2f);
                    }
                }
            }
        }

        // The key is the first battle's background id as a string, so the lookup finds a sprite
        // only if a loaded asset name equals that string; otherwise it throws
        // KeyNotFoundException.
        SelfSpriteRenderer.sprite =
            Sprites[
                SingletonMonoBehaviour<BattleManager>.Instance.QuestMaster.BattleMasters.First()
                    .BackGroundId.ToString()];

        IsReady = true;
    }

    public void OnChangeColor(BackGroundColorType colorType)
    {
        // Stops every coroutine on this component, including any fade or flash still running, so
        // that only the new request changes the overlays.
        StopAllCoroutines();
        switch (colorType)
        {
            case BackGroundColorType.基本:
                // Fades out only the first active overlay in array order; IsShowForeGrand is
                // cleared only when such an overlay exists.
                var currentShowObject = ColorObjects.FirstOrDefault(x => x.activeSelf);
                if (currentShowObject != null)
                {
                    IsShowForeGrand = false;
                    StartCoroutine(FadeOut(currentShowObject));
                }

                ColorObjects[4].SetActive(false);
                break;
            case BackGroundColorType.白:
                SetColor(ColorObjects[0]);
                break;
            case BackGroundColorType.黒50:
                SetColor(ColorObjects[1]);
                break;
            case BackGroundColorType.黒100:
                SetColor(ColorObjects[2]);
                // Only full black sets IsShowForeGrand, and only 基本 clears it.
                IsShowForeGrand = true;
                break;
            case BackGroundColorType.フェードイン白:
                StartCoroutine(FadeIn(ColorObjects[0]));
                break;
            case BackGroundColorType.フェードイン黒:
                StartCoroutine(FadeIn(ColorObjects[1]));
                break;
            case BackGroundColorType.白フラッシュ:
                StartCoroutine(DisplayFlash(ColorObjects[0]));
                break;
            case BackGroundColorType.ChaseAction:
                SetColor(ColorObjects[3]);
                ColorObjects[4].SetActive(true);
                break;
        }
    }

    private void SetColor(GameObject colorObject)
    {
        var render = colorObject.GetComponent<SpriteRenderer>();
        // Restores the alpha recorded in Start while keeping the current RGB, because FadeOut
        // leaves alpha at zero.
        render.color = new Color(render.color.r, render.color.g, render.color.b, BaseColors[colorObject].a);
        colorObject.SetActive(true);
    }


    private IEnumerator DisplayFlash(GameObject colorObject)
    {
        // Shows overlay 1 at its base alpha and leaves it shown; only the passed object is hidden
        // again after 0.1 seconds.
        SetColor(ColorObjects[1]);
        colorObject.SetActive(true);
        yield return BattleYielders.WaitForSeconds(0.1f);
        colorObject.SetActive(false);
    }

    private IEnumerator FadeIn(GameObject colorObject)
    {
        colorObject.SetActive(true);
        var spriteRender = colorObject.GetComponent<SpriteRenderer>();
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInQuart);

        var color = spriteRender.color;
        var endAlpha = BaseColors[colorObject].a;
        // Runs for 0.2 seconds, with time advanced by deltaTime from Time.time; at 0.1 seconds the
        // percentage is 0.5 and the eased alpha lies between 0 and the base alpha.
        while (currentTime < startTime + 0.2f)
        {
            var percentage = (currentTime - startTime) / 0.2f;
            var alpha = easingFunction.Calculate(HideAlpha, endAlpha, percentage);
            spriteRender.color = new Color(color.r, color.g, color.b, alpha);
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop exits before the percentage reaches 1, so the end alpha is set explicitly.
        spriteRender.color = new Color(color.r, color.g, color.b, endAlpha);
    }

    private IEnumerator FadeOut(GameObject colorObject)
    {
        var spriteRender = colorObject.GetComponent<SpriteRenderer>();
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);

        var color = spriteRender.color;
        while (currentTime < startTime + 0.2f)
        {
            var percentage = (currentTime - startTime) / 0.2f;
            // Starts from full alpha 1.0 rather than the overlay's base alpha; afterwards the
            // object is deactivated, so the FirstOrDefault lookup in 基本 no longer finds it.
            var alpha = easingFunction.Calculate(ShowAlpha, HideAlpha, percentage);
            spriteRender.color = new Color(color.r, color.g, color.b, alpha);
            currentTime += Time.deltaTime;
            yield return null;
        }

        spriteRender.color = new Color(color.r, color.g, color.b, HideAlpha);
        colorObject.SetActive(false);
    }
}
