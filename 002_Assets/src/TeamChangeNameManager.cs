/*
 * Lets the player rename their team. RequestApi, declared in another part of the class, starts the
 * flow. When a TeamDto arrives, OnReceiveTeam runs the coroutine OnSuccess(TeamDto), which hooks
 * the change button, stores the team in GlobalObject, shows its name and seeds _param, then shows
 * the scene. A button press checks the trimmed input and hands it to ExecuteNameChange.
 * OnChangeSuccess then applies _param.TeamName to the label and to GlobalObject and reports the
 * old and new names, while OnChangeError ends loading and shows the exception message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// チーム名の変更を管理するクラス。
/// </summary>
public partial class TeamChangeNameManager : MonoBehaviour
{
    /// <summary>
    /// 変更ボタン。
    /// </summary>
    public Button Button;
    /// <summary>
    /// インプットフィールド。
    /// </summary>
    public InputField InputField;
    /// <summary>
    /// 現在の設定名。
    /// </summary>
    public Text CurrentName;

    /// <summary>
    /// Holds the team id and pending name used by ExecuteNameChange; it is replaced once a team is
    /// received, and each accepted press overwrites its TeamName.
    /// </summary>
    private TeamChangeNameParameter _param = new TeamChangeNameParameter();

    private void Start()
    {
        this.RequestApi();
    }

    private IEnumerator OnSuccess(TeamDto data)
    {
        // ボタン押されたとき。
        this.Button.OnClickResistOverlapAction(()=> 
        {
            // Checks run in the order emoji, empty, unchanged, so input of only spaces trims to
            // empty and fails the second check, and pressing with "Alpha" while the team is
            // already "Alpha" is rejected by the third.
            var name = this.InputField.text.Trim();
            // 絵文字チェック。
            if (name.HasEmoji())
            {
                NoticeManager.Instance.Error("絵文字は使えません。");
                return;
            }

            if (string.IsNullOrEmpty(name))
            {
                NoticeManager.Instance.Error("チーム名を入力してください。");
                return;
            }

            // 現在のチーム名と同じ名前なら処理を弾く。
            if (SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamName == name)
            {
                NoticeManager.Instance.Error("変更されていないため、変更処理を行いません。");
                return;
            }

            this._param.TeamName = name;

            this.ExecuteNameChange();
        }, 2f);


        SingletonMonoBehaviour<GlobalObject>.Instance.Team = data;
        this.CurrentName.text = data.TeamName;
        this.InputField.text = string.Empty;


        this._param = new TeamChangeNameParameter
        {
            TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamId,
            TeamName = this.CurrentName.text
        };

        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    private void OnSuccess()
    {
        // Read before the overwrite below so the notice can show both names, e.g. "Alpha" then
        // "Beta" gives "AlphaからBetaへ変更しました".
        var oldName = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamName;

        this.CurrentName.text = this._param.TeamName;
        SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamName = this._param.TeamName;

        this.InputField.text = string.Empty;

        NoticeManager.Instance.CreateNoticeShort("チーム名変更", string.Join(Environment.NewLine, "チーム名を", string.Format("{0}から{1}へ変更しました", oldName, this._param.TeamName)));
    }

    private void OnReceiveTeam(TeamDto data)
    {
        this.StartCoroutine(this.OnSuccess(data));
    }

    private static void OnError(Exception ex)
    {
        ApiUtil.OnFail(ex);
    }

    private void OnChangeSuccess(UniRx.Unit unit)
    {
        this.OnSuccess();
    }

    private static void OnChangeError(Exception ex)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        NoticeManager.Instance.Error(ex.Message, null, "OK");
    }
}
