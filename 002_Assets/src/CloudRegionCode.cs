/// <summary>Codes for the Photon Cloud Regions as used by the Name Server (for connect).</summary>
/// <remarks>
/// Each region uses a different name server address.
/// Set the region in the PhotonServerSettings or override PhotonNetwork.ConnectToRegion before you connect to the Photon Cloud.
/// These codes are used for ConnectToRegion and RegionHandler.
/// </remarks>
public enum CloudRegionCode
{
	/// <summary>Region code for Europe.</summary>
	eu,

	/// <summary>Region code for USA.</summary>
	us,

	/// <summary>Region code for Asia.</summary>
	asia,

	/// <summary>Region code for Japan.</summary>
	jp,

	/// <summary>Region code for Australia resp. Oceania.</summary>
	au = 5,
	/// <summary>Region code for Shared Clusters</summary>
	none = 4,
}
