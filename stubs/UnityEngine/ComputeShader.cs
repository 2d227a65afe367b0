// Stand-in for the engine's UnityEngine.ComputeShader: nothing runs on a GPU here
// (SystemInfo.supportsComputeShaders is false, so callers never dispatch).
namespace UnityEngine
{
	public class ComputeShader : Object
	{
		public int FindKernel(string _name)
		{
			return 0;
		}

		public void SetBuffer(int _kernelIndex, string _name, ComputeBuffer _buffer)
		{
		}

		public void SetInt(string _name, int _value)
		{
		}

		public void SetFloat(string _name, float _value)
		{
		}

		public void GetKernelThreadGroupSizes(int _kernelIndex, out uint _x, out uint _y, out uint _z)
		{
			_x = 1;
			_y = 1;
			_z = 1;
		}

		public void Dispatch(int _kernelIndex, int _threadGroupsX, int _threadGroupsY, int _threadGroupsZ)
		{
		}
	}
}
