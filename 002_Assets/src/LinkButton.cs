using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遷移処理
/// </summary>
[RequireComponent(typeof(Button))]
public class LinkButton : MonoBehaviour
{
    public string LoadTargetScene;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().OnClickResistOverlapAction(() =>
        {
            // Clicks are ignored for 2 s after one fires, so a double tap cannot queue two scene
            // loads.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(LoadTargetScene, 0.2f, null);
        }, 2f);
    }
}
