using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// エディタだけで有効なログ出力など
    /// </summary>
    public static class EditorOnly
    {
        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        [Conditional("UNITY_EDITOR")]
        public static void Log(object message)
        {
            // Conditional removes each call from the calling code when UNITY_EDITOR is not
            // defined, so argument expressions are not evaluated in player builds either. Keep
            // side effects out of message arguments. The class sits in the UnityEngine namespace,
            // so any file with using UnityEngine can call it without another import.
            Debug.Log(message);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        [Conditional("UNITY_EDITOR")]
        public static void Log(object message, Object context)
        {
            // context only selects the object highlighted when the console entry is clicked.
            Debug.Log(message, context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogFormat(string format, params object[] args)
        {
			// Formatting happens before Debug.Log, so a bad format string or too few args throws
			// FormatException in the editor instead of logging.
			Debug.Log(string.Format(format, args));
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="context"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogFormat(Object context, string format, params object[] args)
        {
			// Same formatting as LogFormat, and the same FormatException rule.
			Debug.Log(string.Format(format, args), context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogWarning(object message)
        {
			Debug.LogWarning(message);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogWarning(object message, Object context)
        {
			Debug.LogWarning(message, context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogWarningFormat(string format, params object[] args)
        {
			// Formatted before logging; a mismatched format throws rather than warning.
			Debug.LogWarning(string.Format(format, args));
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="context"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
			Debug.LogWarning(string.Format(format, args), context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogError(object message)
        {
			Debug.LogError(message);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="context"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogError(object message, Object context)
        {
			Debug.LogError(message, context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogErrorFormat(string format, params object[] args)
        {
			// Formatted before logging; a mismatched format throws rather than logging the error.
			Debug.LogError(string.Format(format, args));
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="context"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
			Debug.LogError(string.Format(format, args), context);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="exception"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogException(System.Exception exception)
        {
            // Only logs the exception with its stack trace. Nothing is rethrown, so execution
            // continues past the call.
            Debug.LogException(exception);
        }

        /// <summary>
        /// エディタだけで有効なログ出力
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="context"></param>
        [Conditional("UNITY_EDITOR")]
        public static void LogException(System.Exception exception, Object context)
        {
            Debug.LogException(exception, context);
        }
    }
}
