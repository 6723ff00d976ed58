/*
 * Runs the full player data reset screen. Start wires the reset button to a two-step confirmation,
 * where the first dialog's OK opens ReConfirm and the second dialog's OK calls Execute, and then
 * reveals the scene. OnSuccess then sets a PlayerPrefs flag, clears GlobalObject and the scene
 * history, and loads TopScene.
 */
using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine.UI;

public partial class ResetPlayerManager : MonoBehaviour
{
    public Button ResetButton;

    IEnumerator Start()
    {
        // OnClickResistOverlapAction is used here as on the other buttons. Nothing is reset until
        // both dialogs have been accepted.
        ResetButton.OnClickResistOverlapAction(() =>
        {
            NoticeManager.Instance.CreateNoticeShort("初期化の確認",
                string.Join(Environment.NewLine, new string[] {
                    "購入したダイヤを含む、",
                    "全てのプレイデータを削除、初期化します。",
                    "この操作を行った場合、",
                    "元のデータに戻す事はできません。",
                    string.Empty,
                    "宜しければ「初期化する」ボタンを",
                    "タップしてください。"
                }),
                "初期化する",
                okButtonAction: () =>
                {
                    ReConfirm();
                },
                cancelButtonText: "キャンセル"
            );
        });

        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    private void ReConfirm()
    {
        NoticeManager.Instance.CreateNoticeShort("初期化の最終確認",
                string.Join(Environment.NewLine, new string[] {
                    "購入したダイヤを含む、",
                    "全てのプレイデータを削除、初期化します。",
                    "これによるダイヤの返還及び、",
                    "返金は行う事ができません。",
                    string.Empty,
                    "本当に宜しいですか？"
                }),
                "初期化する",
                okButtonAction: () =>
                {
                    Execute();
                },
                cancelButtonText: "キャンセル"
            );
    }
    /// <summary>
    /// This method is static, so it reaches shared state only through singletons and PlayerPrefs.
    /// The flag is written before the globals are reset and TopScene is loaded.
    /// </summary>
    private static void OnSuccess()
    {
        // Stores 1 under this fixed key. The value is read through the same key string.
        PlayerPrefs.SetInt("fbSP.RH%eEek@#6#", 1);
        SingletonMonoBehaviour<GlobalObject>.Instance.Reset();
        GlobalSceneHistory.Reset();
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");

    }
}
