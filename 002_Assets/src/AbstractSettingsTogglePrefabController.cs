/*
 * Base for a settings element whose toggles sit under one ToggleGroup on this object, with a Text
 * label below it. Subclasses call Initialize once their data is ready, and implement ChangeEnabled
 * to store the value chosen by the user. SetCategoryName either labels the element or hides it
 * when the category has no display name.
 */
using Assets.Scripts.Components.Common;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using System.Linq;

/// <summary>
/// 設定のトグル要素のプレハブコントローラー
/// </summary>
public abstract class AbstractSettingsTogglePrefabController : MonoBehaviour
{
    private ToggleGroup _toggleGroup;
    private Text _text;

    /// <summary>
    /// Every child toggle gets its starting state before any subscription exists, and subscribing
    /// waits a frame end, so the initial assignment does not reach ChangeEnabled. After that, only
    /// a toggle turning on reports its own value.
    /// </summary>
    protected IEnumerator Initialize(bool isEnabled)
    {
        ToggleGroup.GetComponentsInChildren<Toggle>().ForEach(toggle => toggle.SetIsOn(isEnabled.ToInt()));
        yield return new WaitForEndOfFrame();

        ToggleGroup.GetComponentsInChildren<Toggle>().ForEach(
            toggle =>
            {
                toggle.OnValueChangedAsObservable()
                    .Where(x => x)
                    .Subscribe(
                        isOn =>
                        {
                            ChangeEnabled(toggle.GetValue().ToBool());
                        },
                        ex => { }
                    );
            }
        );
    }

    protected abstract void ChangeEnabled(bool isEnabled);

    protected Text Text
    {
        // Cached on first use; finds the first Text anywhere under this object.
        get { return _text ?? (_text = GetComponentInChildren<Text>()); }
    }

    protected ToggleGroup ToggleGroup
    {
        get
        {
            return _toggleGroup ?? (_toggleGroup = GetComponent<ToggleGroup>());
        }
    }

    /// <summary>
    /// 表示名を割り当てる
    /// </summary>
    public void SetCategoryName<T>(Dictionary<T, string> categoryNames, T category)
    {
        string categoryName;
        // A category with no entry in the dictionary hides the whole element instead of showing an
        // empty label.
        if (!categoryNames.TryGetValue(category, out categoryName))
        {
            gameObject.SetActive(false);
            return;
        }

        Text.text = categoryName;
    }
}
