namespace QMSystemRepairTool.Model
{
	public class RequestData<T>
	{
		public T data { get; set; }

		public RequestData(T data)
		{
			this.data = data;
		}
	}
}
