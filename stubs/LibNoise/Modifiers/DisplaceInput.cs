// Replacement for the noise library's DisplaceInput modifier: moves each point by the values of
// three displacement sources, then samples the source there.
namespace LibNoise.Modifiers
{
	public class DisplaceInput : IModule
	{
		public IModule SourceModule;
		public IModule XDisplaceModule;
		public IModule YDisplaceModule;
		public IModule ZDisplaceModule;

		public DisplaceInput(IModule _sourceModule, IModule _xDisplaceModule, IModule _yDisplaceModule, IModule _zDisplaceModule)
		{
			SourceModule = _sourceModule;
			XDisplaceModule = _xDisplaceModule;
			YDisplaceModule = _yDisplaceModule;
			ZDisplaceModule = _zDisplaceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(x + XDisplaceModule.GetValue(x, y, z), y + YDisplaceModule.GetValue(x, y, z), z + ZDisplaceModule.GetValue(x, y, z));
		}
	}
}
