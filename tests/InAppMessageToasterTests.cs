using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using InAppMessage;
using WPFToaster.Classes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// InAppMessage: MessageRetriever fetching a message from a local server, AdMessage as it builds it
	/// from a server reply, and Global.LoadString (its strings through WPFCommon Config and the INI stand-in).
	/// Mono has no PresentationFramework, yet the ResourceManager reads InAppMessage's assembly attributes,
	/// ThemeInfo among them; nor PresentationCore, which Url's RoutedCommand and StatusMessage's Color
	/// fields need loaded. These cases run in an AppDomain of their own where those types (and ThemeInfo's
	/// enum) are answered by an in-memory assembly; the retrieval runs in a temp folder "app" whose
	/// Product.cfg points [URL] InAppMessaging at the server.
	/// WPFToasterEngine: Globals.InvokeFunction (the add-on call behind the toaster's buttons, links,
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

		private static object[] RunInAppMessage(Func<object[]> step, string baseDirectory = null)
		{
			return RunInDomain(baseDirectory ?? AppDomain.CurrentDomain.BaseDirectory, () =>
			{
				AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationFramework,") || args.Name.StartsWith("PresentationCore,") ? WpfStandIn() : null;
				AppDomain.CurrentDomain.SetData("result", ((Func<object[]>)AppDomain.CurrentDomain.GetData("step"))());
			}, step);
		}

		private static AssemblyBuilder wpfStandIn;

		private static Assembly WpfStandIn()
		{
			if (null == wpfStandIn)
			{
				wpfStandIn = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
				ModuleBuilder module = wpfStandIn.DefineDynamicModule("PresentationFramework");
				EnumBuilder location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
				Type locationType = location.CreateType();
				TypeBuilder attribute = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public, typeof(Attribute));
				ILGenerator il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { locationType, locationType }).GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
				il.Emit(OpCodes.Ret);
				attribute.CreateType();
				TypeBuilder command = module.DefineType("System.Windows.Input.RoutedCommand", TypeAttributes.Public);
				il = command.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string), typeof(Type) }).GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
				il.Emit(OpCodes.Ret);
				command.CreateType();
				module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)).CreateType();
			}
			return wpfStandIn;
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

		[Fact]
		public void InAppMessage_GetMessage_AsksTheConfiguredAddressForItsTypeAndReturnsTheReply()
		{
			var port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			string address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
			port.Stop();
			foreach (string file in new[] { "WPFCommon.dll", "WPFData.dll", "InAppMessage.exe", "Tests.dll", "libkernel32.so" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, "app", file));
			File.WriteAllLines(Path.Combine(dir, "app", "Product.cfg"), new[] { "[URL]", "InAppMessaging=" + address + "ad.php" });

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(address);
				listener.Start();
				Task<string> served = listener.GetContextAsync().ContinueWith(t =>
				{
					byte[] reply = System.Text.Encoding.UTF8.GetBytes("Renew now|<p>x</p>");
					t.Result.Response.OutputStream.Write(reply, 0, reply.Length);
					t.Result.Response.Close();
					return t.Result.Request.Url.PathAndQuery;
				});
				object[] r = RunInAppMessage(() =>
				{
					var done = new ManualResetEvent(false);
					Message message = null;
					new MessageRetriever().GetMessage(Message.Type.SystemTrayAd, m => { message = m; done.Set(); });
					done.WaitOne(TimeSpan.FromSeconds(10));
					var ad = message as AdMessage;
					return new object[] { ad?.Title, ad?.Html };
				}, Path.Combine(dir, "app"));

				Assert.Equal(new object[] { "Renew now", "<p>x</p>" }, r);
				Assert.True(served.Wait(10000));
				Assert.Matches(@"^/ad\.php\?SN=[^&]*&type=2&version=", served.Result);
			}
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
