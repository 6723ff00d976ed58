/*
 * Twelve byte-sized codes, 1 to 12, where each odd Success member is followed by an even Receive
 * member.
 */
namespace Assets.Scripts.Components.TradeSceneName.PhotonVersion
{
    internal enum TradePhotonEventCode : byte
    {
        SetTradeItemSuccess = 1,
        ReceiveSetTradeItem = 2,
        ApplyTradeSuccess = 3,
        ReceiveApplyTrade = 4,
        ChangeTradeItemSuccess = 5,
        ReceiveChangeTradeItem = 6,
        CompleteTradeSuccess = 7,
        ReceiveCompleteTrade = 8,
        /// <summary>
        /// EjectUserSuccess is 9 here but 3 in the team codes.
        /// </summary>
        EjectUserSuccess = 9,
        ReceiveEjectUser = 10,
        CancelSuccess = 11,
        ReceiveCancel = 12,
    }
}
