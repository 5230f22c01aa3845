/*
 * Sends game analytics to two places: the Google Analytics component on the same object, and
 * Leanplum. The first instance to run Start becomes the static Instance and survives scene loads,
 * and any later copy destroys itself. Each public static wrapper passes the call to that
 * instance's protected worker. A wrapper drops the call while Instance is missing or destroyed, so
 * nothing is logged before the first Start.
 */
using UnityEngine;
using System.Collections.Generic;
using LeanplumSDK;

public class Analytics : MonoBehaviour {
	protected static Analytics Instance;
	GoogleAnalyticsV3 gAnalytics;

	// Use this for initialization
	void Start () {
		// ReferenceEquals skips Unity's overloaded null test, so a destroyed Instance that was
		// never replaced still counts as set here.
		if (object.ReferenceEquals (Instance, null)) {
			print ("DontDestroyOnLoad: "+gameObject.name);
			DontDestroyOnLoad (gameObject);
			// Only the surviving instance fetches the tracker, and every worker below relies on
			// it.
			gAnalytics = GetComponent<GoogleAnalyticsV3>();
			Instance = this;
		} else {
			if (!object.ReferenceEquals (Instance, this)) {
				print ("Destroy: "+gameObject.name);
				Destroy (gameObject);
			}
		}
	}

	protected void _LogEvent(string eventCategory, string eventAction, string eventLabel){		
		gAnalytics.LogEvent (eventCategory, eventAction, eventLabel, 1);
		Dictionary<string,object> args = new Dictionary<string, object> ();
		args.Add ("Action", eventAction);
		args.Add ("Label", eventLabel);
		// Leanplum gets the category as the event name, with action and label as parameters.
		Leanplum.Track (eventCategory, args);
	}

	protected void _LogScene(string title){
		gAnalytics.LogScreen (title);
		Leanplum.Track (title);
	}

	public static void LogEvent(string eventCategory, string eventAction, string eventLabel){
		// Unity's bool conversion is false both for null and for a destroyed Instance.
		if(Instance){
			Instance._LogEvent (eventCategory, eventAction, eventLabel);
		}
	}

	public static void LogScene(string scene){
		if(Instance){
			// One scene load gives two records: an event "Scene"/scene/"Load" and a screen view.
			Instance._LogEvent ("Scene", scene, "Load");
			Instance._LogScene (scene);
		}
	}

	protected void _LogItem(string transID, string name, string SKU, string category, double price, long quantity, string currencyCode){
		gAnalytics.LogItem(new ItemHitBuilder ()
			.SetTransactionID (transID)
			.SetName (name)
			.SetSKU (SKU)
			.SetCategory (category)
			.SetPrice (price)
			.SetQuantity (quantity)
			.SetCurrencyCode (currencyCode));
		// Leanplum gets an event named "transID - name" whose value is the price.
		Leanplum.Track (transID+" - "+name, price);
	}

	public static void LogItem(string transID, string name, string SKU, string category, double price, long quantity, string currencyCode){
		if(Instance){
			Instance._LogItem (transID, name, SKU, category, price, quantity, currencyCode);
		}
	}

	protected void _LogTransactions(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode){
		gAnalytics.LogTransaction(new TransactionHitBuilder ()
			.SetTransactionID (transID)
			.SetAffiliation (affiliation)
			.SetRevenue (revenue)
			.SetTax (tax)
			.SetShipping (shipping)
			.SetCurrencyCode (currencyCode));
		// Same pattern as for items: "transID - affiliation" valued at revenue; tax and shipping
		// reach only Google Analytics.
		Leanplum.Track (transID+" - "+affiliation, revenue);
	}

	public static void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode){
		if(Instance){
			Instance._LogTransactions (transID, affiliation, revenue, tax, shipping, currencyCode);
		}
	}

	protected void _LogEventWithCustomDimension(string category, string action, string label, long value, int dimensionIndex, string dimensionValue){
		gAnalytics.LogEvent (new EventHitBuilder()
			.SetEventCategory(category)
			.SetEventAction(action)
			.SetEventLabel(label)
			.SetEventValue(value)
			.SetCustomDimension(dimensionIndex, dimensionValue));
		Dictionary<string,object> args = new Dictionary<string, object> ();
		args.Add ("Action", action);
		args.Add ("Label", label);
		// The value and custom dimension reach only Google Analytics; Leanplum gets the same
		// fields as _LogEvent.
		Leanplum.Track (category, args);
	}

	public static void LogEventWithCustomDimension(string category, string action, string label, long value, int dimensionIndex, string dimensionValue){
		if(Instance){
			Instance._LogEventWithCustomDimension (category, action, label, value, dimensionIndex, dimensionValue);
		}
	}

	public static void LogException(string exception, string location){
		// The location becomes the action and the exception text becomes the label.
		LogEvent ("Error", location, exception);
	}

	protected void _LogEventClick(string button){
		// Goes through the static LogEvent, which checks Instance again.
		LogEvent ("Click", button, string.Empty);
	}

	public static void LogEventClick(string button){
		if (Instance) {
			Instance._LogEventClick (button);
		}
	}

	protected void _LogEventLaunch(){
		string launch = "First";
		// Trace: on the first run there is no key, so the label is "First" and 2 is stored. On the
		// next run the label is "2" and 3 is stored, so numeric labels start at the second launch.
		if (PlayerPrefs.HasKey ("Launch")) {
			launch = PlayerPrefs.GetInt ("Launch") + string.Empty;
			PlayerPrefs.SetInt ("Launch", PlayerPrefs.GetInt ("Launch") + 1);
		} else {			
			PlayerPrefs.SetInt ("Launch", 2);
		}
		// Writes the counter to disk now, so the next launch reads the new count.
		PlayerPrefs.Save ();
		LogEvent ("Launch", launch, string.Empty);
	}

	public static void LogEventLaunch(){
		if (Instance)
			Instance._LogEventLaunch ();
	}
}
