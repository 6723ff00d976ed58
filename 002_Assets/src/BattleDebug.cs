/*
 * Empty MonoBehaviour: it declares no fields and no behaviour.
 */
using Assets.Scripts.Core.Battle.BattleCore;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

public class BattleDebug : MonoBehaviour
{
    
}
