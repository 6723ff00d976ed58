/*
 * Shows one player slot that works either as a recruit target or as a search result. Start fixes
 * the mode by checking whether a UITeamRecruitManager instance exists, then wires a throttled
 * click that opens a confirmation dialog. Set stores the player, switches between the detail panel
 * and the searching panel, and fills the name and leader icon once the icon exists. In search
 * mode, Request joins the Photon room named after the player's Uid. OnSuccessAccept marks the room
 * leave as managed before raising the apply event.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チーム情報
/// </summary>
public partial class TeamUserPrefabController : MonoBehaviour
{
  /// <summary>
  /// ボタンの機能
  /// </summary>
  private enum Mode
  {
    /// <summary>
    /// 募集
    /// </summary>
    Recruit,

    /// <summary>
    /// 探索
    /// </summary>
    Search,
  }

  public Button Button;

  public GameObject DetailPanel;

  public Transform CharacterIconParent;

  public GameObject CharacterIconPrefab;

  public Text PlayerNameText;

  public GameObject LookingPanel;

  public GameObject LoadingImagePrefab;

  public GameObject StatusImage;

  /// <summary>
  /// ユーザー情報
  /// </summary>
  private TeamPhotonPlayerProperties _user;

  /// <summary>
  /// TeamPhotonRoom
  /// </summary>
  private TeamPhotonRoom _room;

  /// <summary>
  /// キャラクターアイコン
  /// </summary>
  private CharacterIconController _characterIconController;

  /// <summary>
  /// メソッド開始時の設定
  /// </summary>
  private void Start()
  {
    // The icon is created here, and Set waits for it.
    var obj = Instantiate(CharacterIconPrefab);
    obj.transform.SetParent(CharacterIconParent, false);
    _characterIconController = obj.GetComponent<CharacterIconController>();

    // The mode is captured once, when Start runs. Recruit applies only if the recruit manager
    // singleton is present; otherwise the mode is Search.
    var currentMode = UITeamRecruitManager.Instance != null
      ? Mode.Recruit
      : Mode.Search;

    // 連続クリックしないように制御する
    Button.OnClickResistOverlapAction(() =>
    {
      // _user is read when the click happens, so the dialog shows whichever player Set stored
      // last.
      switch (currentMode)
      {
        // 承認するかダイアログ表示
        case Mode.Recruit:
          // The confirm button runs Accept. No callback is given for cancel.
          NoticeManager.Instance.CreateNoticeShort("チームメンバー追加",
            string.Join(System.Environment.NewLine,
              $"<color=yellow>{_user.Nickname}</color>さんを",
              "チームメンバーとして承認します。",
              "よろしいですか？"),
            "承認する", Accept,
            "キャンセル");
          break;
        // チームに参加申請を出すかダイアログ表示
        case Mode.Search:
          // The confirm button runs Request, which joins this player's room.
          NoticeManager.Instance.CreateNoticeShort("チーム加入申請",
            string.Join(System.Environment.NewLine,
              $"<color=yellow>{_user.Nickname}</color>さんの",
              "チームに加入申請を送ります。",
              "よろしいですか？"),
            "加入申請", Request,
            "キャンセル");
          break;
      }
    }, 2f);
  }

  /// <summary>
  /// パネルにセットする
  /// </summary>
  /// <param name="data"></param>
  /// <returns></returns>
  public IEnumerator Set(TeamPhotonPlayerProperties data, bool isButtonEnabled)
  {
    // _user is stored before Init because Init chooses its panels from it. Null data shows the
    // searching state and stops there.
    _user = data;

    // 表示切替え
    Init(isButtonEnabled);

    // 非表示の場合、処理しない
    if (_user == null)
      yield break;

    // プレイヤー名
    PlayerNameText.text = _user.Nickname;

    // Set may run before Start, so it waits until the icon controller exists.
    while (_characterIconController == null)
      yield return null;

    // キャラアイコン
    _characterIconController.Set(_user.LeaderId, clicked: null, index: -1);
  }

  /// <summary>
  /// ボタンをクリックした時の処理
  /// </summary>
  private void Request()
  {
    // TeamPhotonRoom is looked up on the first request and cached for later calls.
    if (_room == null)
      _room = (TeamPhotonRoom)FindObjectOfType(typeof(TeamPhotonRoom));

    // The room name is the target player's Uid as a string, which is how applying reaches that
    // player's room.
    _room.JoinRoom(_user.Uid.ToString());
  }

  /// <summary>
  /// 承認成功時
  /// </summary>
  private static void OnSuccessAccept()
  {
    // This method is static and relies on the recruit manager singleton. The flag is set before
    // TeamPhotonEvents.Apply runs.
    UITeamRecruitManager.Instance.IsManagedLeaveRoom = true;
    TeamPhotonEvents.Apply();
  }

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="isButtonEnabled"></param>
  private void Init(bool isButtonEnabled)
  {
    // ボタン制御
    Button.enabled = isButtonEnabled;

    // ユーザー情報
    if (_user == null)
    {
      // 詳細
      DetailPanel.SetActive(false);
      // 探し中
      LookingPanel.SetActive(true);
      // The empty slot hides the details and status image and shows the searching panel with its
      // loading image.
      LoadingImagePrefab.SetActive(true);
      StatusImage.SetActive(false);
      return;
    }

    // 詳細
    DetailPanel.SetActive(true);
    // 探し中
    LookingPanel.SetActive(false);
    LoadingImagePrefab.SetActive(false);
    StatusImage.SetActive(true);
  }
}
