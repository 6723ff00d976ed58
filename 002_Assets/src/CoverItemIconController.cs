/*
 * Shows one drop icon, either a still treasure sprite or an animated soul sprite, and plays its
 * collect sequence. SetCoverItemType only stores the type, and OnEnable applies it by choosing the
 * sprite and then turning the Animator on or off. OnReverseAnimation is a coroutine: it spawns a
 * get effect, shrinks this icon, swaps it for the obtained item object, grows that object back
 * with Calculate, and then hands the effect to the caller.
 */
using System.Collections;
using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class CoverItemIconController : MonoBehaviour
{
    public Image DropIconImage;
    public Animator SelfAnimator;

    public Sprite NormalTreasure;
    public Sprite NormalSoul;
    public Sprite RareTreasure;
    public Sprite RareSoul;
    public Sprite SuperRareSoul;
    public Sprite LuckTreasure;
    public Sprite LuckSoul;

    public GameObject GetEffectPrefab;

    /// <summary>
    /// Length in seconds of this icon's shrink; Calculate also divides by it, which sets the period
    /// of its oscillation.
    /// </summary>
    const float EaseOutTime = 0.3f;
    const float EaseInTime = 0.25f;

    CoverItemType _coverItemType;

    /// <summary>
    /// Animator trigger names for the types drawn with a Soul sprite. It has the same four keys as
    /// the Soul cases in ChangeEnableAnimator, so the lookup there always finds a key.
    /// </summary>
    readonly Dictionary<CoverItemType, string> _parameterStrings = new Dictionary<CoverItemType, string>
    {
        { CoverItemType.通常ソウル, "IsNormal" },
        { CoverItemType.レアソウル, "IsRare" },
        { CoverItemType.ラックソウル, "IsLuck" },
        { CoverItemType.激レアソウル, "IsSuperRare" },
    };

    /// <summary>
    /// Only stores the type; the icon changes on the next OnEnable, so call this before activating
    /// the object or it shows the previous type.
    /// </summary>
    public void SetCoverItemType(CoverItemType coverItemType)
    {
        _coverItemType = coverItemType;
    }

    void OnEnable()
    {
        ChangeCoverItemIcon(_coverItemType);
    }

    void ChangeCoverItemIcon(CoverItemType coverItemType)
    {
        switch (coverItemType)
        {
            case CoverItemType.通常宝箱:
                DropIconImage.sprite = NormalTreasure;
                break;
            case CoverItemType.通常ソウル:
                DropIconImage.sprite = NormalSoul;
                break;
            case CoverItemType.レア宝箱:
                DropIconImage.sprite = RareTreasure;
                break;
            case CoverItemType.レアソウル:
                DropIconImage.sprite = RareSoul;
                break;
            case CoverItemType.ラック宝箱:
                DropIconImage.sprite = LuckTreasure;
                break;
            case CoverItemType.ラックソウル:
                DropIconImage.sprite = LuckSoul;
                break;
            case CoverItemType.激レアソウル:
                DropIconImage.sprite = SuperRareSoul;
                break;
        }

        ChangeEnableAnimator(coverItemType);
    }

    void ChangeEnableAnimator(CoverItemType coverItemType)
    {
        switch (coverItemType)
        {
            case CoverItemType.通常宝箱:
            case CoverItemType.レア宝箱:
            case CoverItemType.ラック宝箱:
                SelfAnimator.enabled = false;
                break;
            case CoverItemType.通常ソウル:
            case CoverItemType.レアソウル:
            case CoverItemType.ラックソウル:
            case CoverItemType.激レアソウル:
                SelfAnimator.enabled = true;
                SelfAnimator.SetTrigger(_parameterStrings[coverItemType]);
                break;
        }
    }

    public IEnumerator OnReverseAnimation(
        GameObject getItemObject
        , Transform particleParent
        , System.Action<GameObject> complete = null
    )
    {
        var effect = Instantiate( GetEffectPrefab, Vector3.zero, Quaternion.identity);
        // worldPositionStays false keeps the zero local position, and moving it to the last
        // sibling draws it above its siblings.
        effect.transform.SetParent(particleParent, false);
        effect.transform.SetAsLastSibling();
        
        var startTime = Time.time;
        var currentTime = Time.time;

        var easeOut = Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutExpo);

        // Time moves by deltaTime each frame, so percentage starts at 0 and stays below 1 while
        // the scale eases from 1 toward 0.6 over 0.3 s.
        while (currentTime < startTime + EaseOutTime)
        {
            var percentage = (currentTime - startTime) / EaseOutTime;
            var scale = easeOut.Calculate(1f, 0.6f, percentage);

            transform.localScale = new Vector3(scale, scale);

            currentTime += Time.deltaTime;

            yield return null;
        }

        transform.localScale = new Vector3(1f, 1f, 1f);

        // The cover hides and the obtained item appears at the moment the shrink ends.
        gameObject.SetActive(false);
        getItemObject.SetActive(true);

        SystemSeController.Play(Assets.Scripts.EnumValues.SystemSE.アイテムゲット);

        // ゲット画像の拡縮アニメーション
        startTime = Time.time;
        currentTime = Time.time;

        while (currentTime < startTime + EaseInTime)
        {
            var percentage = (currentTime - startTime) / EaseInTime;
            var scale = Calculate(0.8f, 1f, percentage);

            getItemObject.transform.localScale = new Vector2(scale, scale);

            currentTime += Time.deltaTime;

            yield return null;
        }

        getItemObject.transform.localScale = new Vector2(1f, 1f);

        // The effect goes to the caller and nothing here destroys it, so with no callback it stays
        // in the scene.
        complete?.Invoke(effect);
    }

    /// <summary>
    /// Decaying sine from start to target: amplitude (target - start) + 1.35 halves every 0.1 of
    /// progress, phase shift 0.075, period 0.3 in progress. Example with start 0.8 and target 1: p
    /// is 1.55, and at 0.5 the result is 1.55 × 2^-5 × sin(0.425 × 2π / 0.3) = 0.0484 × 0.5 + 1,
    /// about 1.024, just past 1.
    /// </summary>
    public float Calculate(float start, float target, float percentage)
    {
        target -= start;
        var s = 0.0f;
        var p = 0.0f;

        // The ends return start or target exactly. The loop keeps percentage below 1, so the upper
        // check matters only for other callers.
        if (System.Math.Abs(percentage) <= float.Epsilon)
            return start;

        if (System.Math.Abs((percentage = percentage / 1f) - 1) <= float.Epsilon)
            return start + target;

        if (System.Math.Abs(p) <= float.Epsilon || p < Mathf.Abs(target))
        {
            p = target + 1.35f;
            s = 0.075f;
        }
        else
        {
            s = 0.04774648f * Mathf.Asin(target / p);
        }

        return p * Mathf.Pow(2f, -10f * percentage) *
               Mathf.Sin((percentage * 1f - s) * 6.2831855f / EaseOutTime) + target + start;
    }
}
