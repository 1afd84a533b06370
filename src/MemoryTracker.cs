/*
 * Finds objects that appeared in memory between two moments. The snapshot stores the instance ID
 * of every object Unity currently has loaded. The comparison writes each loaded object whose ID is
 * not in that shared static list to a numbered text file, so a comparison made without a snapshot
 * lists every object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class MemoryTracker
{
    public static List<int> m_IDlist = new List<int>();
    static int FileNumber = 0;

	public static void SnapshotReferenceMemoryState()
    {
        Object[] aObjects = Resources.FindObjectsOfTypeAll(typeof(Object));

        m_IDlist.Clear();
        foreach (Object o in aObjects)
        {
            m_IDlist.Add(o.GetInstanceID());
        }
    }
	
    public static void CompareMemoryStateToSnapshot()
    {
        // Files are numbered per call with at least two digits, e.g. MemStats_00.txt then
        // MemStats_01.txt, and an existing file of the same name is overwritten.
        StreamWriter writer = File.CreateText("MemStats_" + string.Format("{0:00}", FileNumber) + ".txt");
        FileNumber++;

        writer.WriteLine("##################################################################");
        writer.WriteLine("Added " + m_IDlist.Count + " objects InstanceID");
        writer.WriteLine("##################################################################");
        writer.WriteLine("MemoryDump :");

        Object[] aObjects = Resources.FindObjectsOfTypeAll(typeof(Object));

        writer.WriteLine("New objects in memory :");
        foreach (Object o in aObjects)
        {
            if( !m_IDlist.Contains(o.GetInstanceID()) )
		    {
                writer.WriteLine(" - " + o.GetType().ToString() + " [" + o.GetInstanceID() + "] --> " + o.name);
		    }
        }
        writer.Close();
    }
}
