/// <summary>Serializes the rigidbody-components you assign.</summary>
/// <remarks>
/// Write OnlyVelocity to only serialize the speed and turn-speed.
/// Write OnlyAngularVelocity to only serialize the turn-speed.
/// </remarks>
public enum OnSerializeRigidBody
{
	/// <summary>Only serialize the speed and motion-velocity, not the turn-speed.</summary>
	OnlyVelocity,
	/// <summary>Only serialize the turn-speed and motion-velocity.</summary>
	OnlyAngularVelocity,
	/// <summary>Serialize the speed and turn-speed of a body.</summary>
	All,
}
