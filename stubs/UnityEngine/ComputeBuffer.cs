// Stand-in for the engine's UnityEngine.ComputeBuffer: holds the data set on it.
using System;

namespace UnityEngine
{
	public class ComputeBuffer : IDisposable
	{
		private Array data;

		public ComputeBuffer(int _count, int _stride)
		{
		}

		public void SetData(Array _data)
		{
			data = (Array)_data.Clone();
		}

		public void GetData(Array _data)
		{
			if (data != null)
			{
				Array.Copy(data, _data, Math.Min(data.Length, _data.Length));
			}
		}

		public void Dispose()
		{
			data = null;
		}
	}
}
