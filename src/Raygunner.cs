using UnityEngine;

/// <summary>
/// Stand-in for the crash-report service, which is not rebuilt: it logs the report.
/// </summary>
public class Raygunner
{
	public void LogError( string message, string details )
	{
		Debug.LogError( message + "\n" + details );
	}
}
