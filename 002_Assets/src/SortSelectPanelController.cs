/*
 * Binds the sort panel's toggle groups and buttons to the shared sort state on GlobalObject.
 * OnEnable copies the stored element and sort condition into the toggles each time the panel
 * opens. Start subscribes the element and display toggles to write their values back, and polls
 * the condition toggles instead of subscribing to them. The order buttons sort the shared
 * character list, refresh whichever list screen is present, and close the panel.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class SortSelectPanelController : MonoBehaviour
{
    public ToggleGroup ElementToggleGroup;
    public ToggleGroup ConditionToggleGroup;
    public ToggleGroup DisplayTypeToggleGroup;
    public Button OrderByButton;
    public Button OrderByDecendingButton;

    /// <summary>
    /// Cached in Start for the polling loop below.
    /// </summary>
    Toggle[] _conditionToggles;

    void OnEnable()
    {
        // A toggle is on when its GetValue equals the stored enum cast to int. On later enables,
        // turning a toggle on here fires its Start subscription, which writes the same value back.
        ElementToggleGroup.GetComponentsInChildren<Toggle>()
            .ForEach(toggle => toggle.isOn = (int)SingletonMonoBehaviour<GlobalObject>.Instance.ElementTypeConditionReactiveProperty.Value == toggle.GetValue());

        ConditionToggleGroup.GetComponentsInChildren<Toggle>()
            .ForEach(toggle => toggle.isOn = (int)SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value == toggle.GetValue());
    }

    void Start()
    {
        _conditionToggles = ConditionToggleGroup.GetComponentsInChildren<Toggle>();

        // Only a toggle turning on writes the state, so a switch within the group causes one write
        // rather than two. DistinctUntilChanged drops repeated values.
        ElementToggleGroup.GetComponentsInChildren<Toggle>()
            .ForEach(toggle => toggle.OnValueChangedAsObservable()
                .DistinctUntilChanged()
                .Subscribe(isOn =>
                {
                    if (isOn)
                    {
                        SingletonMonoBehaviour<GlobalObject>.Instance.ElementTypeConditionReactiveProperty.Value = (Burst.Shared.Common.AppCode.ElementType)toggle.GetValue();
                    }
                }, ex =>
                {
                }).AddTo(gameObject));

        // The condition group is read at most once per 5 frames. The first toggle found on wins,
        // and when none is on the condition falls back to なし. The value is written on every pass,
        // even when unchanged.
        this.UpdateAsObservable()
            .ThrottleFirstFrame(5)
            .Subscribe(_ =>
            {
                var toggle = _conditionToggles.FirstOrDefault(x => x.isOn);

                if (toggle != null)
                {
                    SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value = (SortCondition)toggle.GetValue();
                }
                else
                {
                    SingletonMonoBehaviour<GlobalObject>.Instance.SortConditionReactiveProperty.Value = SortCondition.なし;
                }
            });

        DisplayTypeToggleGroup.GetComponentsInChildren<Toggle>()
            .ForEach(toggle => toggle.OnValueChangedAsObservable()
                .DistinctUntilChanged()
                .Subscribe(isOn =>
                {
                    if (isOn)
                    {
                        SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value = (SortDisplay)toggle.GetValue();
                    }
                }, ex =>
                {
                }).AddTo(gameObject));

        // Sorts the shared list in ascending order, then refreshes the current screen and closes
        // the panel.
        OrderByButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.SortOrderByUserEquipCharacters();
            ResetDisplay();
        });

        // Same as above, in descending order.
        OrderByDecendingButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.SortOrderByDecendingUserEquipCharacters();
            ResetDisplay();
        });
    }

    /// <summary>
    /// Refreshes only the first screen found, checked in this fixed order. The trade screen is
    /// passed false while the others get true. The panel closes even when no screen is found.
    /// </summary>
    static void ResetDisplay()
    {
        if (SingletonMonoBehaviour<UIPartyFusionManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyFusionManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UIPartyPlusManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyPlusManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyEvolutionManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyMemberChangeManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UIPartyCharacterListManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartyCharacterListManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UIPartySellManager>.Instance)
        {
            SingletonMonoBehaviour<UIPartySellManager>.Instance.ResetDisplay(true);
        }
        else if (SingletonMonoBehaviour<UITradeManager>.Instance)
        {
            SingletonMonoBehaviour<UITradeManager>.Instance.UITradeCharacterController.ResetDisplay(false);
        }
        else if (Object.FindObjectOfType<TimelinePostPanelController>())
        {
            // Searches the scene a second time to get the instance the condition above found.
            var manager = Object.FindObjectOfType<TimelinePostPanelController>();
            manager.ResetDisplay(true);
        }

        // Runs in every case.
        SingletonMonoBehaviour<GlobalNavigatorOverlayManager>.Instance.SetActiveSortSelectPanel(false);
    }
}
