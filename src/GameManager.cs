/*
 * The game's shared services: the config tables and the settings row, effects, texts, gems and
 * the sensitivity setting, daily sign-in, day times, banners and tracking. Values that outlive a
 * run are kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameManager
{
	public enum eAdsTag
	{
		reward_change_motor,
		reward_change_weapon
	}

	public static GameConfigTemplate config { get; private set; }

	public static bool needRealNameVerified;

	public static event Action onSignin;

	public static void Init()
	{
		ConfigManager.Initialize();
		config = GameConfigTemplate.Lis()[0];
	}

	public static string GetText(string key, params object[] args)
	{
		return string.Format(StringTemplate.Tem(key).text, args);
	}

	/// <summary>Instantiates the effect prefab under parent (or at the root) and plays its particle systems.</summary>
	public static Transform PlayEffect(string name, Transform parent)
	{
		GameObject effect = YHUtils.Instantiate("Effects/" + name, parent);
		foreach (ParticleSystem particle in effect.GetComponentsInChildren<ParticleSystem>()) {
			particle.Play();
		}
		return effect.transform;
	}

	/// <summary>As PlayEffect; an effect with a lifetime above 0 is destroyed after it.</summary>
	public static Transform PlayITOEffect(string name, Transform parent, float lifetime = 0f)
	{
		Transform effect = PlayEffect(name, parent);
		if (lifetime > 0f) {
			UnityEngine.Object.Destroy(effect.gameObject, lifetime);
		}
		return effect;
	}

	/// <summary>The effect's particles move with custom instead of staying where they were emitted.</summary>
	public static void TranslateEffectSimulationWorldToCustom(Transform effect, Transform custom)
	{
		foreach (ParticleSystem particle in effect.GetComponentsInChildren<ParticleSystem>(true)) {
			if (particle.main.simulationSpace == ParticleSystemSimulationSpace.World) {
				particle.main.simulationSpace = ParticleSystemSimulationSpace.Custom;
				particle.main.customSimulationSpace = custom;
			}
		}
	}

	public static int gem
	{
		get { return PlayerPrefs.GetInt("gem", 0); }
		set {
			PlayerPrefs.SetInt("gem", value);
			PlayerPrefs.Save();
		}
	}

	public static float sensitivityValue
	{
		get { return float.Parse(PlayerPrefs.GetString("sensitivity", "0.15"), System.Globalization.CultureInfo.InvariantCulture); }
		set {
			PlayerPrefs.SetString("sensitivity", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}
	}

	/// <summary>Seconds since 1970, now.</summary>
	public static long nowTime
	{
		get { return DateTimeOffset.Now.ToUnixTimeSeconds(); }
	}

	/// <summary>Seconds since 1970 at the coming local midnight.</summary>
	public static long nextDay00Time
	{
		get { return new DateTimeOffset(DateTime.Today.AddDays(1)).ToUnixTimeSeconds(); }
	}

	public static int signinTimes
	{
		get { return PlayerPrefs.GetInt("signinTimes", 0); }
	}

	/// <summary>Once a day: false from a sign-in until the next local midnight.</summary>
	public static bool canSignin
	{
		get { return nowTime >= long.Parse(PlayerPrefs.GetString("nextSigninTime", "0")); }
	}

	public static void ShowBanner()
	{
		GameApplication.Instance.ShowBanner();
	}

	public static void Track(string eventName, Dictionary<string, object> values)
	{
		GameApplication.Instance.TrackEvent(eventName, values);
	}

	public static void TrackGetEqu(ShopData.ItemType type, string key, QualityTemplate quality, string method)
	{
		var logCheckout = new Dictionary<string, object>();
		logCheckout["type"] = "get";
		logCheckout["equ_id"] = key;
		logCheckout["equ_position"] = type.ToString();
		logCheckout["equ_qua"] = quality.level;
		logCheckout["method"] = method;
		Track("gt_equ_get", logCheckout);
	}
}
