using System;
using System.Runtime.InteropServices;

namespace WPFData
{
    public enum SYSTEM_HEALTH_CATEGORY
    {
        SHC_IsDiskOptimized,
        SHC_IsSecurityManaged,
        SHC_IsMaintained
    }

    public enum FRAGMENTATION_RATING_ENUM
    {
        NONE,
        LOW,
        MEDIUM,
        HIGH
    }

    /// <summary>
    /// P/Invoke wrapper for StatusMonitor.dll (its exports as ProblemsPageWPFUI ProblemManager calls them). When
    /// the library or an export is missing there is no data: calls do nothing, ref values stay
    /// unchanged and the found-problem count is 0.
    /// </summary>
    public static class StatusMonitor
    {
        [DllImport("StatusMonitor.dll", EntryPoint = "SetCategoryToFix")]
        private static extern void NativeSetCategoryToFix(SYSTEM_HEALTH_CATEGORY eCategory);

        [DllImport("StatusMonitor.dll", EntryPoint = "GetFragmentationPercentageFromTask")]
        private static extern void NativeGetFragmentationPercentageFromTask(char cDrive, ref uint uPercent, ref FRAGMENTATION_RATING_ENUM eRating, ref uint uFiles);

        [DllImport("StatusMonitor.dll")]
        private static extern int GetFoundProblemList();

        [DllImport("StatusMonitor.dll")]
        private static extern int GetFoundProblemListSize(int handle);

        [DllImport("StatusMonitor.dll")]
        private static extern void CloseFoundProblemList(int handle);

        public static void SetCategoryToFix(SYSTEM_HEALTH_CATEGORY eCategory)
        {
            try
            {
                NativeSetCategoryToFix(eCategory);
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        public static void GetFragmentationPercentageFromTask(char cDrive, ref uint uPercent, ref FRAGMENTATION_RATING_ENUM eRating, ref uint uFiles)
        {
            try
            {
                NativeGetFragmentationPercentageFromTask(cDrive, ref uPercent, ref eRating, ref uFiles);
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        /// <summary>
        /// Number of entries in the found-problem list; 0 when StatusMonitor.dll cannot answer.
        /// </summary>
        internal static int GetFoundProblemsCount()
        {
            try
            {
                int handle = GetFoundProblemList();
                int count = GetFoundProblemListSize(handle);
                CloseFoundProblemList(handle);
                return count;
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            return 0;
        }
    }
}
