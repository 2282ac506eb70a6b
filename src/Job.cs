/*
 * Fetches model packages on a worker thread. A URL ending in .zip is downloaded and unpacked into
 * the app's persistent data folder, while a .lst URL is read as a list of zip URLs handled in
 * order. After each list entry is unpacked, packages without params.txt, or with it at the top
 * level, are deleted, and an entry with two extra words gets them prepended as the first line of
 * its params.txt. OnStart sets the folder and loader on the calling thread before the worker
 * begins, and OnFinish has the Context load the results.
 */
using System;
using System.IO;
using UnityEngine;

using com.evnero.loaders.ac3d;
using ICSharpCode.SharpZipLib.Zip;

public class Job : ThreadedJob
{ 
         public ModelLoader ml;
         private AC3DModel model;
        
         /// <summary>
         /// Set to 1 when the thread begins and to 0 once a zip load has been attempted; it stays 1
         /// if the URL is rejected or the list cannot be read.
         /// </summary>
         public float retCode;

         private Context ctx;

         private string path = string.Empty;
         private string url = string.Empty;

         public string zipFileName = string.Empty;
         public string dirFileName = string.Empty;
         public string modelFileName = "body.ac";
         public string modelPath = "A10 Warthog/data/";

         public string logData = string.Empty; 

         protected override void OnStart()
         {          
               Debug.Log("On Start: Job Started"); 
               
               // Set here, before ThreadedJob starts the worker, because Unity's API is meant for
               // the main thread; ThreadFunction relies on this value.
               path = Application.persistentDataPath + "/";

               ml = new ModelLoader();
         }

         public void setURL(string u)
         {
                url = u;
         }
         
         protected override void ThreadFunction()
         {           
                     try
                     {                         

                         retCode = 1;

                         int pos;
                         pos = url.LastIndexOf("/");

                         if (pos == 0) return;

                         string url1 = string.Empty;

                         if (pos > 0)
                         {
                            url1    = url.Substring(0, pos);
                            zipFileName = url.Substring(pos + 1);                             
                            Debug.Log("url=" + url + " zipName=" + zipFileName);
                         }

                         // The last four characters, lowercased, choose the mode, so .ZIP and .Lst
                         // are accepted too.
                         string extn = zipFileName.Substring(zipFileName.Length - 4).ToLower();

                         if (extn == ".zip")
                         {
                             loadZip(url1, zipFileName);
                             retCode = 0;
                         }

                         if (extn == ".lst")
                         {
                             string[] rLines = null;
                             Debug.Log("reading web file=" + url);
                             rLines = FileUtils.readWebFileLines(url);
                             if (rLines == null) Debug.Log("reading web file=" + url + " failed - not found");

                             if (rLines == null) return;

                             // Each trimmed line is split on spaces: words[0] is a zip URL, and
                             // when there are exactly three words, words[1] and words[2] form the
                             // line added to params.txt.
                             for (pos = 0; pos < rLines.Length; pos++)
                             {
                                 Debug.Log("Processing Line#=" + pos + " line=" + rLines[pos]);
                                 rLines[pos] = rLines[pos].Trim();
                                 string[] words = rLines[pos].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                 if (words.Length >= 1)
                                 {    
		                           Debug.Log("Processing Line#=" + pos + " words[0]=" + words[0]);
                                    int p2;
                                    p2 = words[0].LastIndexOf("/");
                                    // break ends processing of all remaining lines, not just this
                                    // one.
                                    if (p2 == 0) { Debug.Log("Line#=" +pos + " skipped  line=" + rLines[pos]); break; }
                                    string url2 = string.Empty;
                                    string zipName2 = string.Empty;
                                    string[] unzipFiles = null;
                                    if (p2 > 0)
                                    {
                                        url2 = words[0].Substring(0, p2);
                                        zipName2 =  words[0].Substring(p2 + 1);    

                                        Debug.Log("loading url1=" + url2 + " zipName1=" + zipName2);
                                        unzipFiles = loadZip(url2, zipName2);
                                        retCode = 0;

                                        // A failed download or a rejected name stops the rest of
                                        // the list.
                                        if (unzipFiles == null) return; // no zip file downloaded.

                                        int params_pos=-1;
                                        string dirName=null;
                                        // Finds the first unpacked entry containing params.txt;
                                        // dirName is the text before the separator, so
                                        // Plane/params.txt gives position 6 and dirName Plane.
                                        for (int i=0;i<unzipFiles.Length;i++)
                                        {
                                          params_pos = unzipFiles[i].IndexOf("params.txt");        
                                          if (params_pos >= 0) 
                                          {
                                               if (params_pos > 0) dirName = unzipFiles[i].Substring(0, params_pos-1);
                                               break;
                                          }
                                        }
 
                                        // Without params.txt, every unpacked entry is deleted as a
                                        // file.
                                        if (params_pos < 0) {
                                          Debug.Log("improper model folder format");
                                          for (int i=0;i<unzipFiles.Length;i++)
			         { FileUtils.DeleteFile(path, string.Empty, unzipFiles[i]); }
                                        }   
                                        else if (params_pos == 0) {
                                          // params.txt at the top level means there is no main
                                          // folder, so entries ending in a separator are removed
                                          // as directories and the rest as files.
                                          Debug.Log("improper model folder format - no main folder");
                                          for (int i=0;i<unzipFiles.Length;i++)
			         { if (unzipFiles[i].EndsWith("/") || unzipFiles[i].EndsWith("\\")) { FileUtils.DeleteDir(path, unzipFiles[i]); }
			           else { FileUtils.DeleteFile(path, string.Empty, unzipFiles[i]); } }
                                        }   
                                        else if (params_pos > 0 && words.Length == 3 && dirName != null) 
                                        {
                                          // Writes back a copy one line longer, with words[1] and
                                          // words[2] first, so lines [a, b] become [w1 w2, a, b].
                                          Debug.Log("==== modifying params for dirName=" + dirName);
                                          string[] pLines = FileUtils.ReadAllLines(path, dirName, "params.txt");
                                          if (pLines == null)  Debug.Log("param lines is null for " + path + dirName);
				          if (pLines != null) 
				          {
                                              string[] pLines1 = new string[pLines.Length+1];
                                              for (int i=0;i<pLines.Length;i++)  pLines1[i+1] = pLines[i];
                                              pLines1[0] = words[1] + " " + words[2];
                                              FileUtils.WriteAllLines(path, dirName, "params.txt", pLines1);
                                          }
                                        }
                                    }
                                    
                                 }
                             }


                         }

                     }
                     catch (Exception e)
                     {
                         Debug.Log("Job: ThreadFunction failed " + e.ToString());
                     }
         }

