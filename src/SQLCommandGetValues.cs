/*
 * Turns a query response into column names and rows: the first line of the response text, split on
 * tabs, becomes columns, and each later non-empty line becomes one tab-split row in data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class SQLCommandGetValues : SQLCommand
{

    public SQLCommandGetValues(string command, System.Action< string[], List< string[]>> onReadOver = null, bool usePost = false, float timeoutDelay = 2f, string title = "") : base(command, onReadOver, usePost, timeoutDelay, title)
    {
    }

    protected override void RequestHandle(UnityWebRequest request)
    {
        string[] lines = request.downloadHandler.text.Split('\n');

        if (lines.Length < 1)
        {
            Debug.Log("SQL ERROR: data is empty");
            return;
        }

        columns = lines[0].Split('\t');

        // With only a header line, data is not assigned here.
        if (lines.Length > 1)
        {
            data = new List<string[]>(lines.Length - 1);
            for (int i = 1; i < lines.Length; i++)
            {
                // For "id\tname\n1\tBob\n" the trailing newline leaves an empty last line, which
                // is skipped, giving one row {"1","Bob"}.
                if (string.IsNullOrEmpty(lines[i]))
                    continue;

                data.Add(lines[i].Split('\t'));
            }
        }
    }
}
