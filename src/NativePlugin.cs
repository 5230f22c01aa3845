/*
 * Static helpers for Android Java calls: CurrentActivity fetches the Unity player's current
 * activity, and InitAndroid creates the Java object that OpenShare(subject, text, title) calls
 * shareText on, so InitAndroid must run before that overload.
 */
using UnityEngine;

public class NativePlugin : MonoBehaviour {

	private static AndroidJavaObject m_javaObj = null;
	
	public static AndroidJavaObject CurrentActivity()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return jc.GetStatic<AndroidJavaObject>("currentActivity");
	}
	
	public static void InitAndroid()
	{
		m_javaObj = new AndroidJavaObject("com.plugin.NativeStuff");
	}
	
	public static void RateUs ()
	{
		
	}
	
	public static void OpenMore()
	{
		
	}
	
	public static void OpenShare()
	{
		
	}
	
	public static void OpenShare(string subject, string text, string title)
	{
		m_javaObj.Call("shareText", CurrentActivity() , subject ,text, title);
	}
	
	public static void BuyInapp (string id)
	{
		
	}
	
	public static void InappRestore()
	{
		
	}
	
	public static void InitShop()
	{
		
	}
	
	public static void ReleaseShop()
	{
		
	}
}
