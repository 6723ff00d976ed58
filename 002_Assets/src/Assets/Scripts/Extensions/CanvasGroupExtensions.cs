/*
 * Shows or hides a UI CanvasGroup in one call by setting its alpha, interactable and
 * blocksRaycasts flags together; a null group is ignored, and each property is written only when
 * its value actually differs.
 */
namespace Assets.Scripts.Extensions {
    using System;
    using UnityEngine;

    public static class CanvasGroupExtensions {
        public static void Show(this CanvasGroup canvasGroup) {
            if (canvasGroup == null) { return; }
            // Alpha is a float, so it is compared with a 0.001 tolerance: an alpha of 0.9995
            // counts as already shown and is left untouched.
            if (Math.Abs(canvasGroup.alpha - 1f) > 0.001) { canvasGroup.alpha = 1f; }
            if (canvasGroup.interactable == false) { canvasGroup.interactable = true; }
            if (canvasGroup.blocksRaycasts == false) { canvasGroup.blocksRaycasts = true; }
        }

        public static void Hide(this CanvasGroup canvasGroup) {
            if (canvasGroup == null) { return; }
            if (Math.Abs(canvasGroup.alpha) > 0.001) { canvasGroup.alpha = 0f; }
            if (canvasGroup.interactable == true) { canvasGroup.interactable = false; }
            if (canvasGroup.blocksRaycasts == true) { canvasGroup.blocksRaycasts = false; }
        }
    }
}
