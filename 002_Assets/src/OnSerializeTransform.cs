/// <summary>Blends three transform elements together on Synchronization. Position, Rotation and Scale can each be set to serialize and apply differently.</summary>
public enum OnSerializeTransform
{
	/// <summary>Serializes position, but not rotation and scale.</summary>
	OnlyPosition = 0,
	/// <summary>Serializes rotation, but not position and scale.</summary>
	OnlyRotation = 1,
	/// <summary>Serializes scale, but not position and scale.</summary>
	OnlyScale = 2,
	/// <summary>Serializes position and rotation.</summary>
	PositionAndRotation = 3,
	/// <summary>Serializes position, rotation and scale.</summary>
	All = 4
}
