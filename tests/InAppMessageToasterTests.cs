using System;
using System.IO;
using System.Resources;
using WPFToaster.Classes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// 019 WPFToasterEngine: Globals.InvokeFunction (the add-on call behind the toaster's buttons, links,
	/// dynamic text and enabled callback) and the resource ToasterManager reads before showing a toaster.
	/// InvokeFunction loads add-ons from WPFToasterEngine.dll's folder, so those cases run in an AppDomain
	/// based on a temp folder "app" holding WPFToasterEngine.dll and this assembly (the add-on), beside a
	/// folder "app2" holding another copy. InvokeFunction joins folder and name with '\'; a name starting
	/// with "/../app/" lands in the folder both on Windows and on Linux.
	/// </summary>
	public class InAppMessageToasterTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "InAppMessageToasterTests_" + Guid.NewGuid().ToString("N"));

		public InAppMessageToasterTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "app"));
			Directory.CreateDirectory(Path.Combine(dir, "app2"));
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private object[] RunInToasterFolder(CrossAppDomainDelegate step)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string file in new[] { "WPFToasterEngine.dll", "Tests.dll" })
				File.Copy(Path.Combine(bin, file), Path.Combine(dir, "app", file));
			File.Copy(Path.Combine(bin, "Tests.dll"), Path.Combine(dir, "app2", "Tests.dll"));

			AppDomain domain = AppDomain.CreateDomain("toaster", null, new AppDomainSetup { ApplicationBase = Path.Combine(dir, "app") });
			try
			{
				domain.DoCallBack(step);
				return (object[])domain.GetData("result");
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void Toaster_InvokeFunction_CallsTheAddOnMethodWithSplitArguments()
		{
			object[] r = RunInToasterFolder(() => AppDomain.CurrentDomain.SetData("result", new[]
			{
				Globals.InvokeFunction(new[] { "/../app/Tests.dll", "ToasterAddOn", "Join", "a;b;" }),
				Globals.InvokeFunction("/../app/Tests.dll", "ToasterAddOn", "Join", "a;;"),
			}));

			Assert.Equal(new object[] { "a+b", "a+" }, r);
		}

		[Fact]
		public void Toaster_InvokeFunction_RefusesWrongCountOutsideFolderAndUnknownClass()
		{
			object[] r = RunInToasterFolder(() => AppDomain.CurrentDomain.SetData("result", new[]
			{
				Globals.InvokeFunction(new[] { "/../app/Tests.dll", "ToasterAddOn", "Join" }),
				Globals.InvokeFunction(new[] { "/../app/Tests.dll", "ToasterAddOn", "Join", "a;b", "c" }),
				Globals.InvokeFunction(new[] { "/../app2/Tests.dll", "ToasterAddOn", "Join", "a;b" }),
				Globals.InvokeFunction(new[] { "/../app/Tests.dll", "NoSuchAddOn", "Join", "a;b" }),
			}));

			Assert.Equal(new object[] { null, null, null, null }, r);
		}

		[Fact]
		public void Toaster_MetroToastMessage_IsFoundUnderTheNameToasterManagerReads()
		{
			var rmMan = new ResourceManager("WPFToasterEngine.Properties.Resources", typeof(Globals).Assembly);
			string message = rmMan.GetString("IDS_METRO_TOAST_MESSAGE");

			Assert.Contains("Tool Pro", String.Format(message, "Tool Pro"));
		}
	}

	/// <summary>
	/// An add-on as the toaster's templates name them: a public class with a parameterless constructor.
	/// </summary>
	public class ToasterAddOn
	{
		public string Join(string a, string b)
		{
			return a + "+" + b;
		}
	}
}
