/*
 * Boots GameApplication on a channel chosen through YH_CHANNEL. On jrtt, the anti-addiction
 * service and real-name check run at start and a policy dialog is shown. On the App Store, the
 * game asks a country service, here answered by a local HttpListener, and picks the ad network
 * from the answer.
 */
using System;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChannelTests : GameTest
{
	static void Boot(string channel)
	{
		Environment.SetEnvironmentVariable("YH_CHANNEL", channel);
		new GameObject("GameApplication").AddComponent<GameApplication>();
	}

	[Fact]
	public void JrttStartsTheRealNameSystemAndShowsThePolicyMessage()
	{
		Environment.SetEnvironmentVariable("YH_ANTI_ADDICTION", "Adult");
		Environment.SetEnvironmentVariable("YH_REAL_NAME_VERIFIED", "true");
		// Set beforehand, so the assert after boot shows that startup cleared it once verification
		// came back true.
		GameManager.needRealNameVerified = true;
		Boot("android_jrtt");
		Assert.Contains("RegisterAntiAddictionService", YHAPI.Recorder.calls);
		Assert.False(GameManager.needRealNameVerified);
		GameObject dialog = GameObject.Find("RealNameDialog");
		Assert.Equal("Welcome back.", YHUtils.FindComponent<Text>(dialog, "Message").text);
		YHUtils.FindComponent<Button>(dialog, "OKButton").onClick.Invoke();
		Engine.Tick(1f / 60f);
		Assert.False(dialog);
	}

	[Fact]
	public void AppStoreAsksTheCountryServiceForTheAdNetwork()
	{
		var listener = new HttpListener();
		int port = new System.Random().Next(20000, 40000);
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// Maps the ip-api.com host onto the local listener's port.
		Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "ip-api.com=127.0.0.1:" + port);
		try {
			// Each case gives a status, a body and the expected ads type. Only a CN answer gives
			// light-game ads; another country, an unreadable body or a server error all give
			// AppLovin ones.
			foreach (var (status, body, ads) in new[] {
				(200, "{\"countryCode\":\"CN\"}", "YH_LIGHTGAME_ADS"),
				(200, "{\"countryCode\":\"US\"}", "YH_APPLOVING_ADS"),
				(200, "not json", "YH_APPLOVING_ADS"),
				(500, "", "YH_APPLOVING_ADS") }) {
				// Each case boots on an empty engine with a cleared record, so calls from the
				// previous boot cannot satisfy its asserts.
				Engine.Reset();
				YHAPI.Recorder.calls.Clear();
				Boot("ios_appstore");
				// GetContext blocks until the game's request arrives.
				HttpListenerContext context = listener.GetContext();
				Assert.Equal("/json/", context.Request.Url.AbsolutePath);
				context.Response.StatusCode = status;
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
				// Polls up to 300 times, 10 ms apart, ticking frames, because the reply is handled
				// while frames run.
				for (int i = 0; i < 300 && !YHAPI.Recorder.calls.Exists(c => c.StartsWith("ManuallyInitializeAds")); i++) {
					System.Threading.Thread.Sleep(10);
					Engine.Tick(1f / 60f);
				}
				Assert.Contains("ManuallyInitializeAds " + ads, YHAPI.Recorder.calls);
				// The anti-addiction service is registered only along with light-game ads.
				Assert.Equal(ads == "YH_LIGHTGAME_ADS", YHAPI.Recorder.calls.Contains("RegisterAntiAddictionService"));
			}
		} finally {
			listener.Stop();
		}
	}
}
