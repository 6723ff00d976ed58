/*
 * Shows one member slot of the team screen and runs the master's actions on it. Set fills the
 * texts from a TeamMemberDto, or empties the slot when given null, then waits for the icon that
 * Start creates. SwitchButton and OnClick both depend on the execute mode held by the
 * UITeamMemberManager singleton. A click opens the member's profile, or asks for confirmation
 * before entrusting or ejecting through the team API. A successful entrust reloads the scene,
 * while a successful eject refetches the team, updates the global team and submenu, and empties
 * this slot.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チームメンバー
/// </summary>
public class TeamMemberPrefabController : MonoBehaviour
{
  public GameObject ExistPanel;

  public GameObject NotExistPanel;

  public Text RankText;

  public Text PlayerNameText;

  public Text StatusText;

  public Transform CharacterIconParent;

  public GameObject CharacterIconPrefab;

  public Text TotalHpText;

  public Text TotalAttackText;

  public Text TotalDefenseText;

  public Text LastLoginText;

  public Image IconImage;

  public Button Button;

  public Sprite[] Sprites;

  /// <summary>
  /// メンバー情報
  /// </summary>
  private TeamMemberDto _teamMember;

  /// <summary>
  /// キャラクターアイコン
  /// </summary>
  private CharacterIconController _characterIconController;

  /// <summary>
  /// アイコンを作り、ボタンを登録する
  /// </summary>
  private void Start()
  {
    // The icon is built at runtime, so Set waits for _characterIconController in its loop before
    // using it.
    var obj = Instantiate(CharacterIconPrefab);
    // Passing false keeps the prefab's local layout under the parent instead of preserving its
    // world position.
    obj.transform.SetParent(CharacterIconParent, false);
    _characterIconController = obj.GetComponent<CharacterIconController>();
    Button.onClick.AddListener(OnClick);
  }

  /// <summary>
  /// パネルにセットする
  /// </summary>
  /// <param name="data"></param>
  /// <returns></returns>
  public IEnumerator Set(TeamMemberDto data)
  {
    // Null means no member for this slot. Init shows the empty panel, disables the button and
    // clears _teamMember, so any later SwitchButton call also leaves the button disabled.
    if (data == null)
    {
      Init();
      yield break;
    }

    // ステータスパネル
    SwitchPanel(true);

    // メンバー情報
    _teamMember = data;

    // ランク
    RankText.text = $"Rank<color=white>{_teamMember.Rank}</color>";

    // プレイヤー名
    PlayerNameText.text = _teamMember.Nickname;

    // マスター
    StatusText.text = !_teamMember.IsMaster ? string.Empty : "マスター";

    // 最大HP
    TotalHpText.text = _teamMember.TotalHp.ToString();

    // 最大攻撃
    TotalAttackText.text = _teamMember.TotalAttack.ToString();

    // 最大守備
    TotalDefenseText.text = _teamMember.TotalDefense.ToString();

    // 最終ログイン 「ログイン中」を文字色変更
    LastLoginText.text = _teamMember.LastLogin == "ログイン中"
      ? $"<color=yellow>{_teamMember.LastLogin}</color>"
      : _teamMember.LastLogin;

    // Set can be started as a coroutine before this object's Start has run, so it yields frame by
    // frame until the icon controller exists.
    while (_characterIconController == null)
      yield return null;

    // キャラアイコン
    _characterIconController.Set(data.LeaderCharacter, clicked: null, index: -1);

    // ボタン
    SwitchButton(UITeamMemberManager.TeamMemberExecuteMode.Profile);
  }

  /// <summary>
  /// ボタンの制御
  /// </summary>
  /// <param name="executeMode"></param>
  public void SwitchButton(UITeamMemberManager.TeamMemberExecuteMode executeMode)
  {
    // マスター非活性
    if (_teamMember == null
      || executeMode != UITeamMemberManager.TeamMemberExecuteMode.Profile && _teamMember.IsMaster)
    {
      // Both interactable and enabled are cleared. An empty slot is never clickable, and the
      // master's row stays clickable only in Profile mode. For example, with the mode at Entrust,
      // the master's row is disabled because the master cannot be its own target.
      Button.interactable = Button.enabled = false;
      return;
    }

    // Sprites must hold at least three entries, indexed in mode order: Profile 0, Entrust 1, Eject
    // 2. Profile uses a grey tint and the two actions use yellow.
    switch (executeMode)
    {
      // プロフィール
      case UITeamMemberManager.TeamMemberExecuteMode.Profile:
        IconImage.sprite = Sprites[0];
        IconImage.color = new Color32(120, 120, 120, 255);
        break;
      // マスター委任
      case UITeamMemberManager.TeamMemberExecuteMode.Entrust:
        IconImage.sprite = Sprites[1];
        IconImage.color = Color.yellow;
        break;
      // 除名
      case UITeamMemberManager.TeamMemberExecuteMode.Eject:
        IconImage.sprite = Sprites[2];
        IconImage.color = Color.yellow;
        break;
    }

    Button.interactable = Button.enabled = true;
  }

  /// <summary>
  /// ボタンをクリックする
  /// </summary>
  private void OnClick()
  {
    // The mode is read from the manager when the click happens, not from the last SwitchButton
    // call, so a click follows the manager's current mode.
    switch (UITeamMemberManager.Instance.ExecuteMode.Value)
    {
      // プロフィールを表示
      case UITeamMemberManager.TeamMemberExecuteMode.Profile:
        // The nickname is forwarded so that the manager can build the profile page title from it.
        UITeamMemberManager.Instance.SwitchPanel(
          UITeamMemberManager.TeamMemberPanel.Profile, _teamMember.Uid, _teamMember.Nickname);
        break;
      // マスタを委任する
      case UITeamMemberManager.TeamMemberExecuteMode.Entrust:
        // Only the confirm button calls Entrust. Cancel is handed to NoticeManager's own cancel
        // handler.
        NoticeManager.Instance.CreateNoticeShort("マスター委任",
          string.Join(Environment.NewLine,
            $"<color=yellow>{_teamMember.Nickname}</color>さんに",
            "マスターを委任します。",
            "これまでのチーム情報がすべて",
            "委任先のプレイヤーに引き継がれます。"),
          "委任する", Entrust,
          "キャンセル", NoticeManager.Instance.OnClickCancel);
        break;
      // チームメンバーを除名する
      case UITeamMemberManager.TeamMemberExecuteMode.Eject:
        NoticeManager.Instance.CreateNoticeShort("メンバー除名",
          string.Join(Environment.NewLine,
            $"<color=yellow>{_teamMember.Nickname}</color>さんを",
            "チームから除名します。"),
          "除名する", Eject,
          "キャンセル", NoticeManager.Instance.OnClickCancel);
        break;
    }
  }

  /// <summary>
  /// マスターを委任する
  /// </summary>
  private void Entrust()
  {
    // On failure, ApiUtil.OnFail receives Entrust itself as the action to run again.
    ObservableAPI.PostApiAsync("api/TeamApi/LeaderEntrust", new TeamParameter { TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamId,
        Uid = _teamMember.Uid })
      .Subscribe(_ => OnSuccessEntrust(), ex => ApiUtil.OnFail(ex, Entrust));
  }

  /// <summary>
  /// 委任取得時イベント
  /// </summary>
  private void OnSuccessEntrust()
  {
    // Reloading TeamMemberScene rebuilds every slot, because a change of master changes which rows
    // and menus are enabled.
    NoticeManager.Instance.CreateNoticeShort("委任完了",
      string.Join(Environment.NewLine,
        $"<color=yellow>{_teamMember.Nickname}</color>さんに",
        "マスターを委任しました。"),
      "OK", () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene"));
  }

  /// <summary>
  /// メンバーを除名する
  /// </summary>
  private void Eject()
  {
    // SelectMany requests the refreshed team only after the expulsion succeeds. A failure in
    // either request hands Eject to ApiUtil.OnFail. AddTo(this) disposes the subscription when
    // this GameObject is destroyed.
    ObservableAPI.PostApiAsync("api/TeamApi/MemberExpulsion", new TeamParameter { TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamId,
        Uid = _teamMember.Uid })
      .SelectMany(_ => ObservableAPI.GetApiAsync<TeamDto>("api/TeamApi/Get"))
      .Subscribe(OnSuccessEject,
        ex => ApiUtil.OnFail(ex, Eject))
      .AddTo(this);
  }

  /// <summary>
  /// 除名時イベント
  /// </summary>
  private void OnSuccessEject(TeamDto data)
  {
    // The nickname is read here before Init clears _teamMember, so this order matters. The
    // refreshed team then drives SetSubMenu. For example, ejecting from a two-member team leaves
    // one member, which shows the notice text and hides all three buttons.
    NoticeManager.Instance.CreateNoticeShort("除名完了",
      string.Join(Environment.NewLine,
        $"<color=yellow>{_teamMember.Nickname}</color>さんを",
        "チームから除名しました。"),
      "OK");

    // Global更新
    SingletonMonoBehaviour<GlobalObject>.Instance.Team = data;

    // サブメニュー制御
    UITeamMemberManager.Instance.SetSubMenu(data.TeamMembers);

    // 初期化
    Init();
  }

  /// <summary>
  /// 初期化
  /// </summary>
  private void Init()
  {
    // This resets the slot to its empty state. Set uses it for null data, and OnSuccessEject uses
    // it after removing a member.
    SwitchPanel(false);
    Button.interactable = Button.enabled = false;
    _teamMember = null;
  }

  /// <summary>
  /// パネルの切り替え
  /// </summary>
  private void SwitchPanel(bool isExist)
  {
    // Exactly one of the two panels is active at any time.
    ExistPanel.SetActive(isExist);
    NotExistPanel.SetActive(!isExist);
  }
}
