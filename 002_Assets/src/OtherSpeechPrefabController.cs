/*
 * Fills one chat row for a message from another player. SetMessage spawns a character icon under
 * CharacterIconParent for the talk's leader character, then writes the nickname, time and message
 * into child Text components chosen by object name.
 */
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.TalkList;
using System;
using UnityEngine;

public class OtherSpeechPrefabController : MonoBehaviour
{
    public GameObject CharacterIconParent;
    public GameObject CharacterIconPrefab;

    public void SetMessage(TalkDto talk, TalkListSpeechDto speech)
    {
        // キャラ
        var characterIconObject = Instantiate(this.CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        characterIconObject.transform.SetParent(this.CharacterIconParent.transform, false);
        var characterController = characterIconObject.GetComponent<CharacterIconController>();
        characterController.Set(talk.LeaderCharacterId);

        // Text
        var textList = GetComponentsInChildren<UnityEngine.UI.Text>();
        foreach (var currentText in textList)
        {
            // Text objects with any other name are left as they are.
            switch (currentText.name)
            {
                case "PlayerNameText":
                    currentText.text = talk.Nickname;
                    break;
                case "SpeechTimeText":
                    // Messages from today show hour and minute on a 24-hour clock, and older ones
                    // show only month and day without leading zeros.
                    currentText.text = speech.SpeechTime.ToString(DateTime.Today == speech.SpeechTime.Date ? "HH:mm" : "M/d");
                    break;
                case "MessageText":
                    currentText.text = speech.SpeechText;
                    break;
            }
        }
    }
}
