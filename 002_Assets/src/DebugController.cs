/*
 * Toggles the game clock between paused and normal speed from a button.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {

    #region EditorMethod

    public void OnClickPauseButton()
    {
        Time.timeScale = (Mathf.Approximately(Time.timeScale, 0f) ? 1f : 0f);
    }

    #endregion
}
