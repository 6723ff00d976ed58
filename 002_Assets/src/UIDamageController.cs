/*
 * Shows a DAMAGE percentage label that goes up one step per increment and hides again on reset,
 * switching an animator bool and the label object together. Start waits for a BattleManager and
 * then subscribes to a local ReactiveProperty<int>, where zero resets the counter and any other
 * value increments it.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIDamageController : MonoBehaviour
{
    public Animator SelfAnimator;
    public GameObject DamageLabelObj;
    private Text _damageCount;
    private int _displayDamage;
    private bool _isEnabledFlg;

    /// <summary>
    /// Start
    /// </summary>
    public IEnumerator Start()
    {
        // BattleManager生成待ち
        while (FindObjectOfType<BattleManager>() == null)
        {
            yield return null;
        }

        // COMBOラベル処理
        var behaviorSubject = new ReactiveProperty<int>();
        // A ReactiveProperty emits its current value on subscribe, so the initial 0 calls
        // ResetDamage once, which changes nothing while the label is hidden.
        behaviorSubject.Subscribe(count =>
        {
            if (count == 0)
            {
                ResetDamage();
            }
            else
            {
                IncrementDamage();
            }
        }, ex => { });
    }

    /// <summary>
    /// ダメージ加算
    /// </summary>
    public void IncrementDamage()
    {
        _displayDamage++;
        // Example: the fifth increment shows DAMAGE followed by "+005%"; values past three digits
        // print in full.
        _damageCount.text = string.Format("<color=#FFFF00>DAMAGE</color>+{0:000}%", _displayDamage);
        // Only the first increment shows the label; later increments just update the text.
        if (!_isEnabledFlg)
        {
            ChangeEnabled();
        }
    }

    /// <summary>
    /// ダメージが初期化
    /// </summary>
    public void ResetDamage()
    {
        _displayDamage = 0;
        if (_isEnabledFlg)
        {
            ChangeEnabled();
        }
    }

    /// <summary>
    /// 表示状態変更
    /// </summary>
    private void ChangeEnabled()
    {
        // One flag drives both the animator bool and the label's active state, so the two always
        // match.
        _isEnabledFlg = !_isEnabledFlg;
        SelfAnimator.SetBool("IsDamage", _isEnabledFlg);
        DamageLabelObj.SetActive(_isEnabledFlg);
    }
}
