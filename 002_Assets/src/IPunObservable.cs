using UnityEngine;


/// <summary>
/// defines the <b>PhotonStream</b> and <b>PhotonMessageInfo</b> for a separate
/// interface implementation which is used by <see cref="PhotonView.ObservedComponents"/> to enabled easy state synchronization.
/// </summary>
public interface IPunObservable
{
	/// <summary>
	/// Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.
	/// This method will be called in scripts that are assigned as Observed component for a PhotonView.
	/// PhotonNetwork.sendInterval defines how often this method gets called.
	///
	/// <para>
	/// See PhotonStream.isWriting property:
	///
	/// public float Health = -1;
	/// void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	/// {
	///     if (stream.isWriting)
	///     {
	///         // We own this player: send the others our data
	///         stream.SendNext((int)this.health);
	///     }
	///     else
	///     {
	///         // Network player, receive data
	///         this.Health = (int)stream.ReceiveNext();
	///     }
	/// }
	/// </para>
	///
	/// <para>
	/// Unity serializes your script as a Component, without exposing the actual type.
	/// You have to implement this method as stated. If that is not feasible, make your own implementation
	/// of PhotonView.inst, which can serialize the methods you want.
	/// </para>
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
