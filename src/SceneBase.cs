/*
 * Base for scene controllers. Awake resets the time scale, zeroes the global curvature shader
 * values except Y in the game scene, shows the banner, starts background audio and restores
 * default shadows; an override that skips base.Awake skips all of this.
 */
using UnityEngine;

public abstract class SceneBase : MonoBehaviour 
{
	public enum Page
	{
		GameScene,
		MotorcycleScene,
		EditorScene,
		WeaponScene
	};

	protected abstract Page page { get; }

	protected virtual void Awake()
	{
		Time.timeScale = 1f;

		Shader.SetGlobalFloat("_Global_WorldCurved_Y", page == Page.GameScene ? -14 : 0);
		Shader.SetGlobalFloat("_Global_WorldCurved_X", 0f);
		Shader.SetGlobalFloat("_Global_WorldCurved_Z", 0f);
		GameManager.ShowBanner();
		SampleSound2D.PlayBackground("2001");
		GameWorldUtils.SetDefaultShadowMap();
	}

	protected virtual void Start()
	{

	}

	protected virtual void Update()
	{

	}

	protected virtual void OnDestroy()
	{

	}
}
