/*
 * Draws a character's guard. ShowGuard flashes it at full size for 0.35 seconds, and
 * ShowSmallerGuard shrinks it to the ratio of the given shield break rate to the character's base
 * rate. A shrink that arrives while one is under way only updates the shared start and end scales,
 * and the running coroutine notices the new start and eases again from there. The shrink stops at
 * once and resets the guard when the character dies or its shield breaks.
 */
using Assets.Scripts.Core.Battle.BattleCore;
using UnityEngine;
using System;
using System.Collections;

public class GuardController : MonoBehaviour 
{
    // アニメーション時間
    private const float AnimationTime = 0.35f;

    // スケールの変化量
    private const float MaxScale = 1.0f;

    // ガードをするキャラクター
    private AbstractCharacterController _characterController;

    private Vector3 _endScale;
    private Vector3 _startScale;

    private readonly Vector3 _baseScale = new Vector3(1, 1, 1);

    #region PublicMethod

    /// <summary>
    /// キャラクターのコントローラーを取得する
    /// </summary>
    public void SetCharacterController(AbstractCharacterController characterController)
    {
        // Must be set before ShowSmallerGuard, which reads the character's base rate and state.
        _characterController = characterController;
    }

    /// <summary>
    /// ガードのスケールを初期値に戻す
    /// </summary>
    public void Initialize()
    {
        this.transform.localScale = _baseScale;
    }

    /// <summary>
    /// ガードを縮小して表示する
    /// </summary>
    public void ShowSmallerGuard(int shieldBreakRate, Vector3 position)
    {
        // Example: a rate of 30 against a base of 40 gives 0.75; a rate above the base is capped
        // at 1.
        var scale = (float)Math.Round(shieldBreakRate / 
            (double)_characterController.Character.BaseShieldBreakRate, 2);
        if (scale > MaxScale)
        {
            scale = MaxScale;
        }

        _endScale = new Vector3(scale, scale, scale);
        _startScale = this.transform.localScale;
        // A scale other than the base is taken to mean a shrink is under way; only the targets
        // change, and the running loop picks them up.
        if (this.transform.localScale != _baseScale)
        {
            return;
        }

        this.gameObject.SetActive(true);
        this.transform.position = position;
        StartCoroutine(ShowSmallerGuardCoroutine());
    }

    /// <summary>
    /// ガードを表示する
    /// </summary>
    public void ShowGuard(Vector3 position)
    {
        this.transform.position = position;
        this.transform.localScale = _baseScale;
        this.gameObject.SetActive(true);
        StartCoroutine(ShowGuardCoroutine());
    }

    /// <summary>
    /// ガード表示用コルーチン
    /// </summary>
    public IEnumerator ShowGuardCoroutine()
    {
        yield return Assets.Scripts.Core.Battle.BattleCore.Yielder.BattleYielders.WaitForSeconds(AnimationTime);
        this.gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// 縮小するガード表示用コルーチン
    /// </summary>
    public IEnumerator ShowSmallerGuardCoroutine()
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = Assets.Scripts.Core.EasingFunctions.EasingFunctionFactory.Create(Assets.Scripts.Core.EasingFunctions.EaseType.EaseOutQuad);
        var startScale = this._startScale;
        var waitTime = 0f;
        while (true)
        {
            // キャラクターが死んでいたり、シールドブレイクしたら、ガードを中止する
            if (_characterController.IsDied || _characterController.Character.IsShieldBreak.Value)
            {
                this.transform.localScale = this._baseScale;
                this.gameObject.SetActive(false);
                yield break;
            }

            // 前パーティーがガードしている途中に、相手の攻撃でガードスケールの値が更新された場合
            if (startScale != this._startScale)
            {
                startScale = this._startScale;
                startTime = Time.time;
                currentTime = Time.time;
            }

            var percentage = (currentTime - startTime) / AnimationTime;

            // 指定時間経ったらスケールを戻して終了する
            if (percentage >= 1.0f)
            {
                // After reaching the end scale, the guard holds it for a further 0.35 seconds
                // before hiding and returning to base size.
                this.transform.localScale = _endScale;
                waitTime += Time.deltaTime;
                if (waitTime > AnimationTime)
                {
                    this.gameObject.SetActive(false);
                    this.transform.localScale = _baseScale;
                    yield break;
                }
            }
            else
            {
                var scale = easingFunction.Calculate(startScale.x, _endScale.x, percentage);
                currentTime += Time.deltaTime;
                this.transform.localScale = new Vector3(scale, scale);
                // Any new easing resets the hold time.
                waitTime = 0f;
            }
            yield return null;
        }
    }

    #endregion
}
