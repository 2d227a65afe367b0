// A list whose items array comes from a memory pool.
public class ArrayListMP<T>
{
	public T[] Items;

	public int Count;

	public ArrayListMP(MemoryPooledArray<T> _pool, int _minSize)
	{
		Items = _pool.Alloc(_minSize);
	}
}
