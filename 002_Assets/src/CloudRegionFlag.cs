/// <summary>Bitmask enumeration for Cloud Regions to enable or disable them for the best-region ping evaluation.</summary>
/// <remarks>Defined as Flags enum so the values can be mixed via bit-operations.</remarks>
[System.Flags]
public enum CloudRegionFlag
{
	/// <summary>Bit for Cloud Region EU.</summary>
	eu = 1 << 0,

	/// <summary>Bit for Cloud Region US.</summary>
	us = 1 << 1,

	/// <summary>Bit for Cloud Region ASIA.</summary>
	asia = 1 << 2,

	/// <summary>Bit for Cloud Region JP.</summary>
	jp = 1 << 3,

	/// <summary>Bit for Cloud Region AU.</summary>
	au = 1 << 4
}
