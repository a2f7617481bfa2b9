/*
 * Keeps an in-memory log of timestamped text lines and renders it as text, newest or oldest first.
 * Each entry is a string array whose items are joined by two spaces, one entry per CRLF line.
 */
using System;
using System.Collections.Generic;

public class TextLog {
    public int KeepLines = 100; // 100
    public int MaxLines = 150;
    public List<string[]> Lines; // {time, message}

    public TextLog(){
        Lines = new List<string[]>(); // {'01/01/0001 12:00', 'a'}
    }

    public void Clear(){
        Lines.Clear();
    }
    public void AppendLine(string message) {
        AddEntry(new string[]{DateTime.Now.ToString(), message});
    }

    public void AddEntry(string[] entry)	{
        Lines.Add(entry);

        // Trims once the count passes MaxLines: with 150 and 100, the 151st entry drops the oldest
        // 50, leaving 101.
        if (Lines.Count > MaxLines) Lines.RemoveRange(0, MaxLines - KeepLines);
    }



    /// <summary>
    /// all lines, newest first
    /// </summary>
    public string ToText()
    {
        return ToText(false);
    }





    public string ToText(bool oldestFirst) {
        string logComp;
        string rowsComp;

        int i;
        int j;
        logComp = "";
        if (oldestFirst) {
            for (i = 0; i < Lines.Count; i++) {
                // Null entries are skipped, since AddEntry accepts any array.
                if (Lines[i] == null) continue;
                rowsComp = "";
                for (j = 0; j < Lines[i].Length; j++) {
                    rowsComp += Lines[i][j] + "  ";
                }
                logComp += rowsComp + "\r\n";
            }
            return logComp;
        }

        // The default order walks from the end, so the newest lines come first.
        for (i = Lines.Count - 1; i >= 0; i--) {
            if (Lines[i] == null) continue;
            rowsComp = "";
            for (j = 0; j <= Lines[i].Length - 1; j++) {
                rowsComp += Lines[i][j] + "  ";
            }
            logComp +=  rowsComp + "\r\n";
        }

        return logComp;
    }

}
