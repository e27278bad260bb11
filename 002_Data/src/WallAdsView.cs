/*
 * Loads the wall ads page in a native web view. Initialize shows a loading icon and builds the URL
 * asynchronously from the user code, a crypt value of it and the advertising id. It then removes
 * the icon, creates the web view inside webViewRect and shows it. The view is hidden on
 * WillDisappear.
 */
using UnityEngine;

public class WallAdsView : NavigationUI
{
	[SerializeField]
	private UIWidget webViewRect;

	[SerializeField]
	private WallAdsUrlDisplay wallAdsUrlDisplay;

	private WebViewHandler webViewHandler;

	public override void Awake()
	{
		base.Awake();
		wallAdsUrlDisplay.gameObject.SetActive(false);
	}

	protected override void OnAppear()
	{
		base.OnAppear();
		// Initialize runs on appear only when this view is not the navigation's root.
		if(this.navigation.RootUI != this)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		var loadingIcon = LoadingIcon.InstantiateTo(webViewRect.gameObject);
		ConstructURL(url => {
			wallAdsUrlDisplay.Url = url;
			loadingIcon.Destroy();
			SetupWebView(url);
			ShowWebView();
		});
	}

	protected override void WillDisappear()
	{
		this.HideWebView();
	}

	private void ConstructURL(System.Action<string> onConstructed)
	{
		var userId = Game.User.UserCode;
		var adIdentifier = AdIdentifier.GenerateTo(webViewRect.gameObject);
		// The URL is assembled only inside this callback, so nothing loads until the advertising
		// id lookup answers.
		adIdentifier.GetAdvertisingId(id => {
			var args = new System.Text.StringBuilder ();
			args.Append(string.Format ("?user_id={0}", WWW.EscapeURL (userId)));
			args.Append(string.Format ("&crypt={0}", NativeConfig.CAReward.Crypt (userId)));
			// The dpid argument is left out when no id is returned.
			if(!string.IsNullOrEmpty(id))
			{
				args.Append(string.Format("&dpid={0}", id));
			}

			if(onConstructed != null)
			{
				onConstructed(OfficialSite.CARewardURL + args.ToString());
			}
		});
	}

	private void SetupWebView(string url)
	{
		webViewHandler = WebViewHandler.GenerateTo(webViewRect.gameObject);
		// Messages from page script replace the displayed URL and are logged; errors are only
		// logged.
		webViewHandler.Init(
			msg => {wallAdsUrlDisplay.Url = msg; Debug.Log(string.Format("CallFromJS[{0}]", msg));},
			false,
			"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
			msg => Debug.Log(string.Format("CallOnError[{0}]", msg)),
			msg => {},
			true
		);
		// Margins come from the widget's screen corners, so the native view covers the same area.
		webViewHandler.SetMarginsFromCorners(UIManager.ScreenCorners(webViewRect));
		webViewHandler.LoadURL(url);
	}

	private void ShowWebView()
	{
		webViewHandler.SetVisibility(true);
	}
	public void HideWebView()
	{
		if(webViewHandler != null)
			webViewHandler.SetVisibility(false);
	}
}
