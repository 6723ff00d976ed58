/// <summary>Describes how many updates are sent for a PhotonView's Observed component - if any.</summary>
/// <remarks>An alternative to setting this via the editor, is to set the value in PhotonView.synchronization.</remarks>
public enum ViewSynchronization
{
	/// <summary>No serialization (turned off).</summary>
	Off,
	/// <summary>Turns serialization on, using delta compression (DC), also known as "Send On Change".</summary>
	ReliableDeltaCompressed,
	/// <summary>Turns serialization on, sending all the time.</summary>
	Unreliable,
	/// <summary>Turns on serialization, attempting to send only on change.</summary>
	UnreliableOnChange
}
