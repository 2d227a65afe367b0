public class SdtdConsole
{
	public static readonly SdtdConsole Instance = new SdtdConsole();

	public void Output(string _line)
	{
		// Console lines land in the log as info lines.
		Log.Out(_line);
	}
}
