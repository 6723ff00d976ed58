/*
 * Runs the team member screen. Awake creates ExecuteMode, which the member slots read, and saves
 * the page title. Start builds the profile view and requests the team. OnSuccess fills each fixed
 * slot by index, then sets the submenu and stores the team globally. SetSubMenu decides which of
 * entrust, eject and leave appear, based on the member count and whether the current user is
 * master. SwitchPanel fades between the member list and one member's profile, saving and restoring
 * the page title.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// チームメンバー
/// </summary>
public partial class UITeamMemberManager : SingletonMonoBehaviour<UITeamMemberManager>
{
  /// <summary>
  /// チームメンバーの制御
  /// </summary>
  public enum TeamMemberExecuteMode
  {
    /// <summary>
    /// プロフィール
    /// </summary>
    Profile,

    /// <summary>
    /// マスター委任
    /// </summary>
    Entrust,

    /// <summary>
    /// 除名
    /// </summary>
    Eject
  }

  /// <summary>
  /// パネルの制御
  /// </summary>
  public enum TeamMemberPanel
  {
    /// <summary>
    /// メンバー情報
    /// </summary>
    Member,

    /// <summary>
    /// プロフィール
    /// </summary>
    Profile,
  }

  public GameObject MemberPanel;

  public Transform ProfileParent;

  public GameObject ProfilePrefab;

  /// <summary>
  /// プロフィールコントローラー
  /// </summary>
  private ProfilePrefabController _profilePrefabController;

  public Button EntrustButton;

  public Image EntrustButtonImage;

  public Text EntrustButtonText;

  public Button EjectButton;

  public Image EjectButtonImage;

  public Text EjectButtonText;

  public Button LeaveButton;

  public Text NoticeText;

  public Sprite ButtonOnImage;

  public Sprite ButtonOffImage;

  /// <summary>
  /// チームメンバープレファブコントローラーリスト
  /// </summary>
  public TeamMemberPrefabController[] TeamMemberPrefabControllers;

  /// <summary>
  /// タイトル
  /// </summary>
  private string _title;

  /// <summary>
  /// 実行モード
  /// </summary>
  public ReactiveProperty<TeamMemberExecuteMode> ExecuteMode { get; set; }

  /// <summary>
  /// 初期化処理
  /// </summary>
  private void Awake()
  {
    // This is created in Awake so that slot clicks and SwitchButton find it. Its initial value is
    // Profile, the enum's first member.
    ExecuteMode = new ReactiveProperty<TeamMemberExecuteMode>();
    // This title is restored when the screen returns from a profile.
    _title = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle;
  }

  /// <summary>
  /// メソッド開始時のイベント
  /// </summary>
  private void Start()
  {
    // A single profile view is created here and reused for every member opened.
    var obj = Instantiate(ProfilePrefab);
    obj.transform.SetParent(ProfileParent.transform, false);
    _profilePrefabController = obj.GetComponent<ProfilePrefabController>();

    RequestApi();
  }

  /// <summary>
  /// データ取得時のイベント
  /// </summary>
  /// <param name="data"></param>
  /// <returns></returns>
  private IEnumerator OnSuccess(TeamDto data)
  {
    // チーム情報
    var member = data.TeamMembers;

    // 各メンバー
    for (var i = 0; i < TeamMemberPrefabControllers.Length; i++)
    {
      // コントローラー
      var controller = TeamMemberPrefabControllers[i];
      // メンバー情報
      member.TryGet(i, out var m);

      // パネルにセットする
      yield return controller.Set(m);
    }

    // サブメニュー制御
    SetSubMenu(data.TeamMembers);

    // Global更新
    SingletonMonoBehaviour<GlobalObject>.Instance.Team = data;
  }

/// <summary>
/// 脱退完了時
/// </summary>
private static void OnSuccessLeave()
{
  // The team name is read from GlobalObject. OK reloads TeamMemberScene.
  NoticeManager.Instance.CreateNoticeShort("脱退完了",
    string.Join(Environment.NewLine,
      $"<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamName}</color>から",
      "脱退しました。"),
    "OK", () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene"));
}

/// <summary>
/// マスター操作が使えるか制御する
/// </summary>
/// <param name="teamMembers"></param>
public void SetSubMenu(TeamMemberDto[] teamMembers)
{
  // チームメンバーが単独の場合
  if (teamMembers.Count() == 1)
  {
    // With a single member, only the notice shows and no master or leave action is offered. An
    // empty array falls through to the last branch, because no member matches the current user.
    NoticeText.gameObject.SetActive(true);
    EntrustButton.gameObject.SetActive(false);
    EjectButton.gameObject.SetActive(false);
    LeaveButton.gameObject.SetActive(false);
    return;
  }

  // 自身のメンバー情報を取得
  var member = teamMembers.FirstOrDefault(x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid);

  // マスターの場合
  if (member != null && member.IsMaster)
  {
    // The current user is master, so entrust and eject are offered but leave is not.
    NoticeText.gameObject.SetActive(false);
    EntrustButton.gameObject.SetActive(true);
    EjectButton.gameObject.SetActive(true);
    LeaveButton.gameObject.SetActive(false);
    return;
  }

  // This covers every other case, including when the current user is not found in the list: only
  // leave is shown.
  NoticeText.gameObject.SetActive(false);
  EntrustButton.gameObject.SetActive(false);
  EjectButton.gameObject.SetActive(false);
  LeaveButton.gameObject.SetActive(true);
}

/// <summary>
/// ボタンの色・テキストを反転する
/// </summary>
private void SwitchButton()
{
  // 反転
  switch (ExecuteMode.Value)
  {
    // プロフィール
    case TeamMemberExecuteMode.Profile:
      // The button for the active mode gets the on sprite with black text, and the others get the
      // off sprite with yellow text. In Profile mode, neither button is highlighted.
      EntrustButtonImage.sprite = ButtonOffImage;
      EntrustButtonText.color = Color.yellow;
      EjectButtonImage.sprite = ButtonOffImage;
      EjectButtonText.color = Color.yellow;
      break;
    // マスター委任
    case TeamMemberExecuteMode.Entrust:
      EntrustButtonImage.sprite = ButtonOnImage;
      EntrustButtonText.color = Color.black;
      EjectButtonImage.sprite = ButtonOffImage;
      EjectButtonText.color = Color.yellow;
      break;
    // 除名
    case TeamMemberExecuteMode.Eject:
      EntrustButtonImage.sprite = ButtonOffImage;
      EntrustButtonText.color = Color.yellow;
      EjectButtonImage.sprite = ButtonOnImage;
      EjectButtonText.color = Color.black;
      break;
  }
}

/// <summary>
/// パネルの切り替え
/// </summary>
/// <param name="nextPanel"></param>
/// <param name="targetUid"></param>
/// <param name="nickname"></param>
public void SwitchPanel(TeamMemberPanel nextPanel, int targetUid = 0, string nickname = "")
{
  switch (nextPanel)
  {
    // メンバー
    case TeamMemberPanel.Member:
      // The title saved when the profile opened is restored, then the view fades from the profile
      // back to the member panel. Back from here loads HomeScene.
      SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = _title;
      StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
        new[] {_profilePrefabController.gameObject},
        new[] {MemberPanel},
        _title,
        backButtonAction: () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene")));
      break;
    // プロフィール
    case TeamMemberPanel.Profile:
      // The current title is saved so the Member case can restore it once the title changes to
      // "{nickname}のプロフ".
      _title = SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle;
      // This action hides the profile deck and returns to the member panel. It serves both as the
      // navigator's back button and as the action given to the profile controller.
      var backAction = new UnityAction(() =>
      {
        _profilePrefabController.ProfileDeckParent.SetActive(false);
        SwitchPanel(TeamMemberPanel.Member);
      });
      // onBeforeFadeIn loads the profile for targetUid before it becomes visible. targetUid
      // defaults to 0 when the caller omits it.
      StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
        new[] {MemberPanel},
        new[] {_profilePrefabController.gameObject},
        $"{nickname}のプロフ",
        backButtonAction: backAction,
        onBeforeFadeIn: () => _profilePrefabController.Set(targetUid, backAction)));
      break;
  }
}
}
