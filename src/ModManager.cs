using System.Collections.Generic;
using System.Reflection;

public static class ModManager
{
	private static readonly List<Assembly> loadedAssemblies = new List<Assembly>();

	public static List<Assembly> GetLoadedAssemblies()
	{
		// A copy, so callers cannot change the loaded list.
		return new List<Assembly>(loadedAssemblies);
	}
}
