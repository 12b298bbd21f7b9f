/*
 * Test screen for the AppFlood ad SDK. Start initialises the SDK and registers callback method
 * names on the Main Camera object, and OnGUI draws a grid of buttons that each call one SDK
 * function. The handlers below match those names and only print the JSON message they receive,
 * except LoadFinish, which shows the preloaded full-screen ad.
 */
using UnityEngine;

public class AppFloodDemo : MonoBehaviour {

	private int button_width = 200;
	private int button_height = 60;
	private int padding = 15;

	void Start()
	{
		print("in start");
		AppFlood.Initialize("YOUR_APP_ID", "YOUR_SECRET_KEY", AppFlood.AD_ALL);
		AppFlood.SetEventDelegate("Main Camera", "AdClicked", "Main Camera", "AdClosed","Main Camera", "AdFinished");
	}
	 void OnGUI() {
		// Escape tears down the SDK before quitting the application.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			AppFlood.Destroy();
			Application.Quit();
		}
		// Buttons form two columns at x = 15 and 230, and row k sits at y = padding*k +
		// button_height*(k-1), giving 15, 90, 165 and 240.
		if(GUI.Button(new Rect(padding, padding, button_width, button_height), "panel from bottom"))
		{
			AppFlood.ShowPanel(AppFlood.PANEL_BOTTOM);
		}
		
		if(GUI.Button(new Rect(padding*2 + button_width, padding, button_width, button_height), "panel from top"))
		{
			AppFlood.ShowPanel(AppFlood.PANEL_TOP);
		}
		
		if(GUI.Button(new Rect(padding, padding*2 + button_height, button_width, button_height), "full screen"))
		{
			// Full screen takes two steps: preload here, then LoadFinish shows it once loading
			// reports back.
			AppFlood.Preload(AppFlood.AD_FULLSCREEN, AppFlood.LIST_ALL, "Main Camera", "LoadFinish");
		}
		
		if(GUI.Button(new Rect(padding*2 + button_width, padding*2 + button_height, button_width, button_height), "test connect"))
		{
			bool ret = AppFlood.IsConnected();
			print("connected:" + ret);
		}
		
		if(GUI.Button(new Rect(padding, padding*3 + button_height*2, button_width, button_height), "consume point"))
		{
			// Consumes 2 points; the result arrives in ConsumeFinished.
			AppFlood.ConsumeAFPoint(2, "Main Camera", "ConsumeFinished");
		}
		
		if(GUI.Button(new Rect(padding*2 + button_width, padding*3 + button_height*2, button_width, button_height), "query point"))
		{
			AppFlood.QueryAFPoint("Main Camera", "QueryDelegate");
		}
		
		if(GUI.Button(new Rect(padding, padding*4 + button_height*3, button_width, button_height), "get ad type"))
		{
			int adType = AppFlood.GetAdType();
			print ("ad type:" + adType);
		}
		
		if(GUI.Button(new Rect(padding*2 + button_width, padding*4 + button_height*3, button_width, button_height), "get banner small"))
		{
			AppFlood.ShowAFBannerView(AppFlood.BANNER_SMALL, AppFlood.BANNER_BOTTOM);
		}
		
		// The medium banner, large banner and destroy buttons sit in the first column only, at y =
		// 375, 435 and 555.
		if(GUI.Button(new Rect(padding, padding*5 + button_height*5, button_width, button_height), "get banner medium"))
		{
			AppFlood.ShowAFBannerView(AppFlood.BANNER_MIDDLE, AppFlood.BANNER_BOTTOM);
		}
		
		if(GUI.Button(new Rect(padding, padding*5 + button_height*6, button_width, button_height), "get banner large"))
		{
			AppFlood.ShowAFBannerView(AppFlood.BANNER_LARGE, AppFlood.BANNER_BOTTOM);
		}
		
		if(GUI.Button(new Rect(padding, padding*5 + button_height*8, button_width, button_height), "destroy "))
		{
			AppFlood.Destroy();
		}
	}
	
	void getADDataFinished(string message)
	{
		print (message);
	}
	
	void LoadFinish(string message)
	{
		print("load finish, json:" + message);
		// Called back after the full-screen preload, so the ad is shown only once it has loaded.
		AppFlood.ShowFullScreen();
	}
	
	void AdClicked(string message)
	{
		print("ad clicked, json:" + message);
	}
	
	void AdClosed(string message)
	{
		print ("ad closed, json:" + message);
	}
	
	void AdFinished(string message)
	{
		print ("ad finished, json:" + message);
	}
	
	void QueryDelegate(string message)
	{
		print ("query finished, json:" + message);
	}
	
	void ConsumeFinished(string message)
	{
		print ("consume finished, json:" + message);
	}
	
}
