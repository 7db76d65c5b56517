//屏幕上的调试信息，AODOffsetTo写入
public class Console
{
	/// <summary>
	/// Static, so every reader shares this one string; null until written.
	/// </summary>
	public static string consoleStr;
}
