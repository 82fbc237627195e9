/*
 * Sends a query through the SQLCommand base without reading the result, because its response
 * handler reads nothing from the request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class SQLCommandSendOnly : SQLCommand
{

    public SQLCommandSendOnly(string command, System.Action< string[], List< string[]>> onReadOver = null, bool usePost = false, float timeoutDelay = 2f, string title = "") : base(command, onReadOver, usePost, timeoutDelay, title)
    {
    }

    protected override void RequestHandle(UnityWebRequest request)
    {
        // Ничего не обрабатываем, просто отправляем
    }
}
