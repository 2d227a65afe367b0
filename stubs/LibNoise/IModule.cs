// Replacement for the noise library's IModule: anything that gives a value at a point in space.
namespace LibNoise
{
	public interface IModule
	{
		double GetValue(double x, double y, double z);
	}
}
