/*
 * Holds shared game settings and references behind get and set pairs, with modes and options kept
 * as floats. The WorldControl is a public field with no setter, so it is assigned directly and
 * getWorldControl only reads it.
 */
using UnityEngine;
public class GameContext
{

	private float gameMode = 0;
	private float controlSource = 0;
	private GameObject watObject;
	private SwipeControl swipeControl;
	public WorldControl wc;
	/// <summary>
	/// Starts at 1, while the other options start at 0.
	/// </summary>
	private float controlShowSticks = 1;

	public GameContext ()
	{
	}
	public float getGameMode()
	{
		return gameMode;
	}
	public void setGameMode(float f)
	{
		gameMode = f;
	}
	public void setControlSource(float f)
	{
		controlSource = f;
	}
	public float getControlSource()
	{
		return controlSource;
	}
	public void setControlShowSticks(float f)
	{
		controlShowSticks = f;
	}
	public float getControlShowStick()
	{
		return controlShowSticks;
	}
	public GameObject getWatObject()
	{
		return watObject;
	}
	public void setWatObject(GameObject f)
	{
		watObject = f;
	}
	public SwipeControl getSwipeControl()
	{
		return swipeControl;
	}
	public void setSwipeControl(SwipeControl f)
	{
		swipeControl = f;
	}
	public WorldControl getWorldControl()
	{
		return wc;
	}
}
