/*
 * Waits until a ready BattleManager exists, then passes battle input on as judge taps, but only
 * while the tap button is interactable. The button's own click only plays a background particle
 * effect.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;

public class UIChaseTapController : MonoBehaviour
{
    public ParticleSystem TapBackGround;
    public Button TapButton;

    private BattleManager _battleManager;

    private IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists || !SingletonMonoBehaviour<BattleManager>.Instance.IsReady)
        {
            yield return null;
        }

        _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        // Throttled over five frames so that one press does not judge several times; errors from
        // the stream are ignored.
        _battleManager.InputObservable.ThrottleFirstFrame(5).Subscribe(x =>
        {
                if (TapButton.interactable)
                {
                    SingletonMonoBehaviour<UIChaseActionController>.Instance.OnClickJudge();
                }
            },
            ex => { });

        TapButton.onClick.AddListener(OnChaseTap);

        // Tapping stays off until the chase controller enables it.
        TapButton.interactable = false;
    }

    private void OnChaseTap()
    {
        TapBackGround.Play();
    }
}
