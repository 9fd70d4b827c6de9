namespace QmToolPro.Util
{
	public enum LogType
	{
		Log,
		ErrorLog
	}
}
