/*
 * Collects a team recruitment message. Start caps the input field at RecruitMessageMaxLength and
 * shows the length limit and how many days a post stays up. The button trims the text, rejects
 * emoji or empty input, and passes the rest to ExecuteRecruit. OnSuccess gives the manager the
 * same stored text and, after the notice is dismissed, moves to the candidate board.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

public partial class RecruitmentBoardInputController : MonoBehaviour
{
  public Text Text;
  public InputField InputField;
  public Button Button;
    
  /// <summary>
  /// Holds the trimmed text from the click until OnSuccess, so the message recorded on success is
  /// the one sent, even if the field changes in between.
  /// </summary>
  private string _inputed;

  private void Start()
  {
    Button.OnClickResistOverlapAction(() => {
      _inputed = InputField.text.Trim();
      // Emoji are checked before emptiness. Whitespace-only input becomes empty after Trim and is
      // rejected by the second check.
      if (_inputed.HasEmoji()) {
        NoticeManager.Instance.Error("絵文字は使えません。");
        return;
      }
      if (string.IsNullOrEmpty(_inputed)) {
        NoticeManager.Instance.Error("募集文が入力されていません。");
        return;
      }
      ExecuteRecruit(message: _inputed);
    });
    InputField.characterLimit = RecruitMessageMaxLength;
    Text.text                 = string.Join(Environment.NewLine,
                                            $"※最大{RecruitMessageMaxLength}文字",
                                            $"※募集は{RecruitAndRequestRetentionPeriod}日間掲載されます。");
  }

  private void OnSuccess() {
    RecruitmentBoardManager.Instance.OnSuccessRecruit(message: _inputed);
    NoticeManager.Instance.CreateNoticeShort(titleText: "募集完了",
                                             detailText: "チームメンバーを募集しました。",
                                             okButtonText: "OK",
                                             okButtonAction:
                                             () => RecruitmentBoardManager.Instance.SwitchToCandidateBoard());
  }
}
