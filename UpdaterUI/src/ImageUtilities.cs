/*
 * Loads an image by name, first from a skin folder on disk and otherwise from resources embedded
 * in the calling assembly, and converts it to the requested WPF or System.Drawing type. The
 * generic Load picks its path from two type arguments: the first says how to read the disk file
 * (Bitmap or Icon), and the second says which object to return. The constructor's assembly names
 * both the skin subfolder and the pack URI. Disk errors are swallowed and fall through to the
 * resource lookup.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Media;

namespace UpdaterUI
{
    public class ImageUtilities
    {
        /// <summary>
        /// When false, Load skips the skin folder and goes straight to embedded resources.
        /// </summary>
        private bool m_bLoadFromDisk;
        private Assembly m_CallingAssembly;

        public ImageUtilities(Assembly i_Assembly, bool i_bLoadFromDisk = true)
        {
            m_CallingAssembly = i_Assembly;
            m_bLoadFromDisk = i_bLoadFromDisk;
        }

        /// <summary>
        /// Builds a path relative to the current directory from only the file-name part of the
        /// image name; for assembly UpdaterUI.exe and "Icons/app.png" it gives
        /// ".\Images\UpdaterUI\app.png".
        /// </summary>
        string SkinImagePath(string i_strImageName)
        {
            string strImagePath = @".\Images\";
            string strAssemblyName = Path.GetFileNameWithoutExtension(m_CallingAssembly.ManifestModule.Name);
            strImagePath = strImagePath + strAssemblyName + @"\" + Path.GetFileName(i_strImageName);
            return strImagePath;
        }

        private Uri ResourceUri(string i_strImageName)
        {
            string strAssemblyName = Path.GetFileNameWithoutExtension(m_CallingAssembly.ManifestModule.Name);

            string strUri = @"pack://application:,,,/" + strAssemblyName + ";component/" + i_strImageName;

            return new Uri(strUri);
        }

        /// <summary>
        /// Width, height and resolution default to 0: a BitmapImage decode size of 0 keeps the
        /// image's own size in that dimension, and a Bitmap keeps its original width or height. A
        /// return type not handled below yields the default value.
        /// </summary>
        public ImageReturnType Load<ImageSourceType, ImageReturnType>(string i_strImageName, int i_nWidth = 0, int i_nHeight = 0, int i_nResolution = 0)
        {
            ImageReturnType returnImage = default(ImageReturnType);

            MemoryStream ms = new MemoryStream();

            // An unsupported source type throws only here, when a skin file exists; with no file
            // the method goes straight to resources whatever the source type.
            if (m_bLoadFromDisk && File.Exists(SkinImagePath(i_strImageName)))
            {
                if (typeof(ImageSourceType) == typeof(System.Drawing.Bitmap))
                {
                    try
                    {
                        Bitmap bitmap = new Bitmap(SkinImagePath(i_strImageName));

                        if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
                        {
                            // Writing the GDI+ bitmap as PNG into a memory stream lets BitmapImage
                            // decode it; the stream must be rewound before EndInit reads it.
                            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            ms.Position = 0;

                            BitmapImage BIConversion = new BitmapImage();
                            BIConversion.BeginInit();
                            BIConversion.DecodePixelHeight = i_nHeight;
                            BIConversion.DecodePixelWidth = i_nWidth;
                            BIConversion.StreamSource = ms;
                            BIConversion.EndInit();

                            returnImage = (ImageReturnType)(Object)BIConversion;
                        }
                        else if (typeof(ImageReturnType) == typeof(System.Drawing.Bitmap))
                        {
                            Bitmap BConversion = new Bitmap(bitmap, i_nWidth > 0 ? i_nWidth : bitmap.Width, i_nHeight > 0 ? i_nHeight : bitmap.Height);
                            returnImage = (ImageReturnType)(Object)BConversion;
                        }
                        else if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapFrame))
                        {
                            // The frame is read again through a URI relative to the current
                            // directory, not from the Bitmap already loaded.
                            BitmapFrame frame = BitmapFrame.Create(new Uri(SkinImagePath(i_strImageName), UriKind.Relative));
                            try
                            {
                                // Looks for a decoded frame whose pixel height and bits per pixel
                                // match the arguments; when none matches, First throws and the
                                // frame from Create is returned instead.
                                BitmapFrame checkFrame = frame.Decoder.Frames.
                                                        First(f => f.PixelHeight == i_nWidth && f.Format.BitsPerPixel == i_nResolution);
                                returnImage = (ImageReturnType)(Object)checkFrame;
                            }
                            catch (Exception)
                            {
                                returnImage = (ImageReturnType)(Object)frame;
                            }
                        }
                        else
                            throw new System.NotImplementedException();

                    }
                    catch (Exception)
                    {
                    }
                }
                else if (typeof(ImageSourceType) == typeof(System.Drawing.Icon))
                {
                    try
                    {
                        Icon icon = new Icon(SkinImagePath(i_strImageName), new System.Drawing.Size(i_nWidth, i_nHeight));
                        if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
                        {
                            Bitmap bitmap = icon.ToBitmap();
                            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            ms.Position = 0;

                            BitmapImage BIConversion = new BitmapImage();
                            BIConversion.BeginInit();
                            BIConversion.DecodePixelHeight = i_nHeight;
                            BIConversion.DecodePixelWidth = i_nWidth;
                            BIConversion.StreamSource = ms;
                            BIConversion.EndInit();

                            returnImage = (ImageReturnType)(Object)BIConversion;
                        }
                        else if (typeof(ImageReturnType) == typeof(Icon))
                            returnImage = (ImageReturnType)(Object)icon;
                        else
                            throw new System.NotImplementedException();
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                    throw new System.NotImplementedException();
            }

            // A null result means the disk path was turned off, found no file, or failed inside a
            // swallowed catch, so the embedded resource is tried next.
            if (null != returnImage)
                return returnImage;

            if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
            {
                BitmapImage BIReturn = new BitmapImage(ResourceUri(i_strImageName));
                returnImage = (ImageReturnType)(Object)BIReturn;
            }
            else if (typeof(ImageReturnType) == typeof(Icon))
            {
                // GetResourceStream resolves the pack URI against the application's resources, and
                // the Icon constructor asks for the version matching the requested width and
                // height.
                Stream iconStream = System.Windows.Application.GetResourceStream(ResourceUri(i_strImageName)).Stream;
                Icon icon = new Icon(iconStream, new System.Drawing.Size(i_nWidth, i_nHeight));
                returnImage = (ImageReturnType)(Object)icon;
            }
            else if (typeof(ImageReturnType) == typeof(BitmapFrame))
            {
                BitmapFrame frame = BitmapFrame.Create(ResourceUri(i_strImageName));
                try
                {
                    var checkFrame = frame.Decoder.Frames.
                                First(f => f.PixelHeight == i_nWidth && f.Format.BitsPerPixel == i_nResolution);
                    returnImage = (ImageReturnType)(Object)checkFrame;
                }
                catch (Exception)
                {
                    returnImage = (ImageReturnType)(Object)frame;
                }
            }
            // Any other return type leaves the default value, which is null for reference types.
            return returnImage;
        }
    }
}
