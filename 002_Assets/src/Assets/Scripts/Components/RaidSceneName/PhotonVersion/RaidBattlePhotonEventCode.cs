/*
 * Four byte-sized codes, 6 and 8 to 10; 7 is unassigned.
 */
namespace Assets.Scripts.Components.RaidSceneName.PhotonVersion
{
    internal enum RaidBattlePhotonEventCode : byte
    {
        Stamp = 6,
        ExecuteSkill = 8,
        EnemyTurnResult = 9,
        AttackPoint = 10,
    }
}
