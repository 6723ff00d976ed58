/*
 * Shows the opening balloon message for the user's current tutorial stage and starts two identical
 * background wave animations 1.5 seconds apart. Unity runs the IEnumerator Start as a coroutine,
 * so the delay does not block the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStartPrefabController : MonoBehaviour
{
    public CanvasGroup CurrentCanvasGroup;

    public Text BalloonText;

    public WaveAnimationController Background01Wave;

    public WaveAnimationController Background02Wave;

    private IEnumerator Start()
    {
        // Only the Gacha and End states set a message. Any other state leaves BalloonText as it
        // was in the prefab.
        switch (SingletonMonoBehaviour<GlobalObject>.Instance.TutorialUser.TutorialStatus)
        {
            case TutorialState.Gacha:
                BalloonText.text = string.Join(Environment.NewLine,
                    new List<string>
                    {
                        "その他の機能のチュートリアルを開始するぞ",
                        "音声ガイダンスで進行するから、",
                        "音声をONにしてほしい。"
                    });
                break;


            case TutorialState.End:
                BalloonText.text = string.Join(Environment.NewLine,
                    new List<string>
                    {
                        "レイドバトルのチュートリアルを開始するぞ",
                        "音声ガイダンスで進行するから、",
                        "音声をONにしてほしい。"
                    });
                break;
        }

        // Both waves get the same parameters, so the only difference between them is the start
        // delay below.
        Background01Wave.Set(new Vector2(0, 0), new Vector2(1536, 1536), new Color32(90, 90, 90, 255), new Color32(120, 120, 120, 0));

        Background02Wave.Set(new Vector2(0, 0), new Vector2(1536, 1536), new Color32(90, 90, 90, 255), new Color32(120, 120, 120, 0));

        StartCoroutine(Background01Wave.StartAnimation());

        // The second wave starts 1.5 seconds after the first, which gives the staggered look.
        yield return new WaitForSeconds(1.5f);

        StartCoroutine(Background02Wave.StartAnimation());
    }
}
