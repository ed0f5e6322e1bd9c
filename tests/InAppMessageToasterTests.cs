using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using InAppMessage;
using WPFToaster.Classes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// 022 InAppMessage: AdMessage as MessageRetriever builds it from a server reply, and Global.LoadString
	/// (its strings through 012 Config and the INI stand-in). Mono has no PresentationFramework, yet the
	/// ResourceManager reads InAppMessage's assembly attributes, ThemeInfo among them; these cases run in
	/// an AppDomain of their own where that one attribute and its enum are answered by an in-memory
	/// assembly.
	/// 019 WPFToasterEngine: Globals.InvokeFunction (the add-on call behind the toaster's buttons, links,
	/// dynamic text and enabled callback) and the resource ToasterManager reads before showing a toaster.
	/// InvokeFunction loads add-ons from WPFToasterEngine.dll's folder, so those cases run in an AppDomain
	/// based on a temp folder "app" holding WPFToasterEngine.dll, this assembly and an add-on, beside a folder "app2"
	/// holding another copy of the add-on. InvokeFunction joins folder and name with '\'; a name starting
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

		private static object[] RunInDomain(string baseDirectory, CrossAppDomainDelegate step, Func<object[]> data = null)
		{
			AppDomain domain = AppDomain.CreateDomain("isolated", null, new AppDomainSetup { ApplicationBase = baseDirectory });
			try
			{
				domain.SetData("step", data);
				domain.DoCallBack(step);
				return (object[])domain.GetData("result");
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		private static object[] RunInAppMessage(Func<object[]> step)
		{
			return RunInDomain(AppDomain.CurrentDomain.BaseDirectory, () =>
			{
				AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationFramework,") ? ThemeInfoOnly() : null;
				AppDomain.CurrentDomain.SetData("result", ((Func<object[]>)AppDomain.CurrentDomain.GetData("step"))());
			}, step);
		}

		private static AssemblyBuilder themeInfoOnly;

		private static Assembly ThemeInfoOnly()
		{
			if (null == themeInfoOnly)
			{
				themeInfoOnly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
				ModuleBuilder module = themeInfoOnly.DefineDynamicModule("PresentationFramework");
				EnumBuilder location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
				Type locationType = location.CreateType();
				TypeBuilder attribute = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public, typeof(Attribute));
				ILGenerator il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { locationType, locationType }).GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
				il.Emit(OpCodes.Ret);
				attribute.CreateType();
			}
			return themeInfoOnly;
		}

		[Fact]
		public void InAppMessage_AdMessage_SizeAndTitleFollowTheType()
		{
			object[] r = RunInAppMessage(() =>
			{
				var applicationAd = new AdMessage(Message.Type.ApplicationAd);
				var trayAd = new AdMessage(Message.Type.SystemTrayAd);
				return new object[] { applicationAd.Width, applicationAd.Height, trayAd.Width, trayAd.Height, trayAd.Title };
			});

			Assert.Equal(new object[] { 668, 388, 248, 134, "Product Subscription Is Out Of Date" }, r);
		}

		[Fact]
		public void InAppMessage_ParseMessageInfo_SplitsTitleAndHtmlAtTheFirstBar()
		{
			object[] r = RunInAppMessage(() =>
			{
				var ad = new AdMessage(Message.Type.ApplicationAd);
				ad.ParseMessageInfo("Renew now|<p>a|b</p>");
				string title = ad.Title, html = ad.Html;
				ad.ParseMessageInfo("<p>no title</p>");
				return new object[] { title, html, ad.Title, ad.Html };
			});

			Assert.Equal(new object[] { "Renew now", "<p>a|b</p>", "Renew now", "<p>a|b</p>" }, r);
		}

		[Fact]
		public void InAppMessage_LoadString_UpperUsesTheAppCulture()
		{
			object[] r = RunInAppMessage(() =>
			{
				Global.AppCulture = CultureInfo.InvariantCulture;
				return new object[] { Global.LoadString("IDS_SUBSCRIPTION_ALERT", LoadStringTransform.Upper) };
			});

			Assert.Equal(new object[] { "PRODUCT SUBSCRIPTION IS OUT OF DATE" }, r);
		}

		private object[] RunInToasterFolder(CrossAppDomainDelegate step)
		{
			foreach (string file in new[] { "WPFToasterEngine.dll", "Tests.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, "app", file));
			SaveAddOn(Path.Combine(dir, "app"));
			File.Copy(Path.Combine(dir, "app", "ToasterAddOn.dll"), Path.Combine(dir, "app2", "ToasterAddOn.dll"));
			return RunInDomain(Path.Combine(dir, "app"), step);
		}

		/// <summary>
		/// Writes ToasterAddOn.dll, an add-on as the toaster's templates name them: public class
		/// AddOns.ToasterAddOn with a parameterless constructor and string Join(string a, string b) = a + "+" + b.
		/// </summary>
		private static void SaveAddOn(string folder)
		{
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ToasterAddOn"), AssemblyBuilderAccess.Save, folder);
			TypeBuilder type = assembly.DefineDynamicModule("ToasterAddOn", "ToasterAddOn.dll").DefineType("AddOns.ToasterAddOn", TypeAttributes.Public);
			type.DefineDefaultConstructor(MethodAttributes.Public);
			ILGenerator il = type.DefineMethod("Join", MethodAttributes.Public, typeof(string), new[] { typeof(string), typeof(string) }).GetILGenerator();
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Ldstr, "+");
			il.Emit(OpCodes.Ldarg_2);
			il.Emit(OpCodes.Call, typeof(string).GetMethod("Concat", new[] { typeof(string), typeof(string), typeof(string) }));
			il.Emit(OpCodes.Ret);
			type.CreateType();
			assembly.Save("ToasterAddOn.dll");
		}

		[Fact]
		public void Toaster_InvokeFunction_CallsTheAddOnMethodWithSplitArguments()
		{
			object[] r = RunInToasterFolder(() => AppDomain.CurrentDomain.SetData("result", new[]
			{
				Globals.InvokeFunction(new[] { "/../app/ToasterAddOn.dll", "ToasterAddOn", "Join", "a;b;" }),
				Globals.InvokeFunction("/../app/ToasterAddOn.dll", "ToasterAddOn", "Join", "a;;"),
			}));

			Assert.Equal(new object[] { "a+b", "a+" }, r);
		}

		[Fact]
		public void Toaster_InvokeFunction_RefusesWrongCountOutsideFolderAndUnknownClass()
		{
			object[] r = RunInToasterFolder(() => AppDomain.CurrentDomain.SetData("result", new[]
			{
				Globals.InvokeFunction(new[] { "/../app/ToasterAddOn.dll", "ToasterAddOn", "Join" }),
				Globals.InvokeFunction(new[] { "/../app/ToasterAddOn.dll", "ToasterAddOn", "Join", "a;b", "c" }),
				Globals.InvokeFunction(new[] { "/../app2/ToasterAddOn.dll", "ToasterAddOn", "Join", "a;b" }),
				Globals.InvokeFunction(new[] { "/../app/ToasterAddOn.dll", "NoSuchAddOn", "Join", "a;b" }),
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
}
