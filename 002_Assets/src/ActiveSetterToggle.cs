/*
 * Sets each object in TargetObjects active or inactive to match the Toggle fetched from this
 * GameObject in Start, every time OnChangeState is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveSetterToggle : MonoBehaviour {

    /// <summary>
    /// ターゲットとなるオブジェクト
    /// </summary>
    public GameObject[] TargetObjects;

    /// <summary>
    /// トグルボタン
    /// </summary>
    private Toggle _toggle;

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
    }

    public void OnChangeState()
    {
        // The Toggle is null until Start has run, or if this GameObject has none; then no target
        // changes.
        if (_toggle == null)
        {
            return;
        }

        foreach (var item in TargetObjects)
        {
            item.SetActive(_toggle.isOn);
        }
    }
}
