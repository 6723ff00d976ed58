///<summary>Defines the log levels supported by PUN.</summary>
///<remarks>
/// Set the PhotonNetwork.logLevel to any of these.
/// Less than Informational will not show common warnings.
///
/// This might mask some issues, but can make it easier to find actual errors among the log messages.
/// </remarks>
public enum PhotonLogLevel
{
	/// <summary>Show only errors. Not recommended.</summary>
	ErrorsOnly,

	/// <summary>Logs some of the workflow, calls and results.</summary>
	Informational,

	/// <summary>Every available log call gets into the console/log. Only use for debugging.</summary>
	Full,
}
