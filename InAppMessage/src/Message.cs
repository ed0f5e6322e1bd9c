/*
 * Models the messages fetched from the server and the resource helpers used by the message UI.
 * Message carries the type tag, and each subclass turns the raw response text into its own fields
 * through ParseMessageInfo. Global.LoadString looks up a localized string under AppCulture,
 * replaces %PRODUCT% with the configured product name and can upper-case the result.
 * LoadStringExtension and BitmapExtension hand those strings and embedded bitmaps to XAML when the
 * markup is parsed.
 */
using System;
using System.Text;
using System.Reflection;
using BELVIVEL.Common;
using System.IO;
using System.Windows;
using System.Globalization;
using System.Windows.Markup;
using WPFData;
using System.Windows.Media;
namespace InAppMessage
{
public abstract class Message
{
	/// <summary>
	/// The numeric values matter because MessageRetriever sends the type to the server as an int in
	/// the query string.
	/// </summary>
	public enum Type
	{
		ApplicationAd = 1,
		SystemTrayAd = 2,
		SubscriptionStatus = 3,
	}
	public Type MessageType { get; set; }

	public abstract void ParseMessageInfo(string messageInfo);
	public Message(Message.Type messageType)
	{
		this.MessageType = messageType;
	}
}
public class AdMessage : Message
{
	public string Title { get; set; }
	public string Html { get; set; }
	public int Height { get; set; }
	public int Width { get; set; }

	/// <summary>
	/// Only the two ad types get a default size; any other type leaves Width and Height at 0.
	/// </summary>
	public AdMessage(Type messageType)
		: base(messageType)
	{
		Title = Global.LoadString("IDS_SUBSCRIPTION_ALERT");
		switch (MessageType)
		{
			case Type.ApplicationAd:
				Width = 668;
				Height = 388;
				break;
			case Type.SystemTrayAd:
				Width = 248;
				Height = 134;
				break;
		}
	}

	/// <summary>
	/// Splits at the first '|' only, so "Sale|&lt;p&gt;a|b&lt;/p&gt;" gives Title "Sale" and Html
	/// "&lt;p&gt;a|b&lt;/p&gt;". With no '|' neither property changes, so Title keeps its localized
	/// default and Html stays null.
	/// </summary>
	public override void ParseMessageInfo(string messageInfo)
	{
		int index = messageInfo.IndexOf('|');
		if (-1 != index)
		{
			this.Title = messageInfo.Substring(0, index);
			this.Html = messageInfo.Substring(index + 1);
		}
	}
}
public static class Global
{
	public static CultureInfo AppCulture
	{
		get;
		set;
	}

	public static string LoadString(string stringId, LoadStringTransform stringTransform = LoadStringTransform.None)
	{
		string localizedString = Properties.Resources.ResourceManager.GetString(stringId, Global.AppCulture);

		// Perform all string substitutions.
		localizedString = localizedString.Replace("%PRODUCT%", Config.ProductName);

		// AppCulture is used for upper-casing as well as lookup, so the Upper flag needs it set.
		if (stringTransform.HasFlag(LoadStringTransform.Upper))
		{
			localizedString = Global.AppCulture.TextInfo.ToUpper(localizedString);
		}

		return localizedString;
	}
}

[MarkupExtensionReturnType(typeof(string))]
public class LoadStringExtension : MarkupExtension
{
	public LoadStringExtension(string strStringID)
	{
		m_strStringID = strStringID;
		m_eTransform = LoadStringTransform.None;
	}

	public LoadStringExtension(string strStringID, LoadStringTransform eTransform)
	{
		m_strStringID = strStringID;
		m_eTransform = eTransform;
	}

	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		return Global.LoadString(m_strStringID, m_eTransform);
	}

	private string m_strStringID;

	private LoadStringTransform m_eTransform;
}

/// <summary>
/// Marked as flags so transforms can be combined; LoadString tests them with HasFlag.
/// </summary>
[Flags]
public enum LoadStringTransform
{
	None = 0x0,
	Upper = 0x2,
}
[MarkupExtensionReturnType(typeof(System.Windows.Media.Imaging.BitmapImage))]
public class BitmapExtension : MarkupExtension
{
	private BitmapExtension() { }

	public BitmapExtension(string path)
	{
		Path = path;

		// Default behavior is to load the bitmap at its native size.
		Width = 0;
		Height = 0;
	}

	public string Path { get; set; }

	public int Width { get; set; }

	public int Height { get; set; }

	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		// Zero Width and Height from the constructor mean the bitmap is loaded at its native size.
		ImageUtilities imageUtils = new ImageUtilities(Assembly.GetExecutingAssembly(), true);

		return imageUtils.Load<System.Drawing.Bitmap, System.Windows.Media.Imaging.BitmapImage>(Path, Width, Height, 0);
	}
}
}
