/*
 * Plays the opening music, waits for the animator to leave its Opening state, pauses one second,
 * fades the music out, then sets IsFinishedOpening to true for subscribers.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;

public class OpeningController : MonoBehaviour
{
    public ReactiveProperty<bool> IsFinishedOpening = new ReactiveProperty<bool>(false);

    private IEnumerator Start()
    {
        BgmController.Play(BGM.オープニング);

        var animator = GetComponent<Animator>();

        // If layer 0 is not in the Opening state on the first frame, this loop exits at once.
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Opening"))
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

        yield return StartCoroutine(SingletonMonoBehaviour<BgmController>.Instance.FadeOut(3));

        IsFinishedOpening.Value = true;
    }
}
