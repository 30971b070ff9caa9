/*
 * Static helpers that write an array of lines to an open StreamWriter and test whether a file
 * already contains a marker string.
 */
using UnityEngine;
using System.IO;
using System;

public class PTPostProcessorHelper {

    public static void InsertSnippet(StreamWriter file, string[] snippet)
    {
        int lines = snippet.GetLength(0);
        for (int i = 0; i < lines; i++)
        {
            file.WriteLine(snippet[i]);
        }
    }

    public static bool IsSnippetFound(string filename, string snippetIdent)
    {
        // Reads the whole file at once, and a match anywhere inside a line counts.
        string[] fileLines = File.ReadAllLines(filename);
        foreach (string line in fileLines)
        {
            if (line.Contains(snippetIdent))
            {
                return true;
            }
        }

        return false;
    }
}
