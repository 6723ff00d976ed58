/*
 * Animates the burst gauge image's fill toward each new BurstPoint and swaps its sprite between
 * the on and off images. Each new point stops the running tween and starts a linear one from the
 * last shown value, so a quick series of updates continues from wherever the bar is.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIBurstGaugeController : MonoBehaviour
{
    public Sprite BurstOnSprite;
    public Sprite BurstOffSprite;

    private Image _gaugeImg;
    /// <summary>
    /// Last shown gauge value on a 0 to 100 scale.
    /// </summary>
    private float _count = 0.001f;

    // ゲージ増減にかかるアニメーション時間
    const float AnimTime = 0.5f;

    IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists)
        {
            yield return null;
        }
        _gaugeImg = GetComponent<Image>();
        SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge.BurstPoint.Subscribe(point =>
        {
            StopAllCoroutines();
            StartCoroutine(OnValueTo(point));
        }, ex => {});
    }

    public void BurstGaugeOn()
    {
        _gaugeImg.sprite = BurstOnSprite;
    }

    public void BurstGaugeOff()
    {
        _gaugeImg.sprite = BurstOffSprite;
    }

    IEnumerator OnValueTo(float burstPoint)
    {
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        // The tween starts from _count, which a stopped tween left at its last frame.
        var from = _count;
        var to = burstPoint;
        var startTime = Time.time;
        var currentTime = Time.time;

        while (currentTime < startTime + AnimTime)
        {
            var percentage = (currentTime - startTime) / AnimTime;
            var count = easingFunction.Calculate(from, to, percentage);
            // Points map to fill by dividing by 100; for example, 50 points gives a fill of 0.5.
            _gaugeImg.fillAmount = count / 100;
            _count = count;

            currentTime += Time.deltaTime;

            yield return null;
        }

        // A target at or below 0.40 sets a near-empty fill of 0.001 and shows BurstOnSprite. A
        // target of 100 or more forces a full bar, and any value in between keeps the last tweened
        // frame.
        if (to <= 0.40)
        {
            _gaugeImg.fillAmount = 0.001f;
            BurstGaugeOn();
        }
        else if (to >= 100)
        {
            _gaugeImg.fillAmount = 1f;
        }

        // The target is stored so the next tween starts from it.
        _count = to;
    }
}
