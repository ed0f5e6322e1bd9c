/*
 * Builds and shows a toast window from an XML template. The command line supplies a template path
 * and format arguments, the arguments are written into the template text, and the Window element's
 * attributes are copied onto a new main window. The element tree under the Xaml node is then
 * turned into WPF controls through reflection. AddToaster is the entry point, and ParseTemplate
 * must succeed first because it creates the m_Window that AddControl and the display code use.
 * When the platform toast reports that it was shown, the WPF window is not opened.
 */
namespace WPFToasterEngine.Classes
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.IO;
   using System.Linq;
   using System.Management;
   using System.Reflection;
   using System.Resources;
   using System.Threading;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Documents;
   using System.Windows.Media.Imaging;
   using System.Xml;
   using System.Xml.Linq;

// ---------------------------------------------------------------------------
   public class ToasterManager
   {
      /// <summary>
      /// Lazily created single instance; the private constructor means this getter is the only way
      /// to obtain a ToasterManager.
      /// </summary>
      public static ToasterManager Instance
      {
         get
         {
            // The first read creates the instance, and later reads return that same object.
            if (m_Instance == null)
            {
               m_Instance = new ToasterManager();
               m_SyncRoot = new Object();
            }

            return m_Instance;
         }
      }
// ---------------------------------------------------------------------------
      public void AddToaster(StartupEventArgs i_seaArgs)
      {
         // The parser supplies the template path, the format arguments and the name of an enable
         // callback.
         WPFToaster.Classes.CmdLineParser clpParser = new WPFToaster.Classes.CmdLineParser(i_seaArgs);
         // A null path or an unreadable or malformed template makes ParseTemplate return false,
         // and then nothing is shown. On success m_Window holds a fully built window.
         if (ParseTemplate(clpParser.ContentFilePath, clpParser.Arguments) == false)
         {
            return;
         }

         // The callback result only blocks the toast when it is a boxed Boolean false. A null
         // result or a value of any other type lets the toast continue.
         object oCalbackResult = WPFToaster.Classes.Globals.InvokeFunction(clpParser.EnabledCallback);
         if ((null != oCalbackResult) && (oCalbackResult.GetType() == typeof(Boolean)) && (false == (Boolean)oCalbackResult))
         {
            return;
         }

         // The window is borderless, so the template content supplies the whole visible chrome.
         m_Window.WindowStyle    = WindowStyle.None;

         // The configured product name fills the {0} placeholder of the resource message below and
         // is also passed as the toast's title text.
         String strProductName   = BELVIVEL.Common.Config.ProductName;
         // Resources are read from this engine's own assembly, so the IDS_METRO_TOAST_MESSAGE
         // string must exist in its Resources table.
         ResourceManager rmMan   = new ResourceManager("WPFToasterEngine.Properties.Resources", Assembly.GetExecutingAssembly());
         String strMetroToastMsg = rmMan.GetString("IDS_METRO_TOAST_MESSAGE");
         // The resource text is a format string. For example, a value of "{0} is running" with a
         // product name of "App" gives "App is running".
         String strMetroMessage  = String.Format(strMetroToastMsg, strProductName );

         // The platform toast is tried first. Its exit code decides whether the WPF window is
         // still needed.
         BELVIVEL.Common.Toaster toaster = new BELVIVEL.Common.Toaster();

         // that is, display it only if the Metro toast framework is supported (it's Windows 8 or newer) 
         BELVIVEL.Common.Toaster.MetroToastAppExitCode eExitCode = toaster.ShowMetroToastIfWin8orNewer(true, "ToastText02", null, BELVIVEL.Common.Config.ProductName, strMetroMessage, null);

         // Display the full-blown toaster unless the Metro toast was shown
         if( eExitCode != BELVIVEL.Common.Toaster.MetroToastAppExitCode.ShowedToast )
         {
            // ShowDialog blocks until the toast window closes, so AddToaster returns only after
            // the user or the fade logic dismisses it.
            m_Window.ShowDialog();
         }
      }
// ---------------------------------------------------------------------------
      private ToasterManager()
      {
         // Maps a template path to its argument array. A path can appear only once, because a
         // second Add with the same key would throw.
         m_ToasterQueue = new Dictionary<String, String[]>();
      }
// ---------------------------------------------------------------------------
      ~ToasterManager()
      {
      }
// ---------------------------------------------------------------------------
      private void QueueThread()
      {
         while (!m_bStopThread)
         {
            if (0 < m_ToasterQueue.Count)
            {
               String       strPath = m_ToasterQueue.First().Key;
               String[] strArguments = m_ToasterQueue.First().Value;
               m_ToasterQueue.Remove(strPath);

               if (ParseTemplate(strPath, strArguments) == false)
               {
                  return;
               }

               m_Window.WindowStyle = WindowStyle.None;
               m_Window.ShowDialog();
            }
            else
            {
               Thread.Sleep(1000);
            }
         }
      }
// ---------------------------------------------------------------------------
      private bool ParseTemplate(String i_sTemplatePath, String[] i_sArgs)
      {
         // A missing path is treated like any other template failure, and the caller shows
         // nothing.
         if (i_sTemplatePath == null)
         {
            return false;
         }

         // The working directory becomes the folder of the executing assembly. Relative paths used
         // later, such as an Image Source opened with System.Drawing.Bitmap, therefore resolve
         // next to the program and not wherever it was launched from.
         String sCurrentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         Directory.SetCurrentDirectory(sCurrentDir);

         XDocument doc;
         try
         {
            // DTD processing is prohibited and whitespace-only nodes are dropped, so the parsed
            // tree holds only elements, attributes and text.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing     = DtdProcessing.Prohibit;
            settings.IgnoreWhitespace  = true;
            // Any failure while opening or parsing the file is caught below and turned into a
            // false return.
            using (XmlReader reader = XmlReader.Create(i_sTemplatePath, settings))
            {
               doc = XDocument.Load(reader);
            }
         }
         catch (Exception)
         {
            // The exception is discarded, so the caller cannot tell a missing file from bad XML.
            return false;
         }

         if (doc == null)
         {
            return false;
         }

         // The template is serialized back to text so that String.Format can replace its {n}
         // placeholders below.
         String sTemplate = doc.ToString();

         try
         {
            // The third argument must be a numeric process ID. If there are fewer than three
            // arguments or the value is not an integer, an exception is thrown here, caught below,
            // and the arguments stay as passed.
            string query = string.Format("SELECT ProcessId, ExecutablePath FROM Win32_Process WHERE ProcessId = {0}", int.Parse(i_sArgs[2]));  // i_sArgs[2] is the monitored process ID
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
               using (ManagementObjectCollection moc = searcher.Get())
               {
                  // The WMI result for that ID is joined with the live process list on the ID. A
                  // match is found only if the process is still running and WMI reports it.
                  var queryResult = from p in Process.GetProcesses()
                                    join mo in moc.Cast<ManagementObject>()
                                    on p.Id equals int.Parse(mo["ProcessId"].ToString())
                                    select new { Process = p, Path = (string)mo["ExecutablePath"] };

                  foreach (var item in queryResult)
                  {
                     // This writes into the caller's array. For example, with arguments {"a", "b",
                     // "4321"} and process 4321 running, {1} in the template becomes that
                     // process's executable path instead of "b".
                     i_sArgs[1] = item.Path;    // Assign the running process' full path as a 2nd argument to the Toast
                  }
               }
            }
         }
         catch(Exception x)
         {
            // A failed lookup is only traced, and the toast still proceeds with the unchanged
            // arguments.
            Trace.WriteLine(x.Message);
         }

         // String.Format replaces {0}, {1} and so on with the arguments. Literal braces in the
         // template must therefore be doubled, each {n} needs a matching argument, and the
         // substituted text must leave the XML well-formed because it is parsed again.
         doc           = XDocument.Parse(String.Format(sTemplate, i_sArgs));   // Arguments.Length = 2 or = 3
         // First throws if there is no Window element under a WPFToaster element. That exception
         // is not caught here.
         XElement root = doc.Descendants("WPFToaster").Elements("Window").First();
         // Every successful parse creates a new window, replacing any earlier one held in
         // m_Window.
         m_Window      = new WPFToaster.Controls.MainWindow();

         // Only the attribute names listed below are applied, and any other attribute on Window is
         // ignored. The numeric and Boolean values use Convert, so text such as "abc" for Height
         // throws.
         foreach (XAttribute attribute in root.Attributes())
         {
            if (attribute.Name == "Height")
            {
               m_Window.Height = Convert.ToDouble(attribute.Value);
            }
            else if (attribute.Name == "Width")
            {
               m_Window.Width = Convert.ToDouble(attribute.Value);
            }
            else if (attribute.Name == "Title")
            {
               m_Window.WindowTitle.Text = attribute.Value;
            }
            else if (attribute.Name == "CanMinimize")
            {
               bool canMinimize = Convert.ToBoolean(attribute.Value);
               // CanMinimize="false" leaves the window with no resize or minimize, while "true"
               // allows minimizing but still no resizing.
               if (!canMinimize)
               {
                  m_Window.ResizeMode = ResizeMode.NoResize;
               }
               else
               {
                  m_Window.ResizeMode = ResizeMode.CanMinimize;
               }
            }
            else if (attribute.Name == "FadeAway")
            {
               m_Window.AutoFade = Convert.ToBoolean(attribute.Value);
            }
            else if (attribute.Name == "FadeAfter")
            {
               m_Window.FadeAfter = Convert.ToInt32(attribute.Value);
            }
            else if (attribute.Name == "IsCloseable")
            {
               m_Window.IsCloseable = Convert.ToBoolean(attribute.Value);
            }
         }

         // The first child element of the first Xaml element becomes the root control. The tree
         // under it is built recursively by AddControl.
         XElement element = doc.Descendants("Xaml").First().Elements().First();
         // A null parent makes AddControl place the root directly into the window's DynamicContent
         // panel.
         AddControl(null, element);
         m_Window.InvalidateVisual();

         return true;
      }
