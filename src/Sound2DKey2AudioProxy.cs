/// <summary>Resolves the sound keys that the game plays to clip paths through SoundTemplate.</summary>
public static class Sound2DKey2AudioProxy
{
	public static string OnKey2Audio(string key, out float volume)
	{
		SoundTemplate sound = SoundTemplate.Tem(key);
		volume = sound != null ? sound.volume : 1f;
		return sound != null ? sound.path : null;
	}

	public static string OnKey2AudioNoParam(string key)
	{
		float volume;
		return OnKey2Audio(key, out volume);
	}
}
