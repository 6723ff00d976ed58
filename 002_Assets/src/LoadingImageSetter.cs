using UnityEngine;

public class LoadingImageSetter : MonoBehaviour
{
    public GameObject LoadingImagesPrefab;

    // Start is called before the first frame update
    void Start()
    {
        var go = Instantiate(LoadingImagesPrefab);
        // false keeps the prefab's local layout rather than its world position.
        go.transform.SetParent(this.transform, false);
    }
}
