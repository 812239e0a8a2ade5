using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vehicle skins by name, loaded from Resources once and kept until cleanMemory.
/// </summary>
public class TextureCache
{
	private static Dictionary<string, Material> _cache = new Dictionary<string, Material>();
	
	public static Material getTexture(string inName)
	{
		Material mat;
		if (!_cache.TryGetValue(inName, out mat))
		{
			mat = Resources.Load(inName, typeof(Material)) as Material;
			if (mat == null)
				Debug.LogError("TextureCache: no material " + inName);
			_cache[inName] = mat;
		}
		return mat;
	}
	
	public static void cleanMemory()
	{
		_cache.Clear();
	}
	
	public static void unloadUnused()
	{
		cleanMemory();
		Resources.UnloadUnusedAssets();
	}
}
