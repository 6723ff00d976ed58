/*
 * Carries a gacha draw result across a scene load. OnSuccess creates a named GameObject that holds
 * this component, and Set stores the dto and chooses where the back button goes. Set also copies
 * the returned currencies and new characters into GlobalObject. The result scene is loaded after
 * that, and GetResultData finds the object again by name. Awake keeps the object alive through the
 * scene change.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Gacha;
using UnityEngine;
using UnityEngine.Events;

public class GachaResultData : SingletonMonoBehaviour<GachaResultData>
{
    [SerializeField]
    private const string ResultObjectName = "GachaResultObject";

    public GachaResultDto GachaResult { get; set; }
    public UnityAction BackAction { get; set; }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void Set(GachaResultDto data)
    {
        GachaResult = data;
        switch (data.GachaType)
        {
            case GachaType.FriendPoint:
            case GachaType.Diamond:
                // FriendPoint and Diamond draws return to GachaScene, and every other gacha type
                // returns to TeamBoxGachaScene.
                BackAction = () => GlobalNavigatorController.Instance.LoadScene("GachaScene");
                break;
            default:
                BackAction = () => GlobalNavigatorController.Instance.LoadScene("TeamBoxGachaScene");
                break;
        }

        GlobalObject.Instance.UserInfo.PaidDiamond = data.UserInfo.PaidDiamond;
        GlobalObject.Instance.UserInfo.FreeDiamond = data.UserInfo.FreeDiamond;
        GlobalObject.Instance.UserInfo.GachaPoint = data.UserInfo.GachaPoint;
        GlobalObject.Instance.UserInfo.Gold = data.UserInfo.Gold;
        GlobalObject.Instance.UserInfo.MaxDeckCost = data.UserInfo.MaxDeckCost;
        // Entries with Id 0 are dropped, and the rest are appended to the characters already
        // owned.
        GlobalObject.Instance.UserEquipCharacters = GlobalObject.Instance.UserEquipCharacters.Concat(data.GetUserEquipCharacters.Where(x => x.Id != 0)).ToArray();
    }

    public static void AddObject(GachaResultDto data)
    {
        // The fixed name lets GetResultData find this object with GameObject.Find after the scene
        // has changed.
        var controller = new GameObject(ResultObjectName, typeof(GachaResultData)).GetComponent<GachaResultData>();
        controller.Set(data);
    }

    public static GachaResultData GetResultData()
    {
        var obj = GameObject.Find(ResultObjectName);
        return obj != null ? obj.GetComponent<GachaResultData>() : new GachaResultData();
    }

    public static void OnSuccess(GachaResultDto data)
    {
        AddObject(data);
        GlobalNavigatorController.Instance.LoadScene("GachaResultScene");
    }
}
