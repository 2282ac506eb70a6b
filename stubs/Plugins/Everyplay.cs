/*
 * Stand-in for the Everyplay gameplay-recording plug-in, as LevelMenu.cs and Recorder1.cs call
 * it. Nothing is recorded or shared; each call is logged.
 */
using UnityEngine;

public class Everyplay
{
	public static void StartRecording ()
	{
		Debug.Log ("Everyplay stand-in: StartRecording");
	}

	public static void StopRecording ()
	{
		Debug.Log ("Everyplay stand-in: StopRecording");
	}

	public static void SetMetadata (string key, string value)
	{
		Debug.Log ("Everyplay stand-in: SetMetadata " + key + "=" + value);
	}

	public static void ShowSharingModal ()
	{
		Debug.Log ("Everyplay stand-in: ShowSharingModal");
	}

	public static void ShowWithPath (string path)
	{
		Debug.Log ("Everyplay stand-in: ShowWithPath " + path);
	}
}
