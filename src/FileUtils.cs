/*
 * Reads and writes text and binary files under a base folder plus an optional subfolder, and reads
 * text lines from a URL. Each three-part method builds its path as cPath1(appDataPath) +
 * cPath(path) + file, so the folder arguments may come with or without surrounding separators.
 * Several methods report failure as a null result or ignore it, while WriteAllBytes, ReadAllBytes
 * and GetDirectories let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
public class FileUtils
{
   
	/// <summary>
	/// Blank lines are dropped; a response with no non-blank lines, or any failure while opening or
	/// reading, gives null instead of an exception.
	/// </summary>
	public static string[] readWebFileLines(string url)
	{
		if (Context.debugFlag)
		{
			Debug.Log("readWebFileLines: "+url);
		}

		try
		{
			List<string> list = new List<string>();

			using WebClient request = new WebClient();


			Stream webf = request.OpenRead(url);
		
			using StreamReader r = new StreamReader(webf);

			string line;
			while ((line = r.ReadLine()) != null)
			{
				if (line.Length>0)
				{
					list.Add(line);
				}
	
			}
		
			r.Dispose();

			if (list.Count==0)
			{
				if (Context.debugFlag)
				{
					Debug.Log("readWebFileLines returns null");
				}

				return null;
				
			}

			string[] sa = list.ToArray();

			if (Context.debugFlag)
			{
				Debug.Log("readWebFileLines returns lines #="+sa.Length);
			}
			return sa;


		}
		catch(Exception e)
		{
	
			if (Context.debugFlag)
			{
				Debug.Log("readWebFDileLines error: "+e.Message);
			}
			return null;
	
		}


	}

	/// <summary>
	/// Unlike readWebFileLines, this keeps blank lines; it returns null when the file cannot be
	/// opened or has no lines at all.
	/// </summary>
	public static string[] ReadAllLines(string appDataPath, string path, string file)
	{
		string fileName = cPath1(appDataPath)+cPath(path)+file;

		StreamReader r = createStreamReader(appDataPath,path, file);
		if (r==null)
		{
			return null;
		}
	
		List<string> list = new List<string>();

		string line = null;
		while ((line = r.ReadLine()) != null)
		{
			list.Add(line);
		}
		r.Close();

		if (list.Count==0)
		{
			return null;
		}

		string[] sa = new string[list.Count];

		for (int i=0 ;i<list.Count; i++)
		{
	
			sa[i] = list[i];
		}
	
		return sa;


	}

	public static void WriteAllLines(string appDataPath, string path, string file, string[] lines)
	{

		string fileName = string.Empty;

		try
		{
	
			// default(string[]) is null, so a null array writes nothing; write failures are logged
			// and swallowed.
			if (lines == default(string[]))
			{
				return;
			}

			string n = cPath1(appDataPath)+cPath(path)+file;  
			fileName = n;

			try
			{
				System.IO.File.WriteAllLines(n, lines);
			}
			catch (Exception e)
			{
				Debug.Log("write exception "+e.ToString());
			}

		}
		catch (System.Exception)
		{
	
		}
	}
	/// <summary>
	/// Trims at most one trailing "/" and then one trailing "\", then one leading "/" and then one
	/// leading "\", and appends "/". For example, "\data/" becomes "data/", while null or empty
	/// gives "" so the file sits straight under the base folder.
	/// </summary>
	public static string cPath(string path)
	{

		if (path==null)
		{
			return string.Empty;
		}

		if (path==string.Empty)
		{
			return string.Empty;
			
		}
		if (path.EndsWith("/"))
		{
			path = path.Substring(0, path.Length-1);
		}
		if (path.EndsWith("\\"))
		{
			path = path.Substring(0, path.Length-1);
		}

		if (path.StartsWith("/"))
		{	
			path = path.Substring(1);
		}
		if (path.StartsWith("\\"))
		{	
			path = path.Substring(1);
		}	

		return path+"/";
	}
	
	/// <summary>
	/// Same trailing trim as cPath, but a leading separator is kept so an absolute base stays
	/// absolute; cPath1("C:\app\") + cPath("/levels") + "a.txt" gives "C:\app/levels/a.txt".
	/// </summary>
	public static string cPath1(string path)
	{
		if (path==null)
		{
			return string.Empty;
		}
		if (path==string.Empty)
		{
			return string.Empty;
			
		}
		if (path.EndsWith("/"))
		{
			path = path.Substring(0, path.Length-1);
		}
		if (path.EndsWith("\\"))
		{
			path = path.Substring(0, path.Length-1);
		}

		return path+"/";
	}


	public static string getStoredFileName(string appDataPath, string path, string file)
	{
		return FileUtils.cPath1(appDataPath)+FileUtils.cPath(path)+file;
	}
	public static void WriteAllBytes(string appDataPath, string path, string file, byte[] bytes)
	{
		string fileName = FileUtils.cPath1(appDataPath)+FileUtils.cPath(path)+file; 

		// FileMode.CreateNew throws if the file already exists, so this never overwrites;
		// exceptions are not caught here.
		FileStream f = new FileStream(fileName, FileMode.CreateNew);

		f.Write(bytes, 0,bytes.Length);
		
		f.Close();	
						
	}




	/// <summary>
	/// Takes a complete path, not the three-part form.
	/// </summary>
	public static byte[] ReadAllBytes(string name)
	{

		return System.IO.File.ReadAllBytes(name);
		
	}

	/// <summary>
	/// Returns null instead of throwing when the file cannot be opened; on success the caller owns
	/// the reader and must close it. The name is logged even when Context.debugFlag is off.
	/// </summary>
	public static StreamReader createStreamReader(string appDataPath, string path, string file)
	{
		string fileName = FileUtils.cPath1(appDataPath)+FileUtils.cPath(path)+file;  
		Debug.Log("createStreamReader fileName="+fileName);

		try
		{
			StreamReader r = new StreamReader(fileName);
			
			return r;
			
		}
		catch (System.Exception )
		{
			Debug.Log("createStreamReader failure, is null, fileName="+fileName);
			return null;
		}
	}

	public static string[] GetDirectories(string path)
	{
		return Directory.GetDirectories(path);
		
	}


	public static bool FileExists(string appDataPath, string path, string file)
	{
		string fileName = FileUtils.cPath1(appDataPath)+FileUtils.cPath(path)+file;  

		bool v = System.IO.File.Exists(fileName);

		return v;
	
	}
	public static void DeleteFile(string appDataPath, string path, string file)
	{
		string fileName = FileUtils.cPath1(appDataPath)+FileUtils.cPath(path)+file; 

		Debug.Log("DeleteFile "+fileName);
		// File.Delete does not throw for a missing file, and any other error is ignored.
		try
		{
			System.IO.File.Delete(fileName);
		}
		catch (Exception)
		{

		}
	}
	public static void DeleteDir(string appDataPath, string path)
	{
		string dName = FileUtils.cPath1(appDataPath)+FileUtils.cPath(path); 

		Debug.Log("DeleteDir "+dName);
		// Deletes recursively, contents included; a missing folder or any other error is ignored.
		try
		{
			Directory.Delete(dName, true);
		}
		catch (Exception)
		{
			
		}
		
	}

}
