// Stand-in for the avatar library's RaceData: a named body type.
namespace UMA
{
	public class RaceData
	{
		public string raceName;

		public RaceData(string _raceName)
		{
			raceName = _raceName;
		}
	}
}
