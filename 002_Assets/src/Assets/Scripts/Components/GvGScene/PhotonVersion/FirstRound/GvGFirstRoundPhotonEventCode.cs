namespace Assets.Scripts.Components.GvGScene.PhotonVersion.FirstRound
{
    /// <summary>
    /// 第１回戦のPhotonイベントコード
    /// </summary>
    internal enum GvGFirstRoundPhotonEventCode : byte
    {
        /// <summary>
        /// スタンプ
        /// </summary>
        Stamp = 6,
        
        /// <summary>
        /// スキル発動
        /// </summary>
        ExecuteSkill = 8,
        
        /// <summary>
        /// 敵のターン結果（HP & 状態異常など）
        /// </summary>
        EnemyTurnResult = 9,
        
        /// <summary>
        /// 攻撃時に貰ったポイント
        /// </summary>
        AttackPoint = 10,
        
    }
}
