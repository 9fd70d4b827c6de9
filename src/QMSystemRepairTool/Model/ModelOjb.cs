namespace QMSystemRepairTool.Model
{
	public class ModelOjb<T>
	{
		public bool status { get; set; }

		public string message { get; set; }

		public T data { get; set; }
	}
}
