// A value read from the data files.
public class DataItem<T>
{
	public T Value;

	public DataItem(T _value)
	{
		this.Value = _value;
	}
}
