/*
 * Handles model download, unpacking and AC3D loading, with a simple stopwatch: each step logs the
 * time since the previous step into a text buffer, which getLogData hands out and clears.
 * readWebFile streams a URL to a file. Unzip unpacks an archive into a folder after checking that
 * no entry resolves outside it. parseAC3D and loadModel parse and instantiate an AC3D model.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using UnityEngine;

using com.evnero.loaders.ac3d;
using ICSharpCode.SharpZipLib.Zip;

public class ModelLoader
{
            /// <summary>
            /// Tick counts from DateTime.Now: tm marks the start for getTotalTime, and tm1 marks
            /// the last lap for getDeltaTime.
            /// </summary>
            private long tm;
            private long tm1;

            private string lData= string.Empty;

	    // Use this for initialization
	    public ModelLoader () {

                   lData = string.Empty;

	           startTimer();
	    }

            public void startTimer()
            {
                   tm = System.DateTime.Now.Ticks;
                   tm1 = tm;
            }

            public float getDeltaTime()
            {
                   float t;

                   // Ticks are 100 ns, so dividing by 10,000,000 gives seconds: 25,000,000 ticks
                   // give 2.5. Each call resets the lap mark, so successive calls measure
                   // consecutive intervals.
                   t = (System.DateTime.Now.Ticks - tm1)/10000000.0f;
                   tm1 = System.DateTime.Now.Ticks;
                 
                   return t;
            }

            public float getTotalTime()
            {
                   float t;

                   // Also restarts both marks, so the next total and the next delta count from
                   // now.
                   t = (System.DateTime.Now.Ticks - tm) / 10000000.0f;
                   startTimer();
                   return t;
            }

            private void logData(string data)
            {
                   // Entries are space-separated, for example " parseAC3D=0.12 loadMdl=0.03".
                   lData = lData + " " + data;
            }

            public string getLogData()
            {
                 string ret = lData;
                 lData = string.Empty;
                 return ret;
            }

            public AC3DModel parseAC3D(string path, string acFileName)
            {            
                AC3DModel model = null;

                AC3DLoader l = new AC3DLoader();

                // The loader options are static fields set before each load, so every AC3DLoader
                // shares them.
                AC3DLoader.assetFlag = false;
                AC3DLoader.startPath = path;
                model = l.load(path + acFileName);

                logData("parseAC3D=" + getDeltaTime());

                return model;
            }

            public void loadModel(AC3DModel model)
            {
                GameObject go;
                go = model.createGameObject();

                logData("loadMdl=" + getDeltaTime());
            }

            public string DownloadAndUnzip(string url, string path)
            {
                        string ret = null;

                        try
                        {

                        }
                        catch (Exception )
                        {
                    
                        }

                        logData("DwnUnz=" + getDeltaTime());

                        return ret;
           }

	    public string DownloadAndUnzip1(Hashtable ht, string url, string path, string appID)
            {
                        string ret = null;

                        try
                        {

                        }
                        catch (Exception)
                        {
                    
                        }

                        logData("DwnUnz=" + getDeltaTime());

                        return ret;
           }

           public string[] Unzip(string path, string zipFileName)
           {
                        string[] retFile = null;

                        string outFolder = path;
                        string zipFile = zipFileName ;

                        // Every entry is checked before anything is written; a single escaping
                        // entry rejects the whole archive, and null is returned.
                        if (!entriesStayInside(outFolder, zipFile))
                        {
                            Debug.Log("Unzip: entry outside target folder in " + zipFile);
                            return retFile;
                        }

                        FastZip fastZip = new FastZip();
                        fastZip.CreateEmptyDirectories = true ;
                        using (ZipFile zf = new ZipFile(zipFile))
                        {
                            retFile = new string[zf.Count];
                            for (int i = 0; i < zf.Count; i++) retFile[i] = zf[i].Name;
                        }
                        fastZip.ExtractZip(zipFile, outFolder, null);
       
               return retFile;
          }

          private static bool entriesStayInside(string outFolder, string zipFile)
          {
                        // The base folder is made absolute and given a trailing separator, so the
                        // prefix test cannot match a sibling: /data/ does not prefix /data2/x,
                        // whereas /data would.
                        string baseDir = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
                        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) baseDir += Path.DirectorySeparatorChar;

                        ZipFile zf = new ZipFile(zipFile);
                        try
                        {
                            foreach (ZipEntry entry in zf)
                            {
                                // GetFullPath resolves .. segments, so an entry like ../x.txt ends
                                // up above baseDir and fails the ordinal prefix test.
                                string full = Path.GetFullPath(Path.Combine(baseDir, entry.Name));
                                if (!full.StartsWith(baseDir, StringComparison.Ordinal)) return false;
                            }
                        }
                        finally
                        {
                            // Closed in finally, so the archive is released even when an entry
                            // causes an early return.
                            zf.Close();
                        }
                        return true;
          }

          /// <summary>
          /// Copies the response to the destination in 16 KB chunks. Errors are logged and not
          /// rethrown, so the caller carries on either way, and the elapsed time is logged in both
          /// cases.
          /// </summary>
          public void readWebFile(string url, string destinationFileName)
          {
                     try
                     {

                         const int bufferSize = 1024 * 16;

                         using WebClient request = new WebClient();
                         using (Stream fileStream = request.OpenRead(url))
                         using (FileStream outStream = new FileStream(destinationFileName, FileMode.Create, FileAccess.Write))
                         {
                          byte[] copyBuffer = new byte[bufferSize];
                          int bytesRead;
                          while (0 < (bytesRead = fileStream.Read(copyBuffer, 0, copyBuffer.Length)))
                           {
                              outStream.Write(copyBuffer, 0, bytesRead);
                           }
                       }
                   }
                   catch (Exception e)
                   {
                        Debug.Log("readWebFile Exception " + e.Message);
                   }

                   logData("Dwn=" + getDeltaTime());
          }
}
