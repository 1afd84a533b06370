/*
 * Writes a version string to a text file under Assets/Resources and reads it back through
 * Resources.Load as a TextAsset, returning a fallback string when no such asset loads.
 */
using UnityEngine;
using System;
using System.IO;
public class lwVersion
{
    private static string s_sFilePath = "Assets/Resources/";
    private static string s_sFileNameWithoutExt = "Version";
    private static string s_sPathName = s_sFilePath + s_sFileNameWithoutExt;
    /// <summary>
    /// Resolves to Assets/Resources/Version.txt, while Resources.Load needs only the bare name with
    /// no folder or extension.
    /// </summary>
    private static string s_sCompletePathName = s_sPathName + ".txt";
    static public void WriteVersion()
    {
        string sVersion = "Build " + GetSystemDate();
        WriteVersion(sVersion);
        Debug.Log("Write '" + sVersion + "' into " + s_sCompletePathName);
    }
    static public void WriteVersion(string sVersion)
    {
        // The folder is created first because File.WriteAllText throws if the directory is
        // missing.
        if( !Directory.Exists( s_sFilePath ))
        {
            Directory.CreateDirectory(s_sFilePath);
        }
        // create the file to ensure it will exist, if not exist, will overwrite if existing
        File.WriteAllText(s_sCompletePathName, sVersion);
    }
    static public string GetVersion()
    {
        TextAsset version = Resources.Load(s_sFileNameWithoutExt) as TextAsset;
        // Null when no Version text asset can be loaded.
        if( version == null )
        {
            return "Build Unknow";
        }
        else
        {
            return version.ToString();
        }
    }
    static string GetSystemDate()
    {
        return System.DateTime.Now.ToString("yyyy/MM/dd HH:mm");
    }
}
