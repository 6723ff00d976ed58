/*
 * Shows the battle combo counter by following BattleManager's Combo.Count. A count of 0 resets the
 * display, and any other count adds its difference from the shown number. The label moves right as
 * the number gains digits.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIComboController : MonoBehaviour
{
    public RectTransform ComboLabel;

    private Text _comboCount;
    private Animator _comboCountAnime;

    private int _displayCombo;

    /// <summary>
    /// Label positions for one, two and three digits; x moves by 90 for each extra digit, and y
    /// stays at 23.
    /// </summary>
    static readonly Vector3 SinglePos = new Vector3(-80, 23);
    static readonly Vector3 DoublePos = new Vector3(10, 23);
    static readonly Vector3 TriplePos = new Vector3(100, 23);

    private void Awake()
    {
        _comboCount = GetComponent<Text>();
        _comboCountAnime = GetComponent<Animator>();

        // The counter shows "0" before any combo arrives.
        _comboCount.text = _displayCombo.ToString();
    }

    IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists)
        {
            yield return null;
        }
        SingletonMonoBehaviour<BattleManager>.Instance.Combo.Count.Subscribe(count =>
        {
            if (count == 0)
            {
                ResetCombo();
                return;
            }
            // Only the difference is passed on; with 5 shown and a count of 8, this adds 3 and
            // plays one "Action" trigger.
            IncrementCombo(count - _displayCombo);

        }, ex => {});
    }

    public void IncrementCombo(int count)
    {
        // 999コンボまで増やせるように
        if (_displayCombo < 999)
        {
            _displayCombo += count;
        }

        // The trigger and the text update run even when the number did not grow.
        _comboCountAnime.SetTrigger("Action");
        _comboCount.text = _displayCombo.ToString();

        // 3桁目を表示したので座標を移動させる
        if (_displayCombo >= 100)
        {
            ComboLabel.localPosition = TriplePos;
        }
        // 2桁目を表示したので座標を移動させる
        else if (_displayCombo >= 10)
        {
            ComboLabel.localPosition = DoublePos;
        }
    }

    public void ResetCombo()
    {
        // Clears the number and puts the label back at the single-digit position.
        _displayCombo = 0;
        _comboCount.text = _displayCombo.ToString();
        ComboLabel.localPosition = SinglePos;
    }
}
