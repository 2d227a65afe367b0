using System.Collections.Generic;

public class MemoryPooledObject<T> where T : class, IMemoryPoolableObject, new()
{
	private readonly Stack<T> pool = new Stack<T>();

	private readonly int maxCapacity;

	public MemoryPooledObject(int _maxCapacity)
	{
		maxCapacity = _maxCapacity;
	}

	public T AllocSync(bool _bReset)
	{
		T obj = null;
		lock (pool)
		{
			if (pool.Count > 0)
			{
				obj = pool.Pop();
			}
		}
		if (obj == null)
		{
			// Fresh objects skip Reset; reused ones are reset only if _bReset.
			return new T();
		}
		if (_bReset)
		{
			obj.Reset();
		}
		return obj;
	}

	public void FreeSync(T _obj)
	{
		_obj.Reset();
		lock (pool)
		{
			if (pool.Count < maxCapacity)
			{
				pool.Push(_obj);
			}
			else
			{
				// Beyond maxCapacity the object is cleaned up, not kept.
				_obj.Cleanup();
			}
		}
	}
}
