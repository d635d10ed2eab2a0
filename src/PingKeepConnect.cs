/*
 * Keeps the shared SmartFox connection alive by sending a PingPongRequest every timePing seconds.
 * When SmartFoxConnection has no connection yet, it loads the login scene instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;
using Sfs2X.Core;
using UnityEngine.SceneManagement;

public class PingKeepConnect : MonoBehaviour
{
    private SmartFox sfs;
    /// <summary>
    /// Seconds between pings; public so it can be set in the Inspector.
    /// </summary>
    public float timePing = 5f;
    void Start()
    {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("login");
            return;
        }

        StartCoroutine(PingServer());
    }

    void Update()
    {

    }
    /// <summary>
    /// Each pass sends one ping and then waits timePing seconds. The loop runs as long as the
    /// coroutine lives.
    /// </summary>
    IEnumerator PingServer()
    {
        while (true)
        {
            if (sfs != null)
            {
                sfs.Send(new PingPongRequest());
                yield return new WaitForSeconds(timePing);
            }

        }
    }
}
