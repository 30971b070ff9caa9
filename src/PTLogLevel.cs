using UnityEngine;

/// <summary>
/// Identifier for each type of log message
/// </summary>
public enum PTLogLevel
{
	/// <summary>A bog standard information message</summary>
	Info,

	/// <summary>A newsworthy item, taking precedence over normal information messages</summary>
	ImportantInfo,

	/// <summary>Something odd happened, but can (probably) continue</summary>
	Warning,

	/// <summary>Something bad, but probably not fatal happened.</summary>
	Error
};
