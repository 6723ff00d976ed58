/*
 * One shared logger, created once in a static field and reached through Instance. Debug passes
 * each message straight to UnityEngine.Debug.Log.
 */
namespace Assets.Scripts.Core.Logging
{
    /// <summary>
    /// アプリ内の動作ログ。Unity のログに出す
    /// </summary>
    public class SystemLogger
    {
        private static readonly SystemLogger instance = new SystemLogger();

        public static SystemLogger Instance
        {
            get { return instance; }
        }

        public void Debug(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
