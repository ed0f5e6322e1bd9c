/*
 * Loads an image for WPF or WinForms use, looking first for a loose skin file on disk and then for
 * a resource packed in the calling assembly. The constructor fixes which assembly names both
 * locations and whether disk is tried at all. Load picks its decoding path from two type
 * arguments: the disk source type (Bitmap or Icon) and the return type (BitmapImage, Bitmap, Icon
 * or BitmapFrame). Any failure in a disk branch is swallowed, so control falls through to the
 * resource lookup.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;


namespace BELVIVEL.Common
{
    public class ImageUtilities
    {
        bool m_bLoadFromDisk;
        Assembly m_CallingAssembly;

        public ImageUtilities(Assembly i_Assembly, bool i_bLoadFromDisk = true)
        {
            m_CallingAssembly = i_Assembly;
            m_bLoadFromDisk = i_bLoadFromDisk;
        }

        /// <summary>
        /// Builds a path relative to the working directory from the assembly file name and the
        /// image's bare file name. Example: assembly "Foo.dll" and "icons/a.png" give
        /// ".\Images\Foo\a.png", with the "icons" folder dropped.
        /// </summary>
        string SkinImagePath(string i_strImageName)
        {
            string strImagePath = @".\Images\";
            string strAssemblyName = Path.GetFileNameWithoutExtension(m_CallingAssembly.ManifestModule.Name);

            strImagePath = strImagePath + strAssemblyName + "\\" + Path.GetFileName(i_strImageName);

            return strImagePath;
        }

        Uri ResourceUri(string i_strImageName)
        {
            string strAssemblyName = Path.GetFileNameWithoutExtension(m_CallingAssembly.ManifestModule.Name);
            string strUri = "pack://application:,,,/" + strAssemblyName + ";component/" + i_strImageName;

            return new Uri(strUri);
        }

        /// <summary>
        /// ImageSourceType picks the disk decoder (Bitmap or Icon), and ImageReturnType picks the
        /// result type. Sizes of 0 leave a BitmapImage at its native size, and keep that dimension
        /// of a Bitmap result unscaled.
        /// </summary>
        public ImageReturnType Load<ImageSourceType, ImageReturnType>(string i_strImageName, int i_nWidth = 0, int i_nHeight = 0, int i_nResolution = 0)
        {
            ImageReturnType oRetVal = default(ImageReturnType);
            // The stream is handed to a BitmapImage as its StreamSource, so it is left open here.
            MemoryStream oMemoryStream = new MemoryStream();

            // Disk loading runs only when enabled and the skin file exists; otherwise the source
            // type is never checked and the resource path below is used.
            if (m_bLoadFromDisk && File.Exists(SkinImagePath(i_strImageName)))
            {
                if (typeof(ImageSourceType) == typeof(System.Drawing.Bitmap))
                {
                    // Exceptions in this block, including the NotSupportedException for an
                    // unhandled return type, are caught and ignored, leaving oRetVal null for the
                    // fallback.
                    try
                    {
                        System.Drawing.Bitmap oLoadedBitmap = new System.Drawing.Bitmap(SkinImagePath(i_strImageName));
                        if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
                        {
                            // The Bitmap is re-encoded as PNG into memory and rewound to position
                            // 0, because BitmapImage reads StreamSource from its current position
                            // during EndInit.
                            oLoadedBitmap.Save(oMemoryStream, System.Drawing.Imaging.ImageFormat.Png);
                            oMemoryStream.Position = 0;
                            System.Windows.Media.Imaging.BitmapImage retVal = new System.Windows.Media.Imaging.BitmapImage();
                            retVal.BeginInit();
                            retVal.DecodePixelHeight = i_nHeight;
                            retVal.DecodePixelWidth = i_nWidth;
                            retVal.StreamSource = oMemoryStream;
                            retVal.EndInit();
                            oRetVal = (ImageReturnType)(object)retVal;
                        }
                        else if (typeof(ImageReturnType) == typeof(System.Drawing.Bitmap))
                        {
                            // A size of 0 keeps the loaded dimension. Example: a 64x48 file with
                            // width 32 and height 0 gives a 32x48 Bitmap.
                            System.Drawing.Bitmap oResizedImage = new System.Drawing.Bitmap(oLoadedBitmap, i_nWidth > 0 ? i_nWidth : oLoadedBitmap.Width, i_nHeight > 0 ? i_nHeight : oLoadedBitmap.Height);
                            oRetVal = (ImageReturnType)(object)oResizedImage;
                        }
                        else if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapFrame))
                        {
                            BitmapFrame oFrame = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(SkinImagePath(i_strImageName), UriKind.Relative));
                            try
                            {
                                // First throws when no frame passes the height and bits-per-pixel
                                // test; the catch then returns the whole frame instead.
                                oRetVal = (ImageReturnType)(object)oFrame.Decoder.Frames.First(f => f.PixelHeight == i_nWidth && f.Format.BitsPerPixel == i_nResolution);
                            }
                            catch (Exception)
                            {
                                oRetVal = (ImageReturnType)(object)oFrame;
                            }
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (typeof(ImageSourceType) == typeof(System.Drawing.Icon))
                {
                    try
                    {
                        System.Drawing.Icon oLoadedIcon = new System.Drawing.Icon(SkinImagePath(i_strImageName), new System.Drawing.Size(i_nWidth, i_nHeight));
                        if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
                        {
                            System.Drawing.Bitmap bitmap = oLoadedIcon.ToBitmap();
                            bitmap.Save(oMemoryStream, System.Drawing.Imaging.ImageFormat.Png);
                            oMemoryStream.Position = 0;
                            System.Windows.Media.Imaging.BitmapImage retVal = new System.Windows.Media.Imaging.BitmapImage();
                            retVal.BeginInit();
                            retVal.DecodePixelHeight = i_nHeight;
                            retVal.DecodePixelWidth = i_nWidth;
                            retVal.StreamSource = oMemoryStream;
                            retVal.EndInit();
                            oRetVal = (ImageReturnType)(object)retVal;
                        }
                        else if (typeof(ImageReturnType) == typeof(System.Drawing.Icon))
                        {
                            oRetVal = (ImageReturnType)(object)oLoadedIcon;
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // This throw is outside the inner try blocks, so an unhandled source type
                    // reaches the caller whenever the disk file exists.
                    throw new NotSupportedException();
                }
            }

            // A non-null result means a disk branch succeeded; otherwise the embedded resource is
            // loaded.
            if (oRetVal != null)
            {
                return oRetVal;
            }

            // There is no resource branch for a Bitmap result, so that type comes back null when
            // the disk load gave nothing.
            if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapImage))
            {
                  oRetVal = (ImageReturnType)(object)new System.Windows.Media.Imaging.BitmapImage(ResourceUri(i_strImageName));
            }
            else if (typeof(ImageReturnType) == typeof(System.Drawing.Icon))
            {
                // GetResourceStream returns null for a missing resource, so reading Stream then
                // throws, and this path has no catch.
                System.IO.Stream illStream = System.Windows.Application.GetResourceStream(ResourceUri(i_strImageName)).Stream;
                System.Drawing.Icon oLoadedIcon = new System.Drawing.Icon(illStream, new System.Drawing.Size(i_nWidth, i_nHeight));

                oRetVal = (ImageReturnType)(object)oLoadedIcon;
            }
            else if (typeof(ImageReturnType) == typeof(System.Windows.Media.Imaging.BitmapFrame))
            {
                System.Windows.Media.Imaging.BitmapFrame oFrame = System.Windows.Media.Imaging.BitmapFrame.Create(ResourceUri(i_strImageName));
                                 
                try
                {
                    oRetVal = (ImageReturnType)(object)oFrame.Decoder.Frames.First(f => f.PixelHeight == i_nWidth && f.Format.BitsPerPixel == i_nResolution);
                }
                catch (Exception)
                {
                    oRetVal = (ImageReturnType)(object)oFrame;
                }
            }

            return oRetVal;
        }
    }
}
