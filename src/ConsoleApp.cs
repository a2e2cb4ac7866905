/*
 * Static wrappers that forward log, warning and error messages to Unity's Debug console.
 */
using UnityEngine;

public class ConsoleApp : MonoBehaviour
{	
	public static void Log(object logObject)
	{
		Debug.Log(logObject);
	}

	public static void LogWarning(object logObject)
	{
		Debug.LogWarning(logObject);
	}

	public static void LogError(object logObject)
	{
		Debug.LogError(logObject);
	}
}