         /// <summary>
         /// Downloads zipFileName from url into path unless a file of that name is already there,
         /// unpacks it into path and deletes the zip. Returns the unpacked entry names, or null. A
         /// name with a directory part is rejected before any file access, so the zip can only land
         /// directly in path.
         /// </summary>
         private string[] loadZip(string url, string zipFileName)
         {
               string[] ret = null;

               string extn = zipFileName.Substring(zipFileName.Length - 4).ToLower();

               if (extn == ".zip")
               {
                       if (Path.GetFileName(zipFileName) != zipFileName)
                       {
                           Debug.Log("Job: loadZip invalid zip name " + zipFileName);
                           return ret;
                       }

                       if (!File.Exists(path + zipFileName)) ml.readWebFile(url + "/" + zipFileName, path + zipFileName);
                       ret = ml.Unzip(path, path + zipFileName);

                       if (ret != null) Debug.Log("Job: loadZip ret dirFileName=" + ret.Length);

                       if (ret == null) Debug.Log("Job: loadZip ret dirFileName is null");

                       // A failed delete is only logged, so the unpacked names are still returned.
                       try
                       {
                          FileUtils.DeleteFile(path, string.Empty, zipFileName);
                       }
                       catch (Exception e)
                       {
                           Debug.Log("Job: ThreadFunction exception " + e.ToString());
                       }
               }
       
               return ret;
         }

         protected override void OnFinish()
         {          
             Debug.Log("On Finish: Job Finished");
             // Called through ThreadedJob.Finish after the worker is done, and only if the job was
             // not aborted; it re-reads the Context and has it load the downloaded models.
             ctx =  Context.getContext();
             ctx.loadDownloadedModels();
         }

         protected override void OnAbort()
         {          
             Debug.Log("On Abort: Job Aborted");
         }
}
