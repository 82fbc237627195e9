/*
 * Runs one SQL request as a coroutine on a shared hidden object. Send builds a POST form or an
 * escaped GET URL from the command and its numbered values. It polls once a frame until the
 * request finishes or the wall-clock timeout passes. A subclass's RequestHandle fills columns and
 * data only on a non-empty successful response. Whatever the outcome, the callback and then
 * DataBaseManager.SQLCommandOver run exactly once per Send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One SQL request to the game server. Execute sends it (GET, or a POST form when usePost is set),
/// gives up after timeoutDelay seconds, hands the columns and rows (or nulls on failure) to onReadOver
/// and then tells DataBaseManager that the next command in the queue may run.
/// </summary>
public abstract class SQLCommand
{
    /// <summary>
    /// RequestHandle fills these, and Send passes them to onReadOver; both are null after a
    /// timeout, an error or a failed parse.
    /// </summary>
    protected string[] columns;
    protected List<string[]> data;

    /// <summary>The values of the placeholders $1, $2, ... of the command, sent beside it as v1, v2, ...</summary>
    public string[] Values { get; set; }

    private readonly string command;
    private readonly Action<string[], List<string[]>> onReadOver;
    private readonly bool usePost;
    private readonly float timeoutDelay;
    private readonly string title;

    /// <summary>
    /// One runner is shared by every command; it is made on the first Execute and kept across scene
    /// loads so that running requests are not cut off.
    /// </summary>
    private static EmptyBehaviour runner;

    protected SQLCommand(string command, Action<string[], List<string[]>> onReadOver, bool usePost, float timeoutDelay, string title)
    {
        this.command = command;
        this.onReadOver = onReadOver;
        this.usePost = usePost;
        this.timeoutDelay = timeoutDelay;
        this.title = title;
    }

    public void Execute()
    {
        if (runner == null)
        {
            runner = new GameObject("SQLCommandRunner").AddComponent<EmptyBehaviour>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        }
        // Each call starts a new coroutine, so executing the same command twice sends it twice.
        runner.StartCoroutine(Send());
    }

    protected abstract void RequestHandle(UnityWebRequest request);

    private IEnumerator Send()
    {
        UnityWebRequest request;
        if (usePost)
        {
            var form = new WWWForm();
            // The command's field name is the request prefix without its trailing '='; for
            // example, a prefix "x=" would give the field "x".
            form.AddField(DataBaseManager.HttpRequestPrefix.TrimEnd('='), command);
            if (Values != null)
                for (int i = 0; i < Values.Length; i++) form.AddField("v" + (i + 1), Values[i]);
            // The security part is added straight after the server address, so its leading '&' is
            // trimmed off.
            request = UnityWebRequest.Post(DataBaseManager.ServerAdress + DataBaseManager.GetSecurityPrefix(command).TrimStart('&'), form);
        }
        else
        {
            // The command and every value are URL-escaped, so characters such as '&' or spaces in
            // them do not split the query.
            var url = new System.Text.StringBuilder(DataBaseManager.ServerAdress + DataBaseManager.HttpRequestPrefix + UnityWebRequest.EscapeURL(command));
            if (Values != null)
                for (int i = 0; i < Values.Length; i++) url.Append("&v" + (i + 1) + "=" + UnityWebRequest.EscapeURL(Values[i]));
            request = UnityWebRequest.Get(url + DataBaseManager.GetSecurityPrefix(command));
        }
        // The send is not yielded on; the loop below polls it so that the timeout can be enforced.
        request.SendWebRequest();

        DateTime startTime = DateTime.Now;
        // The timeout is checked once a frame against DateTime.Now, so it can overrun by up to a
        // frame; with a timeoutDelay of 0 or less the loop is skipped and an unfinished request is
        // aborted at once.
        while (!request.isDone && (DateTime.Now - startTime).TotalSeconds < timeoutDelay)
        {
            yield return null;
        }

        // Cleared first so that a failed run never hands on the previous run's results.
        columns = null;
        data = null;
        if (!request.isDone)
        {
            request.Abort();
            Debug.Log("SQL command " + title + " timed out");
        }
        else if (request.isNetworkError || request.isHttpError || string.IsNullOrEmpty(request.downloadHandler.text))
        {
            Debug.Log("SQL command " + title + " error: " + request.error);
        }
        else
        {
            try
            {
                RequestHandle(request);
            }
            catch (Exception e)
            {
                // A parse that throws partway must not pass on half-filled results, so both are
                // reset to null.
                columns = null;
                data = null;
                Debug.LogException(e);
            }
        }
        // The request is disposed before the callback, so onReadOver only ever sees the copied
        // columns and data.
        request.Dispose();

        try
        {
            // Exceptions from the callback are caught so that SQLCommandOver below is still
            // reached and the queue keeps moving.
            onReadOver?.Invoke(columns, data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        DataBaseManager.SQLCommandOver(this);
    }
}
