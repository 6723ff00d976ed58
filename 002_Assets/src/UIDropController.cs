/*
 * Plays or hides the drop result through one animator bool, turning it on 0.1 seconds after OnShow
 * and off at once in OnHide.
 */
using UnityEngine;

public class UIDropController : MonoBehaviour
{
    public Animator SelfAnimator;

    /// <summary>
    /// ドロップリザルト描画開始
    /// </summary>
    private void Move()
    {
        SelfAnimator.SetBool("IsDrop", true);
    }

    /// <summary>
    /// ドロップリザルト表示
    /// </summary>
    public void OnShow()
    {
        // Invoke looks up Move by name, so renaming Move stops the show without a compile error.
        // An OnHide within the 0.1 seconds is overridden when Move fires.
        Invoke("Move", 0.1f);
    }

    /// <summary>
    /// ドロップリザルト非表示
    /// </summary>
    public void OnHide()
    {
        SelfAnimator.SetBool("IsDrop", false);
    }
}
