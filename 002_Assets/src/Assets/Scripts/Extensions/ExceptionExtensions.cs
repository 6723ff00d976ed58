/*
 * Helpers for walking an exception's InnerException chain and for logging an exception through
 * Unity's Debug.LogException.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
    public static class ExceptionExtensions
    {
        public static Exception GetDeepestInnerException(this Exception exception)
        {
            // Goes down at most five levels, so a longer chain returns the fifth inner exception.
            var counter = 5;
            while (counter-- > 0 && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return exception;
        }

        /// <summary>
        /// 例外をログに出す
        /// </summary>
        public static void Log(this Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
