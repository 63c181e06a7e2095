using Muneris;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takeover callbacks for the offer wall opened from the purchase menu on non-Android platforms;
/// they only log.
/// </summary>
internal class TestTakeoverDelegate : TakeoverDelegate
{

    /// <summary>
    /// Raises the takeover load completed action.  Called when Muneris has finished loading the Takeover and
    /// would like you to show it again.   You can determine if you want to show it to your user at this time by returning true or false.
    /// if you dont want to show it, you can call getShow again later
    /// </summary>
    /// <returns>The takeover load completed.</returns>
    /// <param name="parameters">Parameters.</param>
    public bool TakeoverLoadCompleted(Dictionary<string, object> parameters)
    {
        Debug.Log("+++++ TakeoverLoadComplete");
        // Returning true always shows the loaded takeover straight away.
        return true;
    }

    /// <summary>
    /// Raises the takeover finished event.  Called when takeover has been closed
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public void TakeoverFinished(Dictionary<string, object> parameters)
    {
        Debug.Log("+++++ TakeoverFinished");
    }

    /// <summary>
    /// Raises the takeover load failed event.
    /// </summary>
    public void TakeoverLoadFailed()
    {
        Debug.Log("+++++ TakeoverLoadFailed");
    }

}
