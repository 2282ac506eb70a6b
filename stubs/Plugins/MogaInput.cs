/*
 * Stand-in for the MOGA gamepad plug-in for Android (MogaInput, AndroidMogaAxis,
 * AndroidMogaConnectionState), as Controller.cs calls it. There is no MOGA device here: the
 * controller is never connected and its axes read 0.
 */

public enum AndroidMogaAxis
{
	X = 0,
	Y = 1,
	Z = 11,
	RZ = 14
}

public enum AndroidMogaConnectionState
{
	STATE_DISCONNECTED = 0,
	STATE_CONNECTED = 1
}

public class MogaInput
{
	public static void RegisterInputAxis (string name, int axis)
	{
	}

	public static AndroidMogaConnectionState GetControllerState ()
	{
		return AndroidMogaConnectionState.STATE_DISCONNECTED;
	}

	public static float GetAxis (string name)
	{
		return 0;
	}
}
