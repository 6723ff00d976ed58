/*
 * Fills one chat row for a message the local player sent, writing its time and text into child
 * Text components chosen by object name, and unlike the other-speaker row it shows no icon or
 * nickname.
 */
using Burst.Shared.Dto.TalkList;
using UnityEngine;

public class SelfSpeechPrefabController : MonoBehaviour
{
    public void SetMessage(TalkListSpeechDto speech)
    {
        //Text
        var textList = GetComponentsInChildren<UnityEngine.UI.Text>();
        foreach (var currentText in textList )
        {
            switch (currentText.name)
            {
                case "SpeechTimeText":
                    currentText.text = speech.SpeechTime.ToString(System.DateTime.Today == speech.SpeechTime.Date ? "HH:mm" : "M/d");
                    break;
                case "MessageText":
                    currentText.text = speech.SpeechText;
                    break;
            }
        }
    }
}
