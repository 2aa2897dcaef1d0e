/*
 * Holds the physics layer numbers used by game objects, measures road segments from their mesh
 * bounds, and sets the global shadow-map texture and parameters for shaders.
 */
using UnityEngine;

public class GameWorldUtils
{
	public const int Layer_Wheel = 9;
	public const int Layer_Road = 10;
	public const int Layer_Motor = 11;
	public const int Layer_Gem = 12;
	public const int Layer_AccelerationRibbon = 13;
	
	public const int Layer_Walker = 14;
	public const int Layer_Vehicle = 15;
	public const int Layer_Rocket = 16;
	public const int Layer_Grenade = 17;
	
	public const int Layer_Obstacle = 18;
	public const int Layer_SlowZone = 19;
	
	public static Vector3 CalcMapSegmentSize(GameObject go)
	{
		// boundsMin collects the smallest bounds corner and boundsMax the largest, so their
		// difference is the combined extent of all meshes.
		Vector3 boundsMin = Vector3.one * float.MaxValue;
		Vector3 boundsMax = Vector3.one * float.MinValue;
		
		MeshRenderer[] rs = go.GetComponentsInChildren<MeshRenderer>();
		
		foreach(MeshRenderer r in rs)
		{
			boundsMin = Vector3.Min (boundsMin, r.bounds.min);
			boundsMax = Vector3.Max (boundsMax, r.bounds.max);
		}
		
		return boundsMax-boundsMin;
	}
	
	public static int CalcMapSegmentLength(GameObject go)
	{
		// Adding 0.1 before truncating keeps a size just under a whole number from losing a unit:
		// 19.95 gives 20, and 20.0 also gives 20.
		return (int)(CalcMapSegmentSize (go).z + 0.1f);
	}

	public static void SetDefaultShadowMap()
	{
		SetShadowMap (Resources.Load<Texture> ("DefaultShadowMap"), 1f, 1f, 0f);
	}

	public static void SetShadowMap(Texture tex, float width, float height, float offset)
	{
		// hideFlags keep the new texture from being freed as an unused asset, while the previous
		// global texture is unloaded when a different one replaces it.
		if (tex) tex.hideFlags = HideFlags.DontUnloadUnusedAsset;

		Texture globalShadowMap = Shader.GetGlobalTexture ("_Global_ShadowMap");

		if (globalShadowMap && globalShadowMap != tex)
		{
			Resources.UnloadAsset (globalShadowMap);
		}

		Shader.SetGlobalTexture ("_Global_ShadowMap", tex);
		Shader.SetGlobalFloat ("_Global_ShadowMap_Width", width);
		Shader.SetGlobalFloat ("_Global_ShadowMap_Height", height);
		Shader.SetGlobalFloat ("_Global_ShadowMap_Offset", offset);
	}
}
