/*
 * Eight byte-sized codes, 1 to 8, where each odd Success member is followed by an even Receive
 * member.
 */
namespace Assets.Scripts.Components.TeamSceneName.PhotonVersion
{
    internal enum TeamPhotonEventCode : byte
    {
        ApplySuccess = 1,
        ReceiveApply = 2,
        EjectUserSuccess = 3,
        ReceiveEjectUser = 4,
        CancelSuccess = 5,
        ReceiveCancel = 6,
        LeaveRecruiterSuccess = 7,
        ReceiveLeaveRecruiter = 8,
    }
}
