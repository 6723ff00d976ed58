/*
 * Lets the player choose how to recruit members. The choices are an open nearby room, a nearby
 * room locked by a pass code entered in a popup, or a LINE message carrying an invitation. The
 * back action first closes the pass-code popup if it is showing, then asks the manager to go back.
 */
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using System.Text;

public class MultiRecruitTypeSelectController : AbstractQuestSelectController
{
    /// <summary>
    /// The escaped message text is appended to this LINE scheme prefix to form the link.
    /// </summary>
    const string LineUrl = "line://msg/text/";
    
    public Button VicinityRecruit;
    
    public Button VicinityLockRecruit;

    public Button LineRecruit;

    public InputPopupController InputPopupController;

    public override string Title
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty); }
    }

    public override string SubTitle
    {
        get { return "募集方式選択"; }
    }

    protected override Voice? PlayVoice
    {
        // The voice prompt for this screen asks the player to choose a recruitment method.
        get { return Voice.募集方法を選択して下さい; }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectDeckSelect;
        }
    }

    public override UnityAction BackButtonAction
    {
        get
        {
            return () =>
            {
                // 鍵付き募集のポップアップが表示中であれば閉じる。
                if (SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPopupController.gameObject.activeSelf)
                {
                    SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPopupController.Close();
                }
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
            };
        }
    }

    void Awake()
    {
        // A null pass code means an open nearby recruitment.
        VicinityRecruit.OnClickResistOverlapAction(() => { SingletonMonoBehaviour<QuestSelectManager>.Instance.OnRecruit(null); });

        VicinityLockRecruit.OnClickResistOverlapAction(OnClickVicinityLockRecruit);


        LineRecruit.OnClickResistOverlapAction(() =>
        {
            // A fixed invitation message containing the selected quest's name is URL-escaped as
            // UTF-8, and Application.OpenURL hands the link to the platform.
            var url = LineUrl + WWW.EscapeURL(
                    string.Format("ワールドギミックでマルチしない？\n「{0}」\n\n↑このURLをタップすると、タップした人達同士で一緒にマルチプレイができるよ！\n\nDalmemex Inc.「ワールドギミック」", SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuest.Name),
                        Encoding.UTF8);
            Application.OpenURL(url);
        });
    }

    void OnClickVicinityLockRecruit()
    {
        // Disposes PlayingVoice before the pass-code input is shown.
        PlayingVoice.Dispose();
        SingletonMonoBehaviour<QuestSelectManager>.Instance.OnShowMultiRecruitInputPassCode();
    }
}
