/*
 * Base class for each trade page, which reports itself and its previous and next pages, a title
 * and a back action to UITradeManager. Init recreates the voice object and registers the page as
 * current. SetPelvitroBalloon passes a message to the manager's balloon.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.Events;

public abstract class UITradeAbstractController : MonoBehaviour
{
    public abstract UITradeAbstractController CurrentController { get; }

    public abstract UITradeAbstractController PreviousController { get; }

    public abstract UITradeAbstractController NextController { get; }

    public abstract string Title { get; }

    public abstract UnityAction TitleBackButtonAction { get; }

    protected void Init()
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.VoiceDisposeAndNew();
        SingletonMonoBehaviour<UITradeManager>.Instance.CurrentController = CurrentController;
    }

    protected void SetPelvitroBalloon(string message)
    {
        SingletonMonoBehaviour<UITradeManager>.Instance.PelvitroController.Set(message);
    }
}
