using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace QmToolPro.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.8.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default => defaultInstance;

		[ApplicationScopedSetting]
		[DefaultSettingValue("https://api.example")]
		public string ApiHost => (string)this["ApiHost"];
	}
}
