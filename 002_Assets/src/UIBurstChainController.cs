/*
 * Mirrors the burst chain state on screen. The chain object is shown only while a chain is
 * executing, and the chain button's animator follows the rolling flag. ClickChain adds one to the
 * roll count.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIBurstChainController : MonoBehaviour
{
    public GameObject BurstChain;

    public Button BurstChainBtn;

    private BattleManager _battleManager;

    private IEnumerator Start()
    {
        while (!SingletonMonoBehaviour<BattleManager>.Exists)
        {
            yield return null;
        }
        _battleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        _battleManager.BurstChainState.IsRolling.Subscribe(isRolling =>
        {
            // Animator updates are skipped while the button is inactive in the hierarchy.
            if (!BurstChainBtn.gameObject.activeInHierarchy)
            {
                return;
            }

            // Starting to roll fires "ChainStart", and stopping sets "IsEnd" to true.
            if (isRolling)
            {
                BurstChainBtn.GetComponent<Animator>().SetTrigger("ChainStart");
                return;
            }

            BurstChainBtn.GetComponent<Animator>().SetBool("IsEnd", true);
        },ex => {});
        _battleManager.BurstChainState.IsExecuting.Subscribe(isExecuting =>
        {
            if (!isExecuting)
            {
                // The button becomes clickable again when execution ends; this component never
                // disables it.
                BurstChainBtn.interactable = true;
            }

            BurstChain.SetActive(isExecuting);
        }, ex => {});
        
        // 初回だけ、ロールしないと回数計算が始まらないので、アニメーション時間ぶち込んでおく
        // アニメーション終了時に確認中にする
        yield return new WaitForSeconds(1);
        // This runs after both subscriptions, so the IsRolling handler sees the change.
        _battleManager.BurstChainState.SetIsRolling(true);
    }

    public void ClickChain()
    {
        _battleManager.BurstChainState.IncrementRollCount();
    }
}
