using Newtonsoft.Json;

namespace QMSystemRepairTool.Util
{
	public class TConvert
	{
		public static T C<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
