/*
 * Runs a popup with a title, detail text, a text field, an OK button and an optional Cancel
 * button. CreateInputPanel sets every text, resets the field, and stores the action that OnClickOK
 * invokes; reading the input and closing are left to the caller. Enabling registers Close with
 * GlobalSceneHistory. Disabling pushes a notice to anyone subscribed through
 * OnDisableAsObservable.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class InputPopupController : MonoBehaviour
{
    public Text TitleText;
    public Text DetailText;
    public GameObject OKButton;
    public Text OKButtonText;
    public GameObject CancelButton;
    public Text CancelButtonText;
    public InputField InputField;
    private Action OKButtonAction { get; set; }

    public void CreateInputPanel(string titleText, string detailText, string okButtonText, Action okButtonAction, string cancelButtonText, InputField.ContentType contentType = InputField.ContentType.Standard, int characterLimit = default(int))
    {
        TitleText.text = titleText;
        DetailText.text = detailText;
        OKButtonText.text = okButtonText;
        OKButtonAction = okButtonAction;
        InputField.text = string.Empty;
        // The default of 0 is treated by InputField as no character limit.
        InputField.characterLimit = characterLimit;
        InputField.contentType = contentType;

        // A null or empty cancel text hides the Cancel button. Otherwise the button is shown with
        // that text.
        bool isCancel = !string.IsNullOrEmpty(cancelButtonText);
        CancelButton.SetActive(isCancel);
        if(isCancel) CancelButtonText.text = cancelButtonText;
    }

    public void OnClickOK()
    {
        // OKButtonAction stays null until CreateInputPanel sets it.
        OKButtonAction();
    }
    
    public void Close()
    {
        gameObject.SetActive(false);
    }
    
    #region Level Development

    private Subject<Unit> _onDisable;
    public IObservable<Unit> OnDisableAsObservable()
    {
        // Created only on the first request, so OnDisable and OnDestroy push nothing while no one
        // has subscribed.
        return _onDisable ?? (_onDisable = new Subject<Unit>());
    }

    private void OnDisable()
    {
        if (_onDisable != null)
        {
            _onDisable.OnNext(Unit.Default);
        }
    }

    private void OnEnable()
    {
        // Each enable adds another Close action to the scene history.
        GlobalSceneHistory.AddAction(() => { Close(); });
    }

    private void OnDestroy()
    {
        if (_onDisable != null)
        {
            // Completes the stream so subscribers are released when the popup is destroyed.
            _onDisable.OnCompleted();
        }
    }

    #endregion
    
}