// ---------------------------------------------------------------------------
      private UIElement CreateUIElement(XElement element, UIElement parent = null)
      {
         // Each supported element name creates one control. Its attributes are matched against the
         // public instance properties of that control's type, and an unsupported name returns
         // null. Convert.ChangeType handles strings, numbers and Booleans. Target types such as
         // enums, Thickness or ImageSource raise InvalidCastException and are passed to
         // SetUnconvertableProperty.
         if (element.Name == "Button")
         {
            WPFToaster.Classes.DynamicButton button = new WPFToaster.Classes.DynamicButton();
            // Reflection is used so that any public property of the button can be set by an
            // attribute of the same name, for example Content or Width.
            PropertyInfo[] properties               = typeof(WPFToaster.Classes.DynamicButton).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // An attribute that matches no property and is not one of the Grid attached names is
            // ignored silently.
            foreach (XAttribute a in element.Attributes())
            {
               // Property names never contain a dot, so a Grid.* attribute fails the name test on
               // the first property, takes the matching else-if branch, and breaks right away.
               foreach (var p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        // For example, Width="120" is converted to the double 120 and set. The
                        // break stops the search once the property is found.
                        p.SetValue(button, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        // Enum and structured types such as HorizontalAlignment or Thickness land
                        // here and are parsed by name.
                        SetUnconvertableProperty(button, p, a);
                        break;
                     }
                  }

                  // Try for embedded attributes
                  else if (a.Name == "Grid.Row")
                  {
                     // Attached Grid properties only take effect when the button ends up inside a
                     // Grid.
                     Grid.SetRow(button, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.Column")
                  {
                     Grid.SetColumn(button, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.RowSpan")
                  {
                     Grid.SetRowSpan(button, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.ColumnSpan")
                  {
                     Grid.SetColumnSpan(button, Convert.ToInt32(a.Value));
                     break;
                  }
               }
            }
            return button;
         }
         else if (element.Name == "TextBlock")
         {
            TextBlock textblock       = new TextBlock();
            // Same attribute mapping as the button, applied to a plain TextBlock, for example
            // Text, FontSize or TextWrapping.
            PropertyInfo[] properties = typeof(TextBlock).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute a in element.Attributes())
            {
               foreach (var p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        p.SetValue(textblock, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(textblock, p, a);
                        break;
                     }
                  }

                  // Try for embedded attributes
                  else if (a.Name == "Grid.Row")
                  {
                     Grid.SetRow(textblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.Column")
                  {
                     Grid.SetColumn(textblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.RowSpan")
                  {
                     Grid.SetRowSpan(textblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.ColumnSpan")
                  {
                     Grid.SetColumnSpan(textblock, Convert.ToInt32(a.Value));
                     break;
                  }
               }
            }
            return textblock;
         }
         else if (element.Name == "DynamicTextBlock")
         {
            WPFToaster.Classes.DynamicTextBlock dtextblock = new WPFToaster.Classes.DynamicTextBlock();
            // Same attribute mapping, applied to the project's DynamicTextBlock type.
            PropertyInfo[] properties = typeof(WPFToaster.Classes.DynamicTextBlock).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute a in element.Attributes())
            {
               foreach (var p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        p.SetValue(dtextblock, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(dtextblock, p, a);
                        break;
                     }
                  }

                  // Try for embedded attributes
                  else if (a.Name == "Grid.Row")
                  {
                     Grid.SetRow(dtextblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.Column")
                  {
                     Grid.SetColumn(dtextblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.RowSpan")
                  {
                     Grid.SetRowSpan(dtextblock, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.ColumnSpan")
                  {
                     Grid.SetColumnSpan(dtextblock, Convert.ToInt32(a.Value));
                     break;
                  }
               }
            }
            return dtextblock;
         }
         else if (element.Name == "Image")
         {
            Image image               = new Image();
            // Same attribute mapping for Image, with special handling for Source below.
            PropertyInfo[] properties = typeof(Image).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute a in element.Attributes())
            {
               foreach (var p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        p.SetValue(image, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        // A string cannot be converted to ImageSource, so Source is treated as a
                        // file path and loaded by hand.
                        if (a.Name == "Source")
                        {
                           String filepath = a.Value;

                           MemoryStream ms = new MemoryStream();
                           // The file is read through System.Drawing and re-encoded as PNG in
                           // memory, so the BitmapImage is decoded from the stream instead of from
                           // the file path.
                           System.Drawing.Bitmap b = new System.Drawing.Bitmap(filepath);
                           b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                           // Save leaves the stream position at its end, so it is rewound to let
                           // BitmapImage read the image from the first byte.
                           ms.Position = 0;

                           BitmapImage bitmapImage = new BitmapImage();
                           bitmapImage.BeginInit();
                           bitmapImage.StreamSource = ms;
                           bitmapImage.EndInit();

                           image.Source = bitmapImage;
                           // Stretch None draws the image at its native pixel size regardless of
                           // the Image element's own size.
                           image.Stretch = System.Windows.Media.Stretch.None;
                        }
                        else
                        {
                           SetUnconvertableProperty(image, p, a);
                        }

                        break;
                     }
                  }

                  // Try for embedded attributes
                  else if (a.Name == "Grid.Row")
                  {
                     Grid.SetRow(image, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.Column")
                  {
                     Grid.SetColumn(image, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.RowSpan")
                  {
                     Grid.SetRowSpan(image, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.ColumnSpan")
                  {
                     Grid.SetColumnSpan(image, Convert.ToInt32(a.Value));
                     break;
                  }
               }
            }
            return image;
         }
         else if (element.Name == "StackPanel")
         {
            StackPanel stackpanel     = new StackPanel();
            // Same attribute mapping for StackPanel. Orientation values are parsed by name in
            // SetUnconvertableProperty.
            PropertyInfo[] properties = typeof(StackPanel).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute a in element.Attributes())
            {
               foreach (PropertyInfo p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        p.SetValue(stackpanel, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(stackpanel, p, a);
                        break;
                     }
                  }

                  // Try for embedded attributes
                  else if (a.Name == "Grid.Row")
                  {
                     Grid.SetRow(stackpanel, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.Column")
                  {
                     Grid.SetColumn(stackpanel, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.RowSpan")
                  {
                     Grid.SetRowSpan(stackpanel, Convert.ToInt32(a.Value));
                     break;
                  }
                  else if (a.Name == "Grid.ColumnSpan")
                  {
                     Grid.SetColumnSpan(stackpanel, Convert.ToInt32(a.Value));
                     break;
                  }
               }
            }
            return stackpanel;
         }
         else if (element.Name == "Grid")
         {
            Grid grid                 = new Grid();
            // A Grid handles only its own properties here, with no Grid.* attached attributes.
            // FormatException is also routed to SetUnconvertableProperty, so text such as "Auto"
            // for a numeric property reaches the name-based parser.
            PropertyInfo[] properties = typeof(Grid).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute a in element.Attributes())
            {
               foreach (PropertyInfo p in properties)
               {
                  if (p.Name == a.Name)
                  {
                     try
                     {
                        p.SetValue(grid, Convert.ChangeType(a.Value, p.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(grid, p, a);
                        break;
                     }
                     catch (FormatException)
                     {
                        SetUnconvertableProperty(grid, p, a);
                        break;
                     }
                  }
               }
            }
            return grid;
         }

            else if (element.Name == "Hyperlink")
            {
               // A Hyperlink is hosted in a Label. The Grid attached properties and both
               // alignments go on the Label, and other attributes go on the hyperlink itself.
               Label l                   = new Label();
               WPFToaster.Classes.DynamicHyperLink hyperlink = new WPFToaster.Classes.DynamicHyperLink();
               PropertyInfo[] properties = typeof(WPFToaster.Classes.DynamicHyperLink).GetProperties(BindingFlags.Public | BindingFlags.Instance);
               // These defaults mark values that were not supplied. Without a Text attribute the
               // link shows "Text=?", and "?" alignments leave the Label at its default.
               String text = "Text=?";
               String ha   = "?";
               String va   = "?";
               foreach (XAttribute a in element.Attributes())
               {
                  foreach (var p in properties)
                  {
                     if (p.Name == a.Name)
                     {
                        try
                        {
                           p.SetValue(hyperlink, Convert.ChangeType(a.Value, p.PropertyType), null);
                           break;
                        }
                        catch (InvalidCastException)
                        {
                           SetUnconvertableProperty(hyperlink, p, a);
                           break;
                        }
                     }

                     // Try for embedded attributes
                     else if (a.Name == "Grid.Row")
                     {
                        Grid.SetRow(l, Convert.ToInt32(a.Value));
                        break;
                     }
                     else if (a.Name == "Grid.Column")
                     {
                        Grid.SetColumn(l, Convert.ToInt32(a.Value));
                        break;
                     }
                     else if (a.Name == "Grid.RowSpan")
                     {
                        Grid.SetRowSpan(l, Convert.ToInt32(a.Value));
                        break;
                     }
                     else if (a.Name == "Grid.ColumnSpan")
                     {
                        Grid.SetColumnSpan(l, Convert.ToInt32(a.Value));
                        break;
                     }

                     else if (a.Name == "Text")
                     {
                        // Text and the two alignment attributes are kept in locals here rather
                        // than set by reflection, and are applied to the Run and Label after the
                        // loop.
                        text = a.Value;
                     }

                     else if (a.Name == "HorizontalAlignment")
                     {
                        ha = a.Value;
                     }

                     else if (a.Name == "VerticalAlignment")
                     {
                        va = a.Value;
                     }
                  }
               }

               // The link text is wrapped in a Run because a hyperlink shows its text through its
               // Inlines collection.
               Run run = new Run(text);

               hyperlink.Inlines.Add(run);
               l.Content = hyperlink;

               // Only Center, Left, Right and Stretch are recognized. Any other value leaves the
               // Label's horizontal alignment unchanged.
               if (ha != "?")
               {
                  switch(ha) {
                     case ("Center"):
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;

                     case ("Left"):
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;

                     case ("Right"):
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;

                     case ("Stretch"):
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        break;
                  }
               }

               // Only Center, Top, Bottom and Stretch are recognized for the vertical alignment.
               if (va != "?")
               {
                  switch (va)
                  {
                     case ("Center"):
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;

                     case ("Top"):
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;

                     case ("Bottom"):
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;

                     case ("Stretch"):
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        break;
                  }
               }

               return l;
            }

         // Reached for any element name not listed above. AddControl reports it and skips the
         // element with its children.
         return null;
      }
// ---------------------------------------------------------------------------
      private RowDefinition CreateRowDefinition(XElement element)
      {
         // Builds one grid row from attributes such as Height. Height is a GridLength, so the
         // string value goes through SetUnconvertableProperty.
         if (element.Name == "RowDefinition")
         {
            RowDefinition rowdefinition = new RowDefinition();
            PropertyInfo[] properties   = typeof(RowDefinition).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute attribute in element.Attributes())
            {
               foreach (PropertyInfo prop in properties)
               {
                  if (prop.Name == attribute.Name)
                  {
                     try
                     {
                        prop.SetValue(rowdefinition, Convert.ChangeType(attribute.Value, prop.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(rowdefinition, prop, attribute);
                        break;
                     }
                  }
               }
            }
            return rowdefinition;
         }
         return null;
      }
// ---------------------------------------------------------------------------
      private ColumnDefinition CreateColumnDefinition(XElement element)
      {
         // Mirrors CreateRowDefinition for columns, where Width is the GridLength property.
         if (element.Name == "ColumnDefinition")
         {
            ColumnDefinition columndefinition = new ColumnDefinition();
            PropertyInfo[] properties         = typeof(ColumnDefinition).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (XAttribute attribute in element.Attributes())
            {
               foreach (PropertyInfo prop in properties)
               {
                  if (prop.Name == attribute.Name)
                  {
                     try
                     {
                        prop.SetValue(columndefinition, Convert.ChangeType(attribute.Value, prop.PropertyType), null);
                        break;
                     }
                     catch (InvalidCastException)
                     {
                        SetUnconvertableProperty(columndefinition, prop, attribute);
                        break;
                     }
                  }
               }
            }
            return columndefinition;
         }
         return null;
      }
// ---------------------------------------------------------------------------
      private void AddControl(Panel parent, XElement child)
      {
         // Add RowDefinition to parent's RowDefinitions
         if (child.Name == "RowDefinition")
         {
            // Row definitions are added to the parent Grid. The parent must be a Grid, because
            // with any other parent the cast gives null and the Add call throws.
            Grid grid = parent as Grid;
            grid.RowDefinitions.Add(CreateRowDefinition(child));
            return;
         }

         // Add ColumnDefinition to parent's ColumnDefinitions
         if (child.Name == "ColumnDefinition")
         {
            // Column definitions follow the same rule, so they must sit directly inside a Grid
            // element.
            Grid grid = parent as Grid;
            grid.ColumnDefinitions.Add(CreateColumnDefinition(child));
            return;
         }

         // Controls are created without a parent. Attaching them happens below, so each control is
         // fully configured before it joins the tree.
         UIElement element   = CreateUIElement(child);

         if (element == null)
         {
            // The unsupported element and everything beneath it are skipped, but the rest of the
            // template still loads.
            System.Windows.Forms.MessageBox.Show("Unsupported UIElement in WPFToaster Template!");
            return;
         }

         // The top-level control goes into the window's DynamicContent, and every other control
         // goes into the panel it was nested under.
         if (parent != null)
         {
            parent.Children.Add(element);
         }
         else
         {
            m_Window.DynamicContent.Children.Add(element);
         }

         // Recursion walks the template in document order. A child of a non-Panel element receives
         // a null parent and is therefore added to DynamicContent.
         foreach (XElement grandChild in child.Elements())
         {
            AddControl(element as Panel, grandChild);
         }
      }
// ---------------------------------------------------------------------------
      private void SetUnconvertableProperty(Object o, PropertyInfo p, XAttribute a)
      {
         // The switch keys on the short name of the property's type, not the attribute name. For
         // example, Margin has type Thickness, so it takes the "Thickness" case.
         string sTypeName = p.PropertyType.Name;
         switch (sTypeName)
         {
            case "Thickness":
               Thickness newThickness = new Thickness();
               // "1,2,3,4" sets Left=1, Top=2, Right=3, Bottom=4. A comma list must have at least
               // four parts, or the index lookup throws. A single value such as "5" sets all four
               // sides to 5.
               if (a.Value.Contains(','))
               {
                  string[] numbers  = a.Value.Split(',');
                  newThickness.Left   = Convert.ToDouble(numbers[0]);
                  newThickness.Top    = Convert.ToDouble(numbers[1]);
                  newThickness.Right  = Convert.ToDouble(numbers[2]);
                  newThickness.Bottom = Convert.ToDouble(numbers[3]);
               }
               else
               {
                  newThickness.Left   = Convert.ToDouble(a.Value);
                  newThickness.Top    = Convert.ToDouble(a.Value);
                  newThickness.Right  = Convert.ToDouble(a.Value);
                  newThickness.Bottom = Convert.ToDouble(a.Value);
               }
               p.SetValue(o, newThickness, null);
               break;

            // Each enum case accepts only the listed member names, matched case-sensitively. Any
            // other value leaves the property unchanged without an error.
            case ("HorizontalAlignment"):
               switch (a.Value)
               {
                  case "Left":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Left, null);
                     break;

                  case "Right":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Right, null);
                     break;

                  case "Center":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Center, null);
                     break;

                  case "Stretch":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Stretch, null);
                     break;
               }
               break;

            case ("HorizontalContentAlignment"):
               switch (a.Value)
               {
                  case "Left":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Left, null);
                     break;

                  case "Right":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Right, null);
                     break;

                  case "Center":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Center, null);
                     break;

                  case "Stretch":
                     p.SetValue(o, System.Windows.HorizontalAlignment.Stretch, null);
                     break;
               }
               break;

            case ("VerticalAlignment"):
               switch (a.Value)
               {
                  case "Top":
                     p.SetValue(o, System.Windows.VerticalAlignment.Top, null);
                     break;

                  case "Bottom":
                     p.SetValue(o, System.Windows.VerticalAlignment.Bottom, null);
                     break;

                  case "Center":
                     p.SetValue(o, System.Windows.VerticalAlignment.Center, null);
                     break;

                  case "Stretch":
                     p.SetValue(o, System.Windows.VerticalAlignment.Stretch, null);
                     break;
               }
               break;
            case ("VerticalContentAlignment"):
               switch (a.Value)
               {
                  case "Top":
                     p.SetValue(o, System.Windows.VerticalAlignment.Top, null);
                     break;

                  case "Bottom":
                     p.SetValue(o, System.Windows.VerticalAlignment.Bottom, null);
                     break;

                  case "Center":
                     p.SetValue(o, System.Windows.VerticalAlignment.Center, null);
                     break;

                  case "Stretch":
                     p.SetValue(o, System.Windows.VerticalAlignment.Stretch, null);
                     break;
               }
               break;

            // Font weights map to the FontWeights static values, for example "SemiBold" gives
            // FontWeights.SemiBold.
            case ("FontWeight"):
               switch (a.Value)
               {
                  case "Thin":
                     p.SetValue(o, System.Windows.FontWeights.Thin, null);
                     break;

                  case "ExtraLight":
                     p.SetValue(o, System.Windows.FontWeights.ExtraLight, null);
                     break;

                  case "Light":
                     p.SetValue(o, System.Windows.FontWeights.Light, null);
                     break;

                  case "Normal":
                     p.SetValue(o, System.Windows.FontWeights.Normal, null);
                     break;

                  case "Medium":
                     p.SetValue(o, System.Windows.FontWeights.Medium, null);
                     break;

                  case "SemiBold":
                     p.SetValue(o, System.Windows.FontWeights.SemiBold, null);
                     break;

                  case "Bold":
                     p.SetValue(o, System.Windows.FontWeights.Bold, null);
                     break;

                  case "ExtraBold":
                     p.SetValue(o, System.Windows.FontWeights.ExtraBold, null);
                     break;

                  case "Black":
                     p.SetValue(o, System.Windows.FontWeights.Black, null);
                     break;

                  case "ExtraBlack":
                     p.SetValue(o, System.Windows.FontWeights.ExtraBlack, null);
                     break;
               }
               break;

            // Only WrapWithOverflow, NoWrap and Wrap are recognized for TextWrapping.
            case ("TextWrapping"):
               switch (a.Value)
               {
                  case "WrapWithOverflow":
                     p.SetValue(o, System.Windows.TextWrapping.WrapWithOverflow, null);
                     break;

                  case "NoWrap":
                     p.SetValue(o, System.Windows.TextWrapping.NoWrap, null);
                     break;

                  case "Wrap":
                     p.SetValue(o, System.Windows.TextWrapping.Wrap, null);
                     break;
               }
               break;

            // Used by StackPanel.Orientation. Only Vertical and Horizontal are recognized.
            case ("Orientation"):
               switch (a.Value)
               {
                  case "Vertical":
                     p.SetValue(o, System.Windows.Controls.Orientation.Vertical, null);
                     break;

                  case "Horizontal":
                     p.SetValue(o, System.Windows.Controls.Orientation.Horizontal, null);
                     break;
               }
               break;

            case ("Width"):
            {
               // "Auto" and "*" both give NaN, which WPF treats as automatic sizing. Any other
               // value is parsed as an unsigned integer.
               switch (a.Value)
               {
                  case "Auto":
                  case "*":
                     p.SetValue(o, Double.NaN, null);
                     break;

                  default:
                     p.SetValue(o, Convert.ToUInt32(a.Value), null);
                     break;
               }
               break;
            }

            case ("Height"):
            {
               switch (a.Value)
               {
                  case "Auto":
                  case "*":
                     p.SetValue(o, Double.NaN, null);
                     break;

                  default:
                     p.SetValue(o, Convert.ToUInt32(a.Value), null);
                     break;
               }
               break;
            }               

            // Row and column sizes go through this case. "Auto" and "*" both give GridLength.Auto,
            // and a number such as "40" gives a fixed 40-pixel length.
            case ("GridLength"):
            {
               switch (a.Value)
               {
                  case "Auto":
                  case "*":
                     p.SetValue(o, GridLength.Auto, null);
                     break;

                  default:
                     p.SetValue(o, new GridLength(Convert.ToDouble(a.Value)), null);
                     break;
               }
               break;
            }
         }
      }
// ---------------------------------------------------------------------------
      private static ToasterManager m_Instance = null;
      private static object m_SyncRoot = null;
      private Dictionary<String, String[]> m_ToasterQueue = null;
      private Thread m_QueueThread = null;
      private volatile bool m_bStopThread = false;
      /// <summary>
      /// Created by each successful ParseTemplate call. AddControl fills its DynamicContent and
      /// AddToaster shows it, so it is null until a template has been parsed.
      /// </summary>
      private WPFToaster.Controls.MainWindow m_Window = null;
   }
}
