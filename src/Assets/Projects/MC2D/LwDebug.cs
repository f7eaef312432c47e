/*
 * Sends messages to Unity's console through one helper that picks Log, LogWarning, LogError or
 * LogException from a prefix string.
 */
using UnityEngine;
using System;

public class LwDebug {

	/// <summary>
	/// Any prefix other than null or one of the three names logs nothing.
	/// </summary>
	static void _Log(string prefix, object o) {
		if (prefix == null) 
			UnityEngine.Debug.Log(o);
		else if (prefix == "WARNING") 
			UnityEngine.Debug.LogWarning(o);
		else if (prefix == "ERROR") 
			UnityEngine.Debug.LogError(o);
		else if (prefix == "EXCEPTION") 
			UnityEngine.Debug.LogException(o as Exception);
	}
	
	public static void Log(object o) {
		_Log(null, o);
	}
	
	public static void LogWarning(object o) {
		_Log("WARNING", o);
	}

	public static void LogError(object o) {
		_Log("ERROR", o);
	}
	
	public static void LogException(Exception e) {
		_Log("EXCEPTION", e);
	}
	
	
}
