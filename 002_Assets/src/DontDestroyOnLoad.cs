/*
 * Keeps the game object this is attached to alive across scene loads, starting from Start.
 */
using UnityEngine;

/// <summary>
/// このオブジェクトを壊さない
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
