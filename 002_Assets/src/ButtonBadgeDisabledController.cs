/*
 * When the animator enters the attached state, destroys every child GameObject that is named
 * BadgeIcon and carries an Image, removing any badge icons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBadgeDisabledController : StateMachineBehaviour {
    private const string BadgeIconGameObjectName = "BadgeIcon";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        foreach (var image in animator.gameObject.GetComponentsInChildren<Image>().Where(image => image.gameObject.name == BadgeIconGameObjectName)) {
            Destroy(image.gameObject);
        }
    }
}
