/*
 * Stand-in for the studio's native SDK bridge (YHApplicationImp, YHApplication's models and enums,
 * and the YHAPI record of what was asked of it). Nothing native runs: the channel comes from the
 * setting YH_CHANNEL; login, notifications, native key-values, haptics, banners and tracking are
 * recorded; rewarded ads finish as watched; no in-app purchase is ever restored (unpaid);
 * the anti-addiction policy and the real-name answer come from the settings YH_ANTI_ADDICTION
 * (a policy name) and YH_REAL_NAME_VERIFIED (true/false).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace YHAPI
{
	/// <summary>What the game asked of the SDK, in order: "call arg arg...".</summary>
	public static class Recorder
	{
		public static readonly List<string> calls = new List<string>();
		public static void Add(params object[] call) { calls.Add(string.Join(" ", call)); }
	}
}

public static class YHApplication
{
	public enum AntiAddictionPolicy { Unknown, Adult, NotAdult }
	public enum TapticImpactType { Medium }

	public class AntiAddictionResultModel
	{
		public AntiAddictionPolicy antiAddictionPolicy;
	}

	public class RealNameVerifiedModel
	{
		public bool isRealNameVerified;
	}

	public class IapProductModel
	{
		public string price = string.Empty;
	}
}

public class YHApplicationImp : MonoBehaviour
{
	public enum Channel { none, android_jrtt, ios_appstore }
	public enum AdsType { YH_APPLOVING_ADS, YH_LIGHTGAME_ADS }

	public event Action<YHApplication.AntiAddictionResultModel> onAntiAddictionNotified;
	/// <summary>Raised for a restored purchase (product id, receipt); never raised here.</summary>
	public event Action<string, string> onIapRestored;

	public Channel channel { get; private set; }
	public AdsType adsType { get; private set; }
	public Dictionary<string, YHApplication.IapProductModel> IapProdcutsMap { get; } = new Dictionary<string, YHApplication.IapProductModel>();

	protected virtual void Awake()
	{
		Enum.TryParse(Environment.GetEnvironmentVariable("YH_CHANNEL"), out Channel c);
		channel = c;
		DontDestroyOnLoad(gameObject);
	}

	public void Login() { YHAPI.Recorder.Add("Login"); }
	public void RegisterLocalNotification() { YHAPI.Recorder.Add("RegisterLocalNotification"); }
	public void ClearAllLocalNotifications() { YHAPI.Recorder.Add("ClearAllLocalNotifications"); }
	public void AddCommonLocalNotifications(params string[] texts) { YHAPI.Recorder.Add("AddCommonLocalNotifications", string.Join("|", texts)); }
	public void SetKeyValue2NativeCode(string key, string value) { YHAPI.Recorder.Add("SetKeyValue2NativeCode", key, value); }
	public void TapticImpact(YHApplication.TapticImpactType type) { YHAPI.Recorder.Add("TapticImpact", type); }
	public void ShowBanner() { YHAPI.Recorder.Add("ShowBanner"); }
	public void TrackEvent(string name, Dictionary<string, object> values) { YHAPI.Recorder.Add("TrackEvent", name, values == null ? "" : string.Join(",", values)); }

	public void ManuallyInitializeAds(AdsType type)
	{
		adsType = type;
		YHAPI.Recorder.Add("ManuallyInitializeAds", type);
	}

	/// <summary>Plays a rewarded ad; here it always finishes as watched.</summary>
	public void ShowRewardedAds(string tag, Action<bool> onFinished)
	{
		YHAPI.Recorder.Add("ShowRewardedAds", tag);
		onFinished(true);
	}

	public void RegisterAntiAddictionService()
	{
		YHAPI.Recorder.Add("RegisterAntiAddictionService");
		Enum.TryParse(Environment.GetEnvironmentVariable("YH_ANTI_ADDICTION"), out YHApplication.AntiAddictionPolicy policy);
		onAntiAddictionNotified?.Invoke(new YHApplication.AntiAddictionResultModel { antiAddictionPolicy = policy });
	}

	public void GetRealNameVerifiedInfo(Action<YHApplication.RealNameVerifiedModel> callback)
	{
		YHAPI.Recorder.Add("GetRealNameVerifiedInfo");
		callback(new YHApplication.RealNameVerifiedModel { isRealNameVerified = Environment.GetEnvironmentVariable("YH_REAL_NAME_VERIFIED") == "true" });
	}
}
