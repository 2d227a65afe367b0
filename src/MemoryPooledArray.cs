using System.Collections.Generic;

// Arrays handed out by power-of-two size and taken back for reuse.
public class MemoryPooledArray<T>
{
	private readonly Dictionary<int, Stack<T[]>> free = new Dictionary<int, Stack<T[]>>();

	public T[] Alloc(int _minSize)
	{
		// Rounds up to a power of two of at least 16: 100 gives 128, 0 gives 16.
		int size = 16;
		while (size < _minSize)
		{
			size <<= 1;
		}
		lock (free)
		{
			Stack<T[]> stack;
			if (free.TryGetValue(size, out stack) && stack.Count > 0)
			{
				// Reused arrays keep their old contents.
				return stack.Pop();
			}
		}
		return new T[size];
	}

	public void Free(T[] _array)
	{
		int size = _array.Length;
		if (size < 16 || (size & (size - 1)) != 0)
		{
			return;
		}
		lock (free)
		{
			Stack<T[]> stack;
			if (!free.TryGetValue(size, out stack))
			{
				stack = new Stack<T[]>();
				free[size] = stack;
			}
			stack.Push(_array);
		}
	}
}
