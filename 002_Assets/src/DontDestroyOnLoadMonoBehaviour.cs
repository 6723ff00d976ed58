/*
 * Keeps this GameObject alive across scene loads once Start runs.
 */
using UnityEngine;

public class DontDestroyOnLoadMonoBehaviour : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
