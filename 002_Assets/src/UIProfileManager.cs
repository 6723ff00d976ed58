/*
 * On start, creates the profile prefab under the main canvas, keeping its local layout. It then
 * passes ProfileTargetUid from the GlobalObject singleton to its ProfilePrefabController.
 */
using Assets.Scripts.Components.Common;
using UnityEngine;

public class UIProfileManager : SingletonMonoBehaviour<UIProfileManager>
{
    public GameObject MainCanvas;
    public GameObject ProfilePrefab;

    void Start()
    {
        var profile = Instantiate(ProfilePrefab);
        profile.transform.SetParent(MainCanvas.transform, false);
        var profileControl = profile.GetComponent<ProfilePrefabController>();
        profileControl.Set(SingletonMonoBehaviour<GlobalObject>.Instance.ProfileTargetUid);
    }
}
