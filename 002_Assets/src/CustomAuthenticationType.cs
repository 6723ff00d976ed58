/// <summary>Options for the authentication modes to use with the custom authentication service. Steam, Facebook or an own mechanism.</summary>
public enum CustomAuthenticationType : byte
{
	/// <summary>This is the default type of authentication used by Photon libraries.</summary>
	Custom,

	/// <summary>To use Steam authentication, make sure you enable Custom Authentication in the Dashboard for your chosen AppId, then setup the Photon Custom Authentication for Steam.</summary>
	Steam = 1,

	/// <summary>To use Facebook authentication, make sure you enable Custom Authentication in the Dashboard for your chosen AppId, then setup the Photon Custom Authentication for Facebook.</summary>
	Facebook = 2,

	/// <summary>No specific auth mode is provided by PUN but you can make custom calls.</summary>
	None = byte.MaxValue,
}
