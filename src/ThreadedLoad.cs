/*
 * Preloads content on a worker thread. setContext must supply the Context and path first;
 * ThreadFunction then calls preloadFiles and sets initState to 2 once it returns.
 */
using UnityEngine;

using PG = CalraTix.PreProcessorDirectives;

/// ThreadedJob derived class. 
public class ThreadedLoad : ThreadedJob {
	
	private Context ctx;
	private string apath=string.Empty;
	
	public void setContext(Context c, string p){
		ctx = c;
		apath = p;
	}
	
	protected override void OnStart ()
	{
	}
	
	/// <summary>
	/// Is Called from a different thread
	/// </summary>
	protected override void ThreadFunction ()
	{
		ctx.preloadFiles(apath);
        ctx.initState = 2;
    }
	
	protected override void OnFinish ()
	{
	}

	protected override void OnAbort ()
	{
	}
}
