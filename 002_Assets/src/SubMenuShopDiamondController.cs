/*
 * Opens the global age verification panel on button click through OnClickResistOverlapAction,
 * passing 0.5.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class SubMenuShopDiamondController : MonoBehaviour
{
    public Button Button;

    void Start()
    {
        Button.OnClickResistOverlapAction(() => SingletonMonoBehaviour<GlobalNavigatorOverlayManager>.Instance.SetActiveAgeVerificationPanel(true),0.5f);
    }
}
