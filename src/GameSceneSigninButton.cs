/*
 * Shows a dot hint on this button while sign-in is allowed and fewer sign-ins are recorded than
 * there are sign-in template entries. The hint is rechecked every second and on each sign-in
 * event.
 */
using UnityEngine;

public class GameSceneSigninButton : MonoBehaviour
{
	private GameObject mHomeDotHint;
	private int mMaxSigninTimes;

	void Start () 
	{
		InvokeRepeating("OnTickBySecond", 0, 1);
		mHomeDotHint = YHUtils.Instantiate("UI/Prefabs/HomeDotHint", transform);
		mMaxSigninTimes = SigninTemplate.Dic().Count;
		GameManager.onSignin += OnTickBySecond;
	}

	void OnDestroy()
	{
		GameManager.onSignin -= OnTickBySecond;
	}

	void OnTickBySecond()
	{
		mHomeDotHint.SetActive(GameManager.signinTimes < mMaxSigninTimes && GameManager.canSignin);
	}
}
