using System.Threading.Tasks;
using QMSystemRepairTool.Model;
using QMSystemRepairTool.Util;
using QmToolPro.Properties;
using Xunit;

namespace QmToolPro.Tests
{
	public class CheckCodeTests : IClassFixture<StubServer>
	{
		private readonly StubServer stub;

		public CheckCodeTests(StubServer stub)
		{
			this.stub = stub;
		}

		// The calls that BtnLogin_Click and CheckCode make.
		private static ModelOjb<ShopMsgResult> Login(string code)
		{
			TaskCompletionSource<string> answer = new TaskCompletionSource<string>();
			HttpHelperPro.AsynPost(new RequestData<string>(code), answer.SetResult, Api.checkCode, false);
			Assert.True(answer.Task.Wait(10000));
			return TConvert.C<ModelOjb<ShopMsgResult>>(answer.Task.Result);
		}

		[Fact]
		public void KnownCodeGivesItsShop()
		{
			ModelOjb<ShopMsgResult> result = Login("100002");
			Assert.True(result.status);
			Assert.Equal("QM100002", result.data.uniqCode);
			Assert.Equal("5001", result.data.sellerId);
			Assert.Equal("80002", result.data.storeId);
		}

		[Theory]
		[InlineData("999999", "门店码不存在")]
		[InlineData("", "门店码不能为空")]
		public void RefusedCodeGivesTheServersMessage(string code, string message)
		{
			ModelOjb<ShopMsgResult> result = Login(code);
			Assert.False(result.status);
			Assert.Equal(message, result.message);
		}

		[Fact]
		public void HostWhereNothingListensGivesAnError()
		{
			Settings.Default["ApiHost"] = "http://127.0.0.1:" + StubServer.FreePort();
			try
			{
				ModelOjb<ShopMsgResult> result = Login("100001");
				Assert.False(result.status);
				Assert.False(string.IsNullOrEmpty(result.message));
			}
			finally
			{
				Settings.Default["ApiHost"] = stub.Server.Url.TrimEnd('/');
			}
		}
	}
}
