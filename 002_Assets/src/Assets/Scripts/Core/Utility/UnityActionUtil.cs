/*
 * Coroutine helpers that call a UnityAction once a condition holds or a delay has passed. The
 * returned enumerators yield Unity wait instructions, so they run as coroutines.
 */
#pragma warning disable 618
#pragma warning disable 612
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Utility
{
    public static class UnityActionUtil
    {
        public static IEnumerator Wait(
          System.Func<bool> completePredicate,
          UnityAction complete,
          float delaySeconds = 0.0f)
        {
            if (completePredicate == null || complete == null)
            {
                yield break;
            }
            // The predicate is checked once per frame, and also before the first yield, so an
            // already-true condition waits no frame.
            while (!completePredicate())
            {
                yield return null;
            }
            if (delaySeconds > 0.0f)
            {
                yield return new WaitForSeconds(delaySeconds);
            }
            complete();
        }


        public static IEnumerator Wait(float delaySeconds, UnityAction complete)
        {
            if (delaySeconds > 0.0f)
            {
                yield return new WaitForSeconds(delaySeconds);
            }
            complete();
        }
    }
}
