/*
 * Starts a tutorial and limits what the player can touch while it runs. StartTutorial locks the
 * registered navigation canvas groups, the back key and the tap effect, schedules the EventSystem
 * to be switched off, then builds a navigator from the four prefab controllers and a click stream.
 * The click stream reads mouse input directly. The enum overload of SwitchCanvasGroupInteractable
 * opens only the navigation button for the current tutorial step, looked up by Button in
 * _dicCanvasGroups. UpdateTutorialStatusEnd reports completion to the server, unlocks everything
 * on success, loads the raid scenes and destroys this object.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Tutorial.Navigator;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class TutorialStateManager : SingletonMonoBehaviour<TutorialStateManager>
{
    #region Field

    private const string EventSystem = "EventSystem";

    public ReactiveProperty<bool> Ready = new BoolReactiveProperty();

    public TutorialStartPrefabController StartController;

    public TutorialArrowPrefabController ArrowController;

    public TutorialBalloonPrefabController BalloonController;

    public TutorialFramePrefabController FrameController;

    public GameObject TutorialArrowPrefab;

    /// <summary>
    /// Created in OnEnable, so StartTutorial must run after this component is enabled. It fires on
    /// every left-button press wherever it lands.
    /// </summary>
    private IObservable<Unit> _click;

    /// <summary>
    /// Keys are navigation buttons. The enum overload of SwitchCanvasGroupInteractable does nothing
    /// while this map is empty.
    /// </summary>
    private readonly Dictionary<Button, CanvasGroup> _dicCanvasGroups = new Dictionary<Button, CanvasGroup>();

    #endregion

    #region プロパティ

    public bool IsTapEffect { get; set; }

    public int NeedMaterialsCount { get; set; }

    #endregion

    private void OnEnable()
    {
        // 案内中はEventSystemを止めているので、タップは入力を直接見る
        _click = Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).AsUnitObservable();
    }

    public void StartTutorial(ClientTutorialState state)
    {
        // The bool literal selects the overload that locks everything, including the back key and
        // IsTapEffect.
        SwitchCanvasGroupInteractable(false);
        // The switch takes effect only after the 0.2 s delay in SwitchEventSystem, so UI can still
        // receive taps during that window.
        SwitchEventSystem(false);

        var navigator = TutorialNavigatorFactory.Create(this, state,
            StartController,
            ArrowController,
            BalloonController,
            FrameController,
            TutorialArrowPrefab,
            _click);

        navigator.Navigate();
    }
    
    /// <summary>
    /// チュートリアル状態によって、GlobalNavigatorの
    /// CanvasGroupのInteractableを切り替えます
    /// </summary>
    public void SwitchCanvasGroupInteractable(ClientTutorialState state)
    {
        // Outside the tutorial, this unlocks everything.
        if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            // The bool overload also turns the back key and IsTapEffect back on.
            SwitchCanvasGroupInteractable(true);
            return;
        }

        // With no registered groups, the method returns before even locking the global navigator.
        if (_dicCanvasGroups.Count == 0) return;

        // Locks the navigator and all six known buttons first; the switch then reopens at most
        // one. For example, ホームから強化合成へ leaves only PartyFusionButton usable.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.GlobalNavigatorCanvasGroup.interactable = false;

        var subMenuMgr = SingletonMonoBehaviour<GlobalNavigatorSubMenuManager>.Instance;

        CanvasGroup result;

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterHomeButton, out result))
        {
            result.interactable = false;
        }

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterPartyButton, out result))
        {
            result.interactable = false;
        }

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterGachaButton, out result))
        {
            result.interactable = false;
        }

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.PartyFusionButton, out result))
        {
            result.interactable = false;
        }

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.PartyDeckButton, out result))
        {
            result.interactable = false;
        }

        if (_dicCanvasGroups.TryGetValue(subMenuMgr.DiamondGachaButton, out result))
        {
            result.interactable = false;
        }

        switch (state)
        {
            case ClientTutorialState.ホームからダイヤガチャへサブメニュー開く:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterGachaButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.ホームからダイヤガチャへ:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.DiamondGachaButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.ホームから強化合成へサブメニュー開く:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterPartyButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.ホームから強化合成へ:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.PartyFusionButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.強化合成トップからパーティトップへサブメニュー開く:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterPartyButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.強化合成トップからパーティトップへ:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.PartyDeckButton, out result))
                {
                    result.interactable = true;
                }

                break;

            case ClientTutorialState.パーティトップからホームへ:
                if (_dicCanvasGroups.TryGetValue(subMenuMgr.FooterHomeButton, out result))
                {
                    result.interactable = true;
                }

                break;
            // Reopens the navigator and every registered group. Unlike the bool overload, it
            // leaves the back key and IsTapEffect unchanged.
            case ClientTutorialState.その他機能のチュートリアル終了:
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.GlobalNavigatorCanvasGroup.interactable = true;

                _dicCanvasGroups.ForEach(x => x.Value.interactable = true);

                break;
        }
    }

    /// <summary>
    /// 全てのCanvasGroupのInteractableを切替
    /// </summary>
    public void SwitchCanvasGroupInteractable(bool enabledFlg)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.GlobalNavigatorCanvasGroup.interactable = enabledFlg;

        _dicCanvasGroups.ForEach(x => x.Value.interactable = enabledFlg);

        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = enabledFlg;

        IsTapEffect = enabledFlg;
    }

    public void SwitchEventSystem(bool isEnabled)
    {
        // Looks up an active object by name. If the object or its component is missing, the method
        // does nothing.
        var eventSystemObject = GameObject.Find(EventSystem);
        if (eventSystemObject == null)
        {
            return;
        }

        var eventSystem = eventSystemObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
        if (eventSystem == null)
        {
            return;
        }

        // The change is applied after a 0.2 s wait. The destroyed check covers the EventSystem
        // being destroyed during that wait, for example by a scene load.
        this.StartCoroutineContinue(
            this.WaitCoroutine(new WaitForSeconds(0.2f)),
            this.ConvertToCoroutine(() =>
            {
                if (eventSystem.IsDestroyed())
                {
                    return;
                }

                eventSystem.enabled = isEnabled;
            }));
    }


    /// <summary>
    /// レイドバトルのチュートリアルを終えたことをサーバーへ伝え、終えたらレイドの画面へ戻る
    /// </summary>
    public void UpdateTutorialStatusEnd()
    {
        // This method itself is passed to ApiUtil.OnFail, so whatever OnFail does with it sends
        // the same request again.
        ObservableAPI.GetApiAsync("api/UserInfoApi/UpdateTutorialStatusEnd")
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, UpdateTutorialStatusEnd));
    }

    private void OnSuccess()
    {
        // Input is fully unlocked before any scene load starts.
        SwitchCanvasGroupInteractable(true);

        var globalNavigatorController = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;

        // Loads the raid exchange scene; its back button leads to the raid mode scene.
        globalNavigatorController.LoadScene("RaidExchangeScene", 0f, 
            () =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene", 0f);
            });

        // Destruction waits one second, after both scene loads have been requested.
        Destroy(gameObject, 1f);
    }
}
