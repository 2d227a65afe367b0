// Stand-in for the UI toolkit's (NGUI) NGUIMath helpers the game calls.
public static class NGUIMath
{
	// Wraps the index into 0 .. _max - 1.
	public static int RepeatIndex(int _val, int _max)
	{
		if (_max < 1)
		{
			return 0;
		}
		int r = _val % _max;
		return r < 0 ? r + _max : r;
	}
}
