/*
 * Wraps Unity's Debug.Log with a level prefix. Because each method is Conditional on ENABLE_LOG,
 * builds without that symbol drop the calls, including evaluation of their arguments.
 */
using UnityEngine;
using System.Diagnostics;

public class Log
{
    [Conditional("ENABLE_LOG")]static public void Info (object message)
    {
        UnityEngine.Debug.Log (
            "Log.Info : " + message);
    }

    [Conditional("ENABLE_LOG")]static public void Warning (object message)
    {
        UnityEngine.Debug.Log (
            "Log.Warning : " + message);
    }

    [Conditional("ENABLE_LOG")]static public void Error (object message)
    {
        UnityEngine.Debug.Log (
            "Log.Error : " + message);
    }
}
