// Stand-in for the engine's UnityEngine.Material: its colour, texture offset and scale; a shader's properties are the ones it was given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		public Vector2 mainTextureOffset = Vector2.zero;

		public Vector2 mainTextureScale = Vector2.one;

		private readonly HashSet<string> properties;

		public Material(params string[] _properties)
		{
			properties = new HashSet<string>(_properties);
		}

		public bool HasProperty(string _name)
		{
			return properties.Contains(_name);
		}
	}
}
