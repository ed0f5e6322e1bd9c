/*
 * Turns bracket-tagged text into formatted WPF text. When Text changes, it escapes XAML characters
 * and rewrites each tag pair as an inline element. It then wraps the result in a TextBlock, parses
 * it with XamlReader and shows it as Content. TextWrapping and LineHeight are copied onto that
 * TextBlock whenever it is rebuilt, and their own callbacks update it later.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Text.RegularExpressions;

namespace BELVIVEL.Controls
{
	public class TextBlockEx : ContentControl
	{
		// Using a DependencyProperty as the backing store for TextProperty.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlockEx), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure, OnTextChanged));
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlockEx), new FrameworkPropertyMetadata(TextWrapping.NoWrap, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure, OnTextWrappingChanged));
		public TextWrapping TextWrapping
		{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

		public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register("LineHeight", typeof(double), typeof(TextBlockEx), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure, OnLineHeightChanged));
		public double LineHeight
		{
			get { return (double)GetValue(LineHeightProperty); }
			set { SetValue(LineHeightProperty, value); }
		}

		// Change is done in c# before the frame is even rendered
		// So there's no point in polluting the xaml with changing default values and bindings.
		// In a template it should look like: <controls:TextBlockEx Text="{Binding texts}" />
		private static void OnTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var control = source as TextBlockEx;
			var newValue = e.NewValue as string ?? string.Empty;
			// Escaping has to run before the tag rewrites. Otherwise a literal "<" typed in Text
			// would break the XAML, and the escaping would also mangle the angle brackets that the
			// tags below produce.
			newValue = newValue.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			newValue = Regex.Replace(newValue, @"\[br/\]", "<LineBreak/>");
			// Matching is lazy, so each opening tag pairs with the nearest closing tag. "[b]a[/b]
			// [b]c[/b]" becomes two Bold runs. Because "." skips newlines, a tag pair split across
			// lines stays unconverted.
			newValue = Regex.Replace(newValue, @"\[b\](.*?)\[/b\]", "<Bold>$1</Bold>");
			newValue = Regex.Replace(newValue, @"\[(FontFamily='.*?')\](.*?)\[/FontFamily\]", "<Span $1>$2</Span>");
			newValue = Regex.Replace(newValue, @"\[i\](.*?)\[/i\]", "<Italic>$1</Italic>");
			newValue = Regex.Replace(newValue, @"\[u\](.*?)\[/u\]", "<Underline>$1</Underline>");
			newValue = Regex.Replace(newValue, @"\[\^\](.*?)\[/\^]", "<Span BaselineAlignment=\"TextTop\">$1</Span>");
			// The backreference makes the closing tag repeat the number, so "[20]x[/20]" becomes a
			// Span with FontSize 20 and "[20]x[/2]" is left as text.
			newValue = Regex.Replace(newValue, @"\[(\d+)\](.*?)\[/\1\]", "<Span FontSize=\"$1\">$2</Span>");
			// Scaled sizes use FontSize at the moment Text changes. For example, 12 becomes 9.6,
			// and a later FontSize change does not rescale them. InvariantCulture keeps the
			// decimal point that XAML expects.
			newValue = Regex.Replace(newValue, @"\[\-\](.*?)\[/\-\]", "<Span FontSize=\"" + (control.FontSize * 0.8).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			newValue = Regex.Replace(newValue, @"\[\-\-\](.*?)\[/\-\-\]", "<Span FontSize=\"" + (control.FontSize * 0.7).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			newValue = Regex.Replace(newValue, @"\[\-\-\-\](.*?)\[/\-\-\-\]", "<Span FontSize=\"" + (control.FontSize * 0.6).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			newValue = Regex.Replace(newValue, @"\[\+\](.*?)\[/\+\]", "<Span FontSize=\"" + (control.FontSize * 1.5).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			newValue = Regex.Replace(newValue, @"\[\+\+\](.*?)\[/\+\+\]", "<Span FontSize=\"" + (control.FontSize * 2.0).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			newValue = Regex.Replace(newValue, @"\[\+\+\+\](.*?)\[/\+\+\+\]", "<Span FontSize=\"" + (control.FontSize * 2.75).ToString(CultureInfo.InvariantCulture) + "\">$1</Span>");
			// Takes six or eight hex digits, so "[#FF0000]x[/#FF0000]" colours x red. The closing
			// tag must repeat the same code.
			newValue = Regex.Replace(newValue, @"\[(#[0-9a-fA-F]{6,8})\](.*?)\[/\1\]", "<Span Foreground=\"$1\">$2</Span>");
			newValue = "<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" + newValue + "</TextBlock>";
			// The outer TextBlock carries the presentation namespace, so Bold, Span and LineBreak
			// resolve. Tags left unconverted parse as plain text.
			var parsedTextBlock = (TextBlock)XamlReader.Parse(newValue);
			parsedTextBlock.TextWrapping = control.TextWrapping;
			parsedTextBlock.LineHeight = control.LineHeight;
			control.Content = parsedTextBlock;
		}

		private static void OnTextWrappingChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var control = source as TextBlockEx;
			// Content stays null until Text first changes, so this null check skips the update
			// before any TextBlock exists.
			var tb = (TextBlock)control.Content;
			if (tb != null) tb.TextWrapping = control.TextWrapping;
		}

		private static void OnLineHeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var control = source as TextBlockEx;
			var tb = (TextBlock)control.Content;
			if (tb != null) tb.LineHeight = control.LineHeight;
		}

	}
}
