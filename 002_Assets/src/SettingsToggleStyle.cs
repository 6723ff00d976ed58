/*
 * Colours for a settings toggle, keyed by whether it is on. On uses
 * ClientConst.CommonYellowColor32 behind black text. Off uses dark grey behind lighter grey text.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds a Toggle when this component is added, if one is missing.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class SettingsToggleStyle : MonoBehaviour
{
    private Toggle _toggle;
    private Image _image;
    private Text _text;

    public static readonly Dictionary<bool, Color> BackGroundColor = new Dictionary<bool, Color>
    {
        {true, ClientConst.CommonYellowColor32},
        {false, new Color32(90, 90, 90, 255)},
    };

    public static readonly Dictionary<bool, Color> TextColor = new Dictionary<bool, Color>
    {
        {true, Color.black},
        {false, new Color32(144, 144, 144, 255)},
    };

    private void OnValueChanged(bool isOn)
    {
        _image.color = BackGroundColor[isOn];
        _text.color = TextColor[isOn];
    }
}
