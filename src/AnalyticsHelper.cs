/*
 * Sends custom analytics events with up to five optional key-value pairs, each value turned into a
 * string, plus the device's system language; a quit event goes out when the component is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsHelper : MonoBehaviour {

    GameController game;
	
	void Start () {
        game = GameController.current;
	}
	
	string CustomEventName(string str)
    {
        return str;
    }

    /// <summary>
    /// A pair is added only when its key is set; Dictionary.Add throws if two keys repeat or one is
    /// systemLang, which is added last.
    /// </summary>
    public AnalyticsResult SendEvent(string eventName, string key1 = null, object item1 = null, string key2 = null, object item2 = null,
        string key3 = null, object item3 = null, string key4 = null, object item4 = null, string key5= null, object item5 = null)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        if(key1 != null)
            dict.Add(key1, NToString(item1));
        if (key2 != null)
            dict.Add(key2, NToString(item2));
        if (key3 != null)
            dict.Add(key3, NToString(item3));
        if (key4 != null)
            dict.Add(key4, NToString(item4));
        if (key5 != null)
            dict.Add(key5, NToString(item5));
		dict.Add("systemLang", Application.systemLanguage.ToString());

        return Analytics.CustomEvent(CustomEventName(eventName), dict);
    }

    private string NToString(object Value)
    {
        // Null items are sent as the text null rather than dropped.
        return Value == null ? "null" : Value.ToString();
    }

    void OnDestroy()
    {
        SendEvent("quit");
    }
}
