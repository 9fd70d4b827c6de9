namespace QMSystemRepairTool.Model
{
	public class ShopMsgResult
	{
		public string uniqCode { get; set; }

		public string sellerId { get; set; }

		public string storeId { get; set; }
	}
}
