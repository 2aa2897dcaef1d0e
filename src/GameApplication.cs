/*
 * Boots the game as the application component. On Awake it records itself as the singleton, hooks
 * language and sound lookups, and starts the game manager, task manager and login. It then sets up
 * notifications, starts real-name checks or chooses an ad network depending on the build channel,
 * and loads the startup scene. Each focus change clears the reminder notifications, and losing
 * focus schedules three new ones.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameApplication : YHApplicationImp
{
    private static GameApplication _instance;

    public static GameApplication Instance
    {
        get
        {
            // When no instance exists yet, this adds the component to a new GameObject.
            // AddComponent runs Awake at once, and Awake stores the new instance for later calls.
            return _instance != null ? _instance : new GameObject().AddComponent<GameApplication>();
        }
    }

    public static string StartupScene = "GameScene";

    protected override void Awake()
    {
        _instance = this;

        base.Awake();
        
        // Remaps the configured language. For example, "chinese" on a device set to Traditional
        // Chinese becomes "chinesetraditional", the lowercased enum name; every other value passes
        // through unchanged.
        ConfigManager.onLanguageConvert += delegate (string language)
        {
            if (language == "chinese" && Application.systemLanguage == SystemLanguage.ChineseTraditional) {
                return Application.systemLanguage.ToString().ToLower();
            }
            return language;
        };

        Application.targetFrameRate = 60;

        SampleSound2D.OnKey2Audio = Sound2DKey2AudioProxy.OnKey2Audio;
        SampleSound2D.OnKey2AudioNoParam = Sound2DKey2AudioProxy.OnKey2AudioNoParam;
        GameManager.Init();
        gameObject.AddComponent<TaskManager>();
        Login();
        Input.multiTouchEnabled = false;

        RegisterLocalNotification();

        // Only these two channels get extra startup work; every other channel skips both real-name
        // checks and the country lookup.
        if (channel == Channel.android_jrtt) {
            LauchRealNameSystem();
        } else if (channel == Channel.ios_appstore) {
            StartCoroutine(IPAddressTest());
        }

        Shader.DisableKeyword("_CURVED_SHADOW");

        // Setting StartupScene to an empty string before Awake skips the automatic scene load.
        if (StartupScene != string.Empty) {
            LoadingScene.GotoScene(StartupScene, "LoadingScene");
        }
    }

    /// <summary>
    /// Picks the ad type from the country code returned by a public IP-geolocation service. A
    /// request error, bad JSON or a missing field falls back to the default ad type. Code "cn" uses
    /// the other ad type and also starts real-name checks.
    /// </summary>
    IEnumerator IPAddressTest()
    {
        WWW call = new WWW("http://ip-api.com/json/");
        yield return call;
        if (call.error != null) {
            ManuallyInitializeAds(AdsType.YH_APPLOVING_ADS);
        } else {
            try {
                JsonData response = LitJson.JsonMapper.ToObject(call.text);
                string countryCode = response["countryCode"].ToString().ToLower();
                if (countryCode == "cn") {
                    ManuallyInitializeAds(AdsType.YH_LIGHTGAME_ADS);
                    LauchRealNameSystem();
                } else {
                    ManuallyInitializeAds(AdsType.YH_APPLOVING_ADS);
                }
            } catch {
                ManuallyInitializeAds(AdsType.YH_APPLOVING_ADS);
            }
        }
    }

    void LauchRealNameSystem()
    {
        // The handler is attached before the service is registered, so it is in place for any
        // notification the service raises. Only a definite Adult or NotAdult policy clears the
        // verification requirement, but every notification still reaches the dialog.
        onAntiAddictionNotified += delegate (YHApplication.AntiAddictionResultModel model)
        {
            YHApplication.AntiAddictionPolicy policy = model.antiAddictionPolicy;
            if (policy == YHApplication.AntiAddictionPolicy.Adult || policy == YHApplication.AntiAddictionPolicy.NotAdult) {
                GameManager.needRealNameVerified = false;
            }
            RealNameDialog.AntiAddictionNotified(model);
        };
        RegisterAntiAddictionService();
        GetRealNameVerifiedInfo(delegate (YHApplication.RealNameVerifiedModel model)
        {
            // Marks verification as needed when the check reports the player unverified; a
            // verified result leaves the flag as it was.
            if (!model.isRealNameVerified) {
                GameManager.needRealNameVerified = true;
            }
        });
    }

    void OnApplicationFocus(bool isFocus)
    {
        // Runs on every focus change, so regaining focus removes pending reminders. Losing focus
        // schedules the three localized reminder texts again.
        ClearAllLocalNotifications();
        if (!isFocus) {
            AddCommonLocalNotifications(
                MessageTemplate.Tem("notify:nextday").text.text, 
                MessageTemplate.Tem("notify:thirdday").text.text, 
                MessageTemplate.Tem("notify:fourthday").text.text);
        }
    }
}
