/*
 * Shows the burst alert each time the burst gauge fills. Start waits for BattleManager and its
 * BattleActivator, hides the alert area, builds a UIBurstAlertMotion from this controller and the
 * gauge, and forwards MoveBurstOff to it.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIBurstAlertController : MonoBehaviour
{
    public Animator SelfAnimator;
    public Text CancelTime;
    public UIBurstGaugeController GaugeController;
    public GameObject BurstAlertArea;

    private BattleManager _battleManager;
    private UIBurstAlertMotion _uiBurstAlertMotion;

    IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists)
        {
            yield return null;
        }
        _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        BurstAlertArea.SetActive(false);
        // BattleActivator can still be null after BattleManager exists, so a second wait comes
        // before CreateInstance.
        while (_battleManager.BattleActivator == null)
        {
            yield return null;
        }

        _uiBurstAlertMotion =
            (UIBurstAlertMotion) _battleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIBurstAlertMotion, this, GaugeController);
        // The alert comes each time the gauge fills.
        _battleManager.BurstAttackState.BurstGauge.IsMaxBurstGauge.Where(x => x).Subscribe(_ => _uiBurstAlertMotion.MoveBurstOn()).AddTo(this);
    }

    /// <summary>
    /// _uiBurstAlertMotion is set only when Start finishes waiting, so it is null before then.
    /// </summary>
    public void MoveBurstOff()
    {
        _uiBurstAlertMotion.MoveBurstOff();
    }

    void OnBurstAlertOffEnd()
    {
        // While BurstAttackState is checking for a cancel, the ring and the alert area stay
        // visible; otherwise both are hidden.
        if (SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.IsCheckingCancel)
        {
            return;
        }

        SingletonMonoBehaviour<UIRootManager>.Instance.UiBurstRing.RingRectTransform.gameObject.SetActive(false);
        BurstAlertArea.SetActive(false);
    }
}
