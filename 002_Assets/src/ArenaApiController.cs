/*
 * Keeps the fetched arena top data and asks the arena top UI manager to show it; failures go to
 * ApiUtil.OnFail with OnLoad as its callback.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Arena;
using UnityEngine;

public partial class ArenaApiController : MonoBehaviour
{
    public ArenaTopDto ArenaDto { get; set; }

    private void OnSuccess(ArenaTopDto dto)
    {
        ArenaDto = dto;

        SingletonMonoBehaviour<UIArenaTopManager>.Instance.OnShowArenaTop(true);
    }

    private void OnFailure(System.Exception ex)
    {
        ApiUtil.OnFail(ex, OnLoad, false, false);
    }
}
