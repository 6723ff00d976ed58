/*
 * Hands the raid order display to a motion object. Start waits until the battle data holder exists
 * and the battle manager has its activator. It then builds the motion through the activator,
 * passing this controller, and initializes it. CreateUiOrder forwards a user's id and point total
 * to the motion.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

public class UIRaidOrderController : MonoBehaviour
{
    public List<UIRaidOrderPrefabController> PrefabControllers;

    private UIRaidOrderMotion UiRaidOrderMotion { get; set; }

	private IEnumerator Start()
	{
			while (!SingletonMonoBehaviour<BattleDataHolder>.Exists || !SingletonMonoBehaviour<BattleManager>.Exists || SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator == null)
			{
				yield return null;
			}

			UiRaidOrderMotion = (UIRaidOrderMotion)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIRaidOrderMotion, new object[] { this });
			UiRaidOrderMotion.Initialize();

	}

	public void CreateUiOrder(int userId, int nowTotalPoint)
	{
		// Calls made before Start has built the motion are dropped.
		if (UiRaidOrderMotion == null) return;

		UiRaidOrderMotion.SetData(userId, nowTotalPoint);
		UiRaidOrderMotion.CreateUiOrder();
	}
}
