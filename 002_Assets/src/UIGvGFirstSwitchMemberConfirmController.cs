/*
 * Lists every member of the team's GvG data in a vertical scroll view with each one's status and a
 * character-detail action. The list is rebuilt on enable only while IsReload is true, clearing the
 * rows, waiting for the end of the frame, then building; the battle DTOs cached in
 * CreateMemberView are read later by each row's setup.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using UnityEngine;

/// <summary>
/// 聖戦：メンバー確認
/// </summary>
public class UIGvGFirstSwitchMemberConfirmController : MonoBehaviour
{
    public bool IsReload { get; set; }
    private TeamGvGDto TeamGvG { get; set; }
    private UserGvGFirstBattleDto[] UserFirstBattleDtos { get; set; }

    public GameObject GvGMemberStatusPrefab;

    public UIScrollViewController MemberScrollViewController;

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

        this.StartCoroutineContinue(new IEnumerator[]
        {
            this.ConvertToCoroutine(() =>
            {
                MemberScrollViewController.ClearContents();
            }), this.WaitCoroutine(new WaitForEndOfFrame()), CreateMemberView()
        });
    }

    IEnumerator CreateMemberView()
    {
        // Both are cached in properties because SetDataToMemberScrollView looks up members'
        // battles in UserFirstBattleDtos.
        TeamGvG = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.TeamGvGDto;
        UserFirstBattleDtos = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.TeamGvGBattleDtos;

        yield return StartCoroutine(MemberScrollViewController.CreateScrollView(TeamGvG.UserGvGDtos, GvGMemberStatusPrefab, SetDataToMemberScrollView, Assets.Scripts.Core.ScrollViewType.Vertical));
    }

    private void SetDataToMemberScrollView(GameObject targetObj, UserGvGDto dto, int index)
    {
        var prefabController = targetObj.GetComponent<GvGMemberStatusPrefabController>();
        // A member with a FirstBattleId is matched to that battle, and to their own entry in it by
        // JoinUid, and the detail shows that entry's leader; First throws if either match is
        // missing. Without a battle id the member's own LeaderCharacterDto is shown.
        if (dto.FirstBattleId != null)
        {
            var battleDto = UserFirstBattleDtos.First(x => x.FirstBattleId == dto.FirstBattleId.Value);
            var battleMemberDto = battleDto.BattleMemberDtos.First(x => x.JoinUid == dto.Uid);
            prefabController.SetData(dto, battleMemberDto, () =>
            {
                // The detail opens over the main panel's object, not over this component's.
                SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ShowCharacterDetail(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.gameObject,
                    battleMemberDto.LeaderDto, UIGvGFirstRoundManager.Panel.GvGTeamMemberConfirm);
            });
        }
        else
        {
            prefabController.SetData(dto, () =>
            {
                SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ShowCharacterDetail(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.gameObject,
                    dto.LeaderCharacterDto, UIGvGFirstRoundManager.Panel.GvGTeamMemberConfirm);
            });
        }
    }
}
