/*
 * Scene-wide singleton for two overlay panels. The age verification panel is shown for a target
 * scene name that defaults to "ShopScene", or deactivated. The sort and filter panel is toggled
 * directly. Each level load hides the age panel when one is assigned.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

public class GlobalNavigatorOverlayManager : SingletonMonoBehaviour<GlobalNavigatorOverlayManager>
{
    public AgeVerificationPanelController AgeVerificationPanelController;

    /// <summary>
    /// 並べ替え・絞り込みパネル
    /// </summary>
    public GameObject SortSelectPanel;

    void OnLevelWasLoaded()
    {
        // Without an assigned panel the hide call would dereference null, so level loads do
        // nothing then.
        if (AgeVerificationPanelController == null)
        {
            return;
        }
        SetActiveAgeVerificationPanel(false);
    }

    public void SetActiveAgeVerificationPanel(bool isActive, string toSceneName = "ShopScene")
    {
        if (isActive)
        {
            // Showing goes through the panel's Show with the scene name; hiding only deactivates
            // its GameObject.
            AgeVerificationPanelController.Show(toSceneName);
        }
        else
        {
            AgeVerificationPanelController.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 並べ替え・絞り込みパネルを開閉する
    /// </summary>
    public void SetActiveSortSelectPanel(bool isActive)
    {
        SortSelectPanel.SetActive(isActive);
    }
}
