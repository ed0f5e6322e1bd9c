/*
 * Static diagnostic helpers. They write rough allocation sizes of a few data objects to Trace,
 * format a byte count as GB, MB or KB text, run a string-comparison loop, and compute a recursive
 * factorial. None of them calls another.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace SOLLATRA.Diagnose
{
    class DiagnoseUtility
    {
        /// <summary>
        /// Binary units, where 1 KB is 1024 bytes.
        /// </summary>
        private const Int64 GBSize = 1024 * 1024 * 1024;
        private const Int64 MBSize = 1024 * 1024;
        private const Int64 KBSize = 1024;

        /// <summary>
        /// Each measurement reads GC.GetTotalMemory(true), which forces a collection, before and
        /// after one allocation and reports the difference. GC.KeepAlive holds the object until
        /// after the second reading so it is not collected in between. The int and long lines are
        /// fixed text, not measurements.
        /// </summary>
        public static void ReportObjectSize()
        {
            System.Diagnostics.Trace.WriteLine("int:" + (4).ToString());
            System.Diagnostics.Trace.WriteLine("long:" + (8).ToString());


            long cur = 0;
            long end = 0;
            object measured = null;
            cur = System.GC.GetTotalMemory(true);
            measured = new Data.SmallGroupObject();
            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("SamllGroupObject:"+(end-cur).ToString());
            System.GC.KeepAlive(measured);

            //-----------------------------------------
            cur = System.GC.GetTotalMemory(true);
            measured = new Data.SmallFileObject("afdasfasfasfasf", "asfafsdfasgasgasdg", 1289);

            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("SmallFileObject:" + (end - cur).ToString());
            System.GC.KeepAlive(measured);

            //-----------------------------------------
            byte[] data = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
            cur = System.GC.GetTotalMemory(true);

            
            StringBuilder sb = new StringBuilder();
            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("StringBuilder:" + (end - cur).ToString());
            System.GC.KeepAlive(sb);

            // This measurement covers the builder's growth as two lowercase hex digits are
            // appended for each of the 16 bytes.
            cur = System.GC.GetTotalMemory(true);
            
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }

            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("StringBuilder2:" + (end - cur).ToString());

            //-----------------------------------------
            cur = System.GC.GetTotalMemory(true);
            BigInteger bg = new BigInteger(data);
            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("BigInteger:" + (end - cur).ToString());

            //-----------------------------------------
            cur = System.GC.GetTotalMemory(true);
            // measured still holds the SmallFileObject built above, so the FileObject is made from it.
            measured = new Data.FileObject(measured as Data.SmallFileObject);

            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("FileObject:" + (end - cur).ToString());
            System.GC.KeepAlive(measured);


            //----------------------------------------
            cur = System.GC.GetTotalMemory(true);
            measured = new object();
            end = System.GC.GetTotalMemory(true);
            System.Diagnostics.Trace.WriteLine("object:" + (end - cur).ToString());
            System.GC.KeepAlive(measured);

            System.Diagnostics.Trace.WriteLine("int:" + (4).ToString());
            System.Diagnostics.Trace.WriteLine("long:" + (8).ToString());
        }



        /// <summary>
        /// Picks the largest unit in which the value is at least 1, and falls back to KB for
        /// anything under 1 MB, even under 1 KB. For 1536 bytes, 1536/2^30 and 1536/2^20 are below
        /// 1, so the result is 1536/1024 = "1.50 KB". decimalNum sets the digits after the point.
        /// </summary>
        public static string GetSizeDescription(Int64 size, int decimalNum = 2)
        {
            string mark = "GB";
            string desc;

            var sizeInUnit = size / (float)GBSize;

            if (sizeInUnit < 1)
            {
                mark = "MB";
                sizeInUnit = size / (float)MBSize;
                if (sizeInUnit < 1)
                {
                    mark = "KB";
                    sizeInUnit = size / (float)KBSize;
                }
            }

            string strFormat = "{0:F" + decimalNum + "} {1}";
            desc = string.Format(strFormat, sizeInUnit, mark);

            return desc;
        }

        /// <summary>
        /// Builds and compares 1,048,576 string pairs and discards every result; the work is its
        /// only effect.
        /// </summary>
        public static void Test()
        {
            string str1 = "1234567890qqa";
            string str2 = "abbcksjdskxxb";
            for (int i = 0; i < (1024 * 1024); i++)
            {
                string left = str1 + i.ToString();
                string right = str2 + (i+1).ToString();

                string.Compare(left, right);
            }
        }

        /// <summary>
        /// Recurses down to n == 1, so Factorial(5) is 5*4*3*2*1 = 120. 20! is the largest value
        /// that fits in Int64, and above that the product overflows.
        /// </summary>
        public static Int64 Factorial(Int64 n)
        {
            if (n == 1)
            {
                return 1;
            }
            else
            {
                return n * DiagnoseUtility.Factorial(n - 1);
            }
        }
    }
}
