// Stand-in for the avatar library's RaceLibrary (a scene component): keeps one blank race per name asked for.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class RaceLibrary : MonoBehaviour
	{
		public static RaceLibrary Instance;

		private readonly Dictionary<string, RaceData> races = new Dictionary<string, RaceData>();

		private void Awake()
		{
			Instance = this;
		}

		public RaceData GetRace(string _raceName)
		{
			RaceData race;
			if (!races.TryGetValue(_raceName, out race))
			{
				race = new RaceData(_raceName);
				races[_raceName] = race;
			}
			return race;
		}
	}
}
