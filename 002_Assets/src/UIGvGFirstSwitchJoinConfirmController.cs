/*
 * Lists the team's first-battle entries in a vertical scroll view, or shows an empty image when
 * there are none.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using UnityEngine;

/// <summary>
/// 聖戦：参加メンバー確認
/// </summary>
public class UIGvGFirstSwitchJoinConfirmController : MonoBehaviour
{
    /// <summary>
    /// Set true in Awake; OnEnable rebuilds only while it is true and then clears it, so later
    /// activations keep the old rows until it is set again.
    /// </summary>
    public bool IsReload { get; set; }
    public GameObject EmptyImage;
    public GameObject RaidJoinPrefab;

    public UIScrollViewController JoinScrollViewController;

    private void Awake()
    {
        IsReload = true;
    }

    private void OnEnable()
    {
        if (!IsReload)
        {
            return;
        }

        IsReload = false;

        // Steps are passed in this order: clear the rows, wait for the end of the frame, then
        // build the new ones.
        this.StartCoroutineContinue(new IEnumerator[]
        {
            this.ConvertToCoroutine(() =>
            {
                JoinScrollViewController.ClearContents();
            }), this.WaitCoroutine(new WaitForEndOfFrame()), CreateJoinView()
        });
    }

    IEnumerator CreateJoinView()
    {
        // Shown first and hidden only once entries are known to exist, so a null or empty
        // JoinGvGFirstBattleDto leaves it visible.
        EmptyImage.SetActive(true);
        var userFirstBattleDtos = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.JoinGvGFirstBattleDto;
        if (userFirstBattleDtos == null || !userFirstBattleDtos.Any())
        {
            yield break;
        }

        EmptyImage.SetActive(false);
        yield return StartCoroutine(JoinScrollViewController.CreateScrollView(userFirstBattleDtos, RaidJoinPrefab, SetDataToJoinScrollView, Assets.Scripts.Core.ScrollViewType.Vertical));
    }

    private static void SetDataToJoinScrollView(GameObject targetObj, UserGvGFirstBattleDto dto, int index)
    {
        var prefabController = targetObj.GetComponent<RaidJoinPrefabController>();
        prefabController.SetGvGJoinData(dto);
    }
}
