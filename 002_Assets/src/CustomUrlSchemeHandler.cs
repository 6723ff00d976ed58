using UnityEngine;

/// <summary>
/// オリジナルURLスキームの処理
/// </summary>
public class CustomUrlSchemeHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
