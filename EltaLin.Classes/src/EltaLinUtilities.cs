/*
 * Prepares and undoes the machine state needed to run the application from portable media, with or
 * without an existing installation. StartupAQ and ShutdownAQ check the stored execution state, the
 * installation registry keys and the configuration switches. They rename some DLLs at once, then
 * fill an ordered list of operations, each naming a method, its arguments and optionally a class.
 * ExecuteOperations runs that list by reflection, raising a progress event per step and a
 * completion event at the end. Static fields carry the data folder, install folder and engine flag
 * from startup to shutdown.
 */
using Ionic.Zip;
using Microsoft.Win32;
using static EltaLin.Classes.PropertyManagerTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using WPFDebug;

namespace EltaLin.Classes
{
    /// <summary>
    /// One instance holds one operation list. The caller fills it with StartupAQ or ShutdownAQ and
    /// then calls ExecuteOperations, passing true or false to match. The queue methods only append;
    /// the private helpers lower in the class are what the queued operations name and reach by
    /// reflection.
    /// </summary>
    public class EltaLinUtilities
    {
        #region Statics
        /// <summary>
        /// Read once, before StartupAQ may call SetCurrentDirectory, so it keeps pointing at the
        /// launch folder after a re-root. The immediate DLL renames use it. The queued operations
        /// call Directory.GetCurrentDirectory() and so follow the re-root.
        /// </summary>
        private static string _CurrentDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// This default covers the installed case. StartupAQ replaces it for portable runs before
        /// it queues anything. The helpers read it only when the queue executes, so the value in
        /// effect at run time is the one used.
        /// </summary>
        private static string _AppDataDirectory = OSUtilities.CommonApplicationDataFolder + BELVIVEL.Common.Config.Company + @"\" + BELVIVEL.Common.Config.ProductName + @"\";
        /// <summary>
        /// Set only by IsProductInstalled when it finds a non-empty InstallDir. Every path built in
        /// QueueStartStopInstalledServices is prefixed with it. Being static, it lets ShutdownAQ on
        /// another instance reuse the folder found by an earlier StartupAQ in the same process.
        /// </summary>
        private static string _CurrentInstallationDir = "";
        /// <summary>
        /// Set only when StartupAQ queues the engine install. ShutdownAQ then queues the matching
        /// uninstall instead of renaming DLLs back. A process that never ran StartupAQ sees false
        /// here.
        /// </summary>
        private static bool _bUninstallSunbelt = false;
        #endregion

        #region Events
        /// <summary>
        /// Raised once per operation, just before that operation is invoked.
        /// </summary>
        public delegate void ProgressUpdateEventHandler(object sender, ProgressUpdateEventArgs e);
        public event ProgressUpdateEventHandler ProgressUpdateEvent;

        /// <summary>
        /// Raised at the end of ExecuteOperations, whether or not every step ran. StartupAQ also
        /// raises it directly when it resumes an interrupted portable run.
        /// </summary>
        public delegate void OperationsCompletedEventHandler(object sender, OperationsCompletedEventArgs e);
        public event OperationsCompletedEventHandler OperationsCompletedEvent;

        /// <summary>
        /// Receives the non-empty string returned by the third-party antivirus check in StartupAQ.
        /// It is raised only on the path with no existing installation.
        /// </summary>
        public delegate void AntivirusDetectedEventHandler(object sender, string sDetected);
        public event AntivirusDetectedEventHandler AntivirusDetectedEvent;
        #endregion

        #region Fields
        /// <summary>
        /// The ordered work list. Shown code only appends to it, and ExecuteOperations walks it
        /// from first to last.
        /// </summary>
        private List<EltaLinOperation> _SetupOperations = new List<EltaLinOperation>();
        /// <summary>
        /// Maps a short product label to an installer GUID. It is filled once in the constructor.
        /// </summary>
        private Dictionary<string, string> _ProductCodes;
        /// <summary>
        /// Loaded in the constructor. QueueRegSvrRegisteredModules queues one registration per File
        /// element it holds.
        /// </summary>
        private XDocument _XmlRegisteredFiles = null;
        private WPFDebug.TraceListener _Debug = new WPFDebug.TraceListener();
        #endregion

        /// <summary>
        /// Construction fails unless the XML file loads from the launch folder. A missing file
        /// surfaces as a FileNotFoundException that names the full path, and any other failure,
        /// such as malformed XML, is rethrown.
        /// </summary>
        public EltaLinUtilities()
        {
            // Load XmlRegisteredFiles
            string sXmlRgistered = _CurrentDirectory + @".\RegisteredFiles.xml";
            try
            {
                _XmlRegisteredFiles = XDocument.Load(sXmlRgistered);
            }
            catch (Exception ex)
            {
                // The exact type is compared, so a DirectoryNotFoundException is not reworded here
                // and goes to the rethrow branch.
                if (ex.GetType() == typeof(FileNotFoundException))
                    throw new FileNotFoundException("File not found: " + sXmlRgistered);
                else
                    throw ex;
            }

            // Populate the product codes dictionary
            _ProductCodes = new Dictionary<string, string>()
            {
                {"SystemSuite12", "{6A615007-721D-4063-B226-EA41EB6604B9}"},
                {"SystemSuite11", "{0F329DFD-E9BE-49F4-B5EE-6CC8232D38E9}"},
                {"Fix-It",      "{5158974E-2D28-4018-9335-7694C2974746}"},
            };
        }

        /// <summary>
        /// Runs on the caller's thread and blocks until the list is done. Steps such as the 5000 ms
        /// Wait and the external launches add to that time. bStartup only picks the operation type
        /// reported in the completion event.
        /// </summary>
        public void ExecuteOperations(bool bStartup=true)
        {
            //Process Operations
            int i = 0;
            try
            {
                // Operations run in the order they were queued, and later steps rely on earlier
                // ones, such as services being installed before they are started. The first
                // exception ends the loop, so no operation after a failing one runs; the failure
                // is written to the trace.
                foreach (EltaLinOperation op in _SetupOperations)
                {
                    _Debug.WriteLine("EltaLin: Calling Method: " + op.OperationMethod + " with params: " + op.OperationParameters);
                    // The counter is pre-incremented, so progress is 1-based. With 12 queued
                    // operations the first reports 1 of 12 and the last 12 of 12.
                    if (ProgressUpdateEvent != null)
                        ProgressUpdateEvent(this, new ProgressUpdateEventArgs(op.OperationProgressMessage, _SetupOperations.Count, ++i));

                    // Lookup is by name only, so it covers public and private, static and instance
                    // members. An overloaded name would make GetMethod throw
                    // AmbiguousMatchException, which the catch below turns into a skipped
                    // remainder.
                    MethodInfo method = null;
                    // A given MethodClass is searched. Otherwise the method must be declared on
                    // this class, which is how private helpers such as CreateTemporaryFiles are
                    // reached.
                    if (op.MethodClass != null)
                        method = op.MethodClass.GetMethod(op.OperationMethod, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    else
                        method = this.GetType().GetMethod(op.OperationMethod, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                    // Invoke ignores the target for static methods, so passing this also works for
                    // the static helpers of other classes. The boxed arguments must match the
                    // parameter count and types; Invoke does not apply the constant conversions a
                    // direct call would.
                    if (method != null)
                    {
                        // An empty parameter list is passed as null, which Invoke accepts for a
                        // method with no parameters.
                        if (op.OperationParameters.Count > 0)
                            method.Invoke(this, op.OperationParameters.ToArray());
                        else
                            method.Invoke(this, null);
                    }
                    else
                        throw new MissingMethodException("Failed to locate method: " + op.OperationMethod);
                }
            }
            catch (Exception e)
            {
                // The "Calling Method" line just above names the failing step. Invoke wraps the
                // step's own exception in a TargetInvocationException.
                _Debug.WriteLine("EltaLin: Operation failed, remaining operations skipped: " + (e.InnerException ?? e).Message);
            }

            // The type is OT_STARTUP when bStartup is true and OT_SHUTDOWN otherwise. The shown
            // event arguments carry no success flag.
            if (OperationsCompletedEvent != null)
                OperationsCompletedEvent(this, new OperationsCompletedEventArgs(bStartup ? OperationsCompletedEventArgs.OperationTypes.OT_STARTUP : OperationsCompletedEventArgs.OperationTypes.OT_SHUTDOWN ));
        }
        /// <summary>
        /// Counts everything in the list, including operations already executed.
        /// </summary>
        public int OperationCount()
        {
            return _SetupOperations.Count;
        }

        /// <summary>
        /// There are five outcomes. Installed with state LES_INSTALLED_PORTABLE returns 0.
        /// Installed in portable mode queues the move to the combined state. Installed and not
        /// portable records LES_INSTALLED and returns 0. Not installed, portable, with a stored
        /// LES_PORTABLE raises completion and returns 0. Otherwise it queues portable or plain
        /// setup. A nonzero return is the list size. DLL renames and the database copy happen now,
        /// not when the queue runs.
        /// </summary>
        public int StartupAQ()
        {
            _Debug.WriteLine("StartupAQ");
            EltaLinOperation op = null;
            // Every path that reaches SetExecutionState at the end overwrites this value first, so
            // LES_INVALID is never stored from here.
            AppExecutionState eState = AppExecutionState.LES_INVALID;

            // Besides answering, this call caches the install folder used later by
            // QueueStartStopInstalledServices.
            if (IsProductInstalled())
            {
                // This return raises no completion event, unlike the resume path further down.
                if (GetExecutionState() == AppExecutionState.LES_INSTALLED_PORTABLE)
                    return 0;       // Installed, nothing do

                if (IsInPortableMode())
                {
                    //##### Installed with portable - TRANSITIONING TO INSTALLED_PORTABLE
                    _Debug.WriteLine("StartupAQ: Portable with installed application");
                    // This branch runs only when an installation exists. It stops the installed
                    // services before starting the portable ones, and ShutdownAQ reverses that for
                    // this state.
                    eState = AppExecutionState.LES_INSTALLED_PORTABLE;

                    // CD media will not have require write privlidges, detect and re-root the execution
                    if (!OSUtilities.CanWriteToMedia())
                    {
                        // For media that cannot be written, everything is copied under the temp
                        // folder and the process directory moves there. The later Product.cfg
                        // write and every queued Directory.GetCurrentDirectory() then point at the
                        // copy, while _CurrentDirectory stays on the media.
                        _AppDataDirectory = OSUtilities.TempFolder + @"\" + BELVIVEL.Common.Config.Company + @"\" + BELVIVEL.Common.Config.ProductName;
                        // If the folder does not exists, create it
                        if (!Directory.Exists(_AppDataDirectory))
                            Directory.CreateDirectory(_AppDataDirectory);
                        // Copy from current data directory to new directory, and set the app domain path to the new directory
                        OSUtilities.CopyRecursive(_CurrentDirectory, _AppDataDirectory);
                        // This call must come after the copy, because the config file written next
                        // is looked up in the new current directory.
                        Directory.SetCurrentDirectory(_AppDataDirectory);
                    }
                    else
                    {
                        _AppDataDirectory = _CurrentDirectory;
                        // Writable media keeps data beside the program, separated per machine.
                        // Launched from E:\App on machine PC1, the folder is
                        // E:\App\PortableData\PC1\ followed by the company and product subfolders.
                        _AppDataDirectory = Path.Combine(_AppDataDirectory, "PortableData", Environment.MachineName, BELVIVEL.Common.Config.Company, BELVIVEL.Common.Config.Product);
                    }

                    // Update the AppDataPath in the config, in the copy when the run was re-rooted
                    ConfigUtilities.WritePrivateProfileString("CONFIG", "AppDataPath", _AppDataDirectory, Path.Combine(Directory.GetCurrentDirectory(), @"Product.cfg"));

                    // Queued first, so the installed copies are stopped and unregistered before
                    // the same services are registered from the portable folder.
                    QueueStartStopInstalledServices(false);

                    // Only queued here; the folder is created when the queue runs.
                    op = new EltaLinOperation("Creating a temporary folders", "CreateTemporaryDataFolder");
                    _SetupOperations.Add(op);

                    // Copy the "AIScript.stg" to the data directory
                    op = new EltaLinOperation("Creating temporary files", "CreateTemporaryFiles");
                    _SetupOperations.Add(op);

                    // Install the AV Engine
                    if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableAntivirus", true))
                    {
                        // The engine counts as present when its service process is running. It is
                        // installed only when absent, and the static flag records that this run
                        // did the install.
                        if (!IsSunbeltInstalled())
                        {
                            // The order matters. The MSI install comes first, then the atom, then
                            // InitializeSunbelt, which copies files from the folder the MSI fills.
                            op = new EltaLinOperation("Installing anti-malware engine", "InstallSunbelt", new object[] { true });
                            _SetupOperations.Add(op);

                            op = new EltaLinOperation("Creating memory check atom", "CreateMemCheckAtom", typeof(AntivirusUtilities));
                            _SetupOperations.Add(op);

                            op = new EltaLinOperation("Initializing anti-malware services", "InitializeSunbelt");
                            _SetupOperations.Add(op);

                            _bUninstallSunbelt = true;
                        }
                    }
                    else
                    {
                        // With portable antivirus switched off, the engine DLLs get an underscore
                        // prefix so they are not found under their usual names. ShutdownAQ renames
                        // them back.
                        if (File.Exists(Path.Combine(_CurrentDirectory, "DSEngineUI.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, "DSEngineUI.dll"), Path.Combine(_CurrentDirectory, "_DSEngineUI.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"UpdateCheck.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, @"UpdateCheck.dll"), Path.Combine(_CurrentDirectory, @"_UpdateCheck.dll"));

                        // A leftover underscore copy is deleted first because File.Move throws an
                        // IOException when the destination already exists.
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACME.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, @"_ACME.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"ACME.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, @"ACME.dll"), Path.Combine(_CurrentDirectory, @"_ACME.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEAPTask.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, @"ACMEAPTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEEMTask.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, @"ACMEEMTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEUpdateTask.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, @"ACMEUpdateTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll"));
                    }

                    // Setup Task Control
                    QueueInstallServices(true, true);

                    // Setup Module Registration
                    QueueRegSvrRegisteredModules(true);

                    // Post Registered Modules
                    QueuePostRegisteredFiles(true);

                    // Start
                    QueueStartServices(true);

                    // Setup firewall
                    if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableFirewall", true))
                    {
                        // Kernel drivers, must be powered on with admin rights
                        op = new EltaLinOperation("Configuring firewall drivers", "SetupFirewallDrivers", new object[] { true }, typeof(FirewallUtilities));
                        // The drivers are queued before the firewall services that follow.
                        _SetupOperations.Add(op);

                        // Services {MxFw*}
                        op = new EltaLinOperation("Installing firewall services", "StartNetDefense", new object[] { Directory.GetCurrentDirectory(), true, true }, typeof(FirewallUtilities));
                        // The second and third arguments are true here. ShutdownAQ queues the same
                        // method with false in the second position to stop the services.
                        _SetupOperations.Add(op);
                    }
                    else
                    {
                        // With the portable firewall switched off, its two DLLs are renamed aside
                        // in the same way as the engine DLLs.
                        if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwStat.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, "MxFwStat.dll"), Path.Combine(_CurrentDirectory, "_MxFwStat.dll"));
                        if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwLogs.dll")))
                            File.Move(Path.Combine(_CurrentDirectory, "MxFwLogs.dll"), Path.Combine(_CurrentDirectory, "_MxFwLogs.dll"));
                    }

                    // Defrag
                    QueueDefragSettings();
                }
                else
                {
                    // Installed, nothing do
                    eState = AppExecutionState.LES_INSTALLED;
                    // A normal installed run records LES_INSTALLED and queues nothing, so the
                    // return value is 0.
                    SetExecutionState(eState);
                    return 0;
                }
            }
            else
            {
                _Debug.WriteLine("StartupAQ: Portable/No Installation");
                // Reached when no installation keys were found.
                if (IsInPortableMode())
                {
                    //##### Portable only - TRANSITIONING TO PORTABLE
                    if (GetExecutionState() == AppExecutionState.LES_PORTABLE)
                    {
                        // Fallthrough on crash instead of closing
                        _Debug.WriteLine("StartupAQ: Last execution was aborted, resuming portable");
                        // The stored state is still LES_PORTABLE only when the previous portable
                        // shutdown never reached its reset to LES_INVALID. Setup is skipped and
                        // completion is signalled as though the queue had run.
                        if (OperationsCompletedEvent != null)
                            OperationsCompletedEvent(this, new OperationsCompletedEventArgs(OperationsCompletedEventArgs.OperationTypes.OT_STARTUP));

                        return 0;
                    }

                    // A new portable session starts here. The state is recorded at the end of
                    // queuing, before anything runs.
                    eState = AppExecutionState.LES_PORTABLE;

                    // CD media will not have require write privlidges, detect and re-root the execution
                    if (!OSUtilities.CanWriteToMedia())
                    {
                        // This is the same re-root as the installed-portable branch.
                        // Current-directory paths used afterwards resolve inside the temp copy.
                        _AppDataDirectory = OSUtilities.TempFolder + @"\" + BELVIVEL.Common.Config.Company + @"\" + BELVIVEL.Common.Config.ProductName;
                        // If the folder does not exists, create it
                        if (!Directory.Exists(_AppDataDirectory))
                            Directory.CreateDirectory(_AppDataDirectory);
                        // Copy from current data directory to new directory, and set the app domain path to the new directory
                        OSUtilities.CopyRecursive(_CurrentDirectory, _AppDataDirectory);
                        Directory.SetCurrentDirectory(_AppDataDirectory);
                    }
                    else
                    {
                        _AppDataDirectory = _CurrentDirectory;
                        // This is the same per-machine layout as the installed-portable branch,
                        // PortableData\<machine name>\company\product under the launch folder.
                        _AppDataDirectory = Path.Combine(_AppDataDirectory, "PortableData", Environment.MachineName, BELVIVEL.Common.Config.Company, BELVIVEL.Common.Config.Product);
                    }
                    
                    // Update the AppDataPath in the config, in the copy when the run was re-rooted
                    ConfigUtilities.WritePrivateProfileString("CONFIG", "AppDataPath", _AppDataDirectory,  Path.Combine(Directory.GetCurrentDirectory(), @"Product.cfg"));
                }
                else
                {
                    // Without portable mode and without an installation, the state is still
                    // LES_INSTALLED. The setup below is queued against the common application data
                    // folder.
                    eState = AppExecutionState.LES_INSTALLED;
                    _AppDataDirectory = OSUtilities.CommonApplicationDataFolder + @"\" + BELVIVEL.Common.Config.Company + @"\" + BELVIVEL.Common.Config.ProductName;
                }

                // The data folder itself is created only when this operation runs. The database
                // copy below creates it immediately because it cannot wait.
                op = new EltaLinOperation("Creating temporary folders", "CreateTemporaryDataFolder");
                _SetupOperations.Add(op);

                // Copy the "AIScript.stg" to the data directory
                op = new EltaLinOperation("Creating temporary files", "CreateTemporaryFiles");
                _SetupOperations.Add(op);

                // Setup Serialization
                QueueSerialization(true);
  
                // Install the AV Engine
                string sDetected = AntivirusUtilities.Is3rdPartyAVInstalled();
                // Count() on a string counts its characters, so any non-empty result means another
                // antivirus was reported. The event fires only when someone has subscribed.
                if (sDetected.Count() > 0 && AntivirusDetectedEvent != null)
                {
                    _Debug.WriteLine("StartupAQ: 3rd party AV detected: " + sDetected);
                    AntivirusDetectedEvent(this, sDetected);
                }
                // The engine is queued only when the config allows it and nothing else was
                // detected. A detection therefore also sends this path to the DLL renames in the
                // else branch.
                if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableAntivirus", true) && sDetected.Count() == 0)
                {
                    if (!IsSunbeltInstalled())
                    {
                        _Debug.WriteLine("StartupAQ: Installing Sunbelt");
                        op = new EltaLinOperation("Installing anti-malware engine", "InstallSunbelt", new object[] { true });
                        _SetupOperations.Add(op);

                        op = new EltaLinOperation("Creating memory check atom", "CreateMemCheckAtom", typeof(AntivirusUtilities));
                        _SetupOperations.Add(op);

                        op = new EltaLinOperation("Initializing anti-malware services", "InitializeSunbelt");
                        _SetupOperations.Add(op);

                        _bUninstallSunbelt = true;
                    }
                }
                else
                {
                    // Unlike the installed-portable branch, each stale underscore copy is removed
                    // before its rename, so File.Move never meets an existing destination.
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_DSEngineUI.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, "_DSEngineUI.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "DSEngineUI.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "DSEngineUI.dll"), Path.Combine(_CurrentDirectory, "_DSEngineUI.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"_UpdateCheck.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, @"_UpdateCheck.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"UpdateCheck.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, @"UpdateCheck.dll"), Path.Combine(_CurrentDirectory, @"_UpdateCheck.dll"));

                    if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACME.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, @"_ACME.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"ACME.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, @"ACME.dll"), Path.Combine(_CurrentDirectory, @"_ACME.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEAPTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, @"ACMEAPTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEAPTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEEMTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, @"ACMEEMTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEEMTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, @"ACMEUpdateTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, @"ACMEUpdateTask.dll"), Path.Combine(_CurrentDirectory, @"_ACMEUpdateTask.dll"));
                }

                // Copy the data file if it does not exists
                Directory.CreateDirectory(_AppDataDirectory);
                // This runs at queue time, ahead of the queued folder creation, which is why the
                // directory is created on the line above. An existing database is left alone, so
                // data persists between portable runs.
                if (!File.Exists(Path.Combine(_AppDataDirectory, @"ProcessDatabaseSQLite.db")))
                    File.Copy(Path.Combine(_CurrentDirectory, @"DatabaseSQLite\ProcessDatabaseSQLite.db"), Path.Combine(_AppDataDirectory, @"ProcessDatabaseSQLite.db"));

                // Setup Task Services
                QueueInstallServices(true, true);

                // Setup Module Registration
                QueueMsiRegisteredModules(true);
                // Registration uses MSI self-registration of the fixed module set, then regsvr32
                // of every file in the XML, then the shell extensions.
                QueueRegSvrRegisteredModules(true);
                QueuePostRegisteredFiles(true);

                // Defrag
                QueueDefragSettings();

                // Kernel drivers, must be powered on with admin rights
                op = new EltaLinOperation("Initializing Net Defense drivers", "SetupFirewallDrivers", new object[] { true }, typeof(FirewallUtilities));
                // In this path the drivers are queued whatever PortableFirewall says. Only the
                // firewall service install below depends on that switch.
                _SetupOperations.Add(op);

                // Start
                QueueStartServices(true);

                // Setup firewall
                if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableFirewall", true))
                {
                    // Services {MxFw*}
                    op = new EltaLinOperation("Installing firewall services", "InstallNetDefense", new object[] { Directory.GetCurrentDirectory() }, typeof(FirewallUtilities));
                    // This path queues InstallNetDefense with only the folder. The
                    // installed-portable path uses StartNetDefense instead.
                    _SetupOperations.Add(op);
                }
                else
                {
                    // The rename mirrors the engine DLL handling: delete any stale underscore
                    // copy, then move the live file aside.
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_MxFwStat.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, "_MxFwStat.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwStat.dll")))
                       File.Move(Path.Combine(_CurrentDirectory, "MxFwStat.dll"), Path.Combine(_CurrentDirectory, "_MxFwStat.dll"));

                    if (File.Exists(Path.Combine(_CurrentDirectory, "_MxFwLogs.dll")))
                        File.Delete(Path.Combine(_CurrentDirectory, "_MxFwLogs.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwLogs.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "MxFwLogs.dll"), Path.Combine(_CurrentDirectory, "_MxFwLogs.dll"));
                }
            }

            // The state is stored before ExecuteOperations runs anything. A process that dies
            // mid-queue therefore leaves LES_PORTABLE behind, which is what the resume check
            // reads.
            SetExecutionState(eState);
            // The count includes anything already in the list before this call.
            return _SetupOperations.Count;
        }

        /// <summary>
        /// Queues work only when the stored state is LES_PORTABLE or LES_INSTALLED_PORTABLE;
        /// otherwise the list is untouched. It runs nothing, so the caller follows with
        /// ExecuteOperations(false). The final state is written now, before the queued steps run.
        /// </summary>
        public void ShutdownAQ()
        {
            AppExecutionState eState = GetExecutionState();
            EltaLinOperation op = null;

            //###### PORTABLE or INSTALLED_PORTABLE
            if (eState == AppExecutionState.LES_PORTABLE || eState == AppExecutionState.LES_INSTALLED_PORTABLE)
            {
                // Stop firewall
                if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableFirewall", true))
                {
                    // Services {MxFw*}
                    op = new EltaLinOperation("Stopping firewall services", "StartNetDefense", new object[] { Directory.GetCurrentDirectory(), false, true }, typeof(FirewallUtilities));
                    // The firewall services are stopped before their drivers are removed, the
                    // reverse of the startup order.
                    _SetupOperations.Add(op);

                    // Kernel drivers, must be powered on with admin rights
                    op = new EltaLinOperation("Removing firewall drivers", "SetupFirewallDrivers", new object[] { false }, typeof(FirewallUtilities));
                    _SetupOperations.Add(op);
                }
                else
                {
                    // A file with the normal name is deleted first so the underscore copy can be
                    // moved back without File.Move throwing.
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_MxFwStat.dll")))
                    {
                        if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwStat.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, "MxFwStat.dll"));
                        File.Move(Path.Combine(_CurrentDirectory, "_MxFwStat.dll"), Path.Combine(_CurrentDirectory, "MxFwStat.dll"));
                    }
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_MxFwLogs.dll")))
                    {
                        if (File.Exists(Path.Combine(_CurrentDirectory, "MxFwLogs.dll")))
                            File.Delete(Path.Combine(_CurrentDirectory, "MxFwLogs.dll"));
                        File.Move(Path.Combine(_CurrentDirectory, "_MxFwLogs.dll"), Path.Combine(_CurrentDirectory, "MxFwLogs.dll"));
                    }
                }

                // Stop Task Control
                QueueStartServices(false);
                // The services are stopped by the line above before they are unregistered here.
                QueueInstallServices(false, false);

                // Un-register modules
                QueueRegSvrRegisteredModules(false);
                // Undoes the MSI self-registration queued at startup.
                QueueMsiRegisteredModules(false);

                // Verify services are actually stopped, these are kept up to date for all setup directories
                string[] sKillProcesses = { "MxTask.exe", "MxTask2.exe", "SBAMSVC.exe", "QUASATORWinMonEngine.exe", "MxTask", "MxTask2", "SBAMSVC", "QUASATORWinMonEngine" };
                // The array is wrapped in an object[] so that Invoke receives it as one string[]
                // argument, not as the argument list itself. Each service is listed both with and
                // without ".exe".
                op = new EltaLinOperation("Verifying service cleanup", "KillProcesses", new object[] { sKillProcesses }, typeof(OSUtilities));
                _SetupOperations.Add(op);

                // The engine is uninstalled only if StartupAQ in this process installed it.
                // Otherwise the DLLs renamed at startup are restored.
                if (_bUninstallSunbelt)
                {
                    op = new EltaLinOperation("Removing anti-malware engine", "InstallSunbelt", new object[] { false });
                    _SetupOperations.Add(op);
                }
                else
                {
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_DSEngineUI.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_DSEngineUI.dll"), Path.Combine(_CurrentDirectory, "DSEngineUI.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_UpdateCheck.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_UpdateCheck.dll"), Path.Combine(_CurrentDirectory, "UpdateCheck.dll"));

                    if (File.Exists(Path.Combine(_CurrentDirectory, "_ACME.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_ACME.dll"), Path.Combine(_CurrentDirectory, "ACME.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_ACMEEMTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_ACMEEMTask.dll"), Path.Combine(_CurrentDirectory, "ACMEEMTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_ACMEAPTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_ACMEAPTask.dll"), Path.Combine(_CurrentDirectory, "ACMEAPTask.dll"));
                    if (File.Exists(Path.Combine(_CurrentDirectory, "_ACMEUpdateTask.dll")))
                        File.Move(Path.Combine(_CurrentDirectory, "_ACMEUpdateTask.dll"), Path.Combine(_CurrentDirectory, "ACMEUpdateTask.dll"));
                }

                // Revert the execution state back to installed
                if (eState == AppExecutionState.LES_INSTALLED_PORTABLE)
                {
                    // In the combined state, the installed services are re-registered and
                    // restarted from the cached install folder, and the state returns to
                    // LES_INSTALLED.
                    QueueStartStopInstalledServices(true);
                    SetExecutionState(AppExecutionState.LES_INSTALLED);
                }
                else
                {
                    // Storing LES_INVALID here means the next StartupAQ will not take the resume
                    // path.
                    SetExecutionState(AppExecutionState.LES_INVALID);
                    QueueSerialization(false);
                    QueueFinalCleanup();
                }
            }
        }

        private void ArchiveInstallationSettings()
        {
        }

        /// <summary>
        /// Runs from the queue and uses whatever _AppDataDirectory holds at that moment.
        /// </summary>
        private void CreateTemporaryDataFolder()
        {
            if (Directory.Exists(_AppDataDirectory) == false)
                Directory.CreateDirectory(_AppDataDirectory);
        }
        /// <summary>
        /// The source is always the launch folder. An existing copy in the data folder is kept, not
        /// overwritten.
        /// </summary>
        private void CreateTemporaryFiles()
        {
            // Copy the "AIScript.stg" to the data directory if it is not there yet
            if (File.Exists(Path.Combine(_AppDataDirectory, "AIScript.stg")) == false)
                File.Copy(Path.Combine(_CurrentDirectory, "AIScript.stg"), Path.Combine(_AppDataDirectory, "AIScript.stg"));
        }
        /// <summary>
        /// true queues the check and then the store; false queues removal and then deactivation.
        /// All four methods are static members of SerializationUtilities.
        /// </summary>
        private void QueueSerialization(bool bInitialize)
        {
            EltaLinOperation op;
            if (bInitialize)
            {
                string sSerialNumber = "<SERIAL_NUMBER>";

                // The same value goes into the first three arguments, followed by false.
                op = new EltaLinOperation("Verifying serial number", "CheckSerialNumber", new object[] { sSerialNumber, sSerialNumber, sSerialNumber, false }, typeof(SerializationUtilities));
                _SetupOperations.Add(op);
                op = new EltaLinOperation("Verifying serial number", "StoreSerialNumber", new object[] { Directory.GetCurrentDirectory(), sSerialNumber }, typeof(SerializationUtilities));
                _SetupOperations.Add(op);
            }
            else
            {
                op = new EltaLinOperation("Removing serial number", "DeleteSerialNumber", typeof(SerializationUtilities));
                _SetupOperations.Add(op);
                op = new EltaLinOperation("Deactivating serial number", "CleanupActivation", typeof(SerializationUtilities));
                _SetupOperations.Add(op);
            }
        }

        /// <summary>
        /// Extracts every archive entry into the common program files folder, replacing existing
        /// files without asking.
        /// </summary>
        private void UnpackAVArchive()
        {
            using (ZipFile zippedAV = ZipFile.Read(Directory.GetCurrentDirectory() + @"\Antivirus.zip"))
            {
                foreach (ZipEntry item in zippedAV)
                {
                    item.Extract(OSUtilities.CommonProgramFilesFolder, ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }

        /// <summary>
        /// Runs msiexec unattended with the progress-only /passive UI, using /i to install and /x
        /// to uninstall. The MSI is taken from the current directory, which after a re-root is the
        /// temp copy.
        /// </summary>
        private void InstallSunbelt(bool bInstall)
        {
            if (bInstall) // INSTALLING
            {
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\MsiExec.exe", "/passive /i \"" + Directory.GetCurrentDirectory() + @"\SunbeltInstaller.msi""", 120000, true);
            }
            else // UNINSTALLING
            {
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\MsiExec.exe", "/passive /x \"" + Directory.GetCurrentDirectory() + @"\SunbeltInstaller.msi""", 120000, true);
            }
        }

        /// <summary>
        /// On a 64-bit OS, file redirection is switched off so that, in a 32-bit process, the
        /// System32 and drivers paths reach the native folders rather than SysWOW64. Files already
        /// present are not replaced, and each OS kind copies from its own architecture subfolder.
        /// </summary>
        private void InitializeSunbelt()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // Disable the WOW file redirection
                OSUtilities.Wow64EnableWow64FsRedirection(false);

                // Copy Bootscanner
                if (!File.Exists(Path.Combine(OSUtilities.SystemFolder, "sbbd.exe")))
                    File.Copy(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\x64\sbbd.exe", Path.Combine(OSUtilities.SystemFolder, "sbbd.exe"));

                // Copy RE driver
                if (!File.Exists(Path.Combine(OSUtilities.SystemFolder, @"drivers\SBREDrv.sys")))
                    File.Copy(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\drivers\amd64\SBREDrv.sys", Path.Combine(OSUtilities.SystemFolder, @"drivers\SBREDrv.sys"));

                // Only the 64-bit branch turns a failed launch into an exception, which
                // ExecuteOperations reports as the failing step.
                if (!OSUtilities.LaunchApplication(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\x64\SBSetupDrivers.exe", "/install \"" + OSUtilities.CommonProgramFilesFolder + "\\Antivirus\\\" /ARVA", 1000, false))
                    throw new IOException(@"Failed to launch SBSetupDrivers.exe /install <INSTALLDIR> /ARVA");

                // Enable the WOW file redirection
                OSUtilities.Wow64EnableWow64FsRedirection(true);
            }
            else
            {
                // Copy Bootscanner
                if (!File.Exists(Path.Combine(OSUtilities.SystemX86Folder, "sbbd.exe")))
                    File.Copy(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\x32\sbbd.exe", Path.Combine(OSUtilities.SystemX86Folder, "sbbd.exe"));

                // Copy RE driver
                if (!File.Exists(Path.Combine(OSUtilities.SystemX86Folder, @"drivers\SBREDrv.sys")))
                    File.Copy(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\drivers\i386\SBREDrv.sys", Path.Combine(OSUtilities.SystemX86Folder, @"drivers\SBREDrv.sys"));

                // On a 32-bit OS the launch result is not checked, so a failure here does not stop
                // the queue.
                OSUtilities.LaunchApplication(OSUtilities.CommonProgramFilesFolder + @"\Antivirus\x32\SBSetupDrivers.exe", "/install \"" + OSUtilities.CommonProgramFilesFolder + "\\Antivirus\\\" /ARVA", 1000, false);
            }

            // These two calls run on both branches once the driver setup launch has been made.
            AntivirusUtilities.InitDllDirectory();
            AntivirusUtilities.ActivateRTScanner(true, Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Queues one operation per File element in document order, with the element text as the
        /// path. An XML file without File elements queues nothing.
        /// </summary>
        private void QueueRegSvrRegisteredModules(bool bRegister)
        {
            EltaLinOperation op = null;
            string sOperationPrefix = bRegister ? "Registering module: " : "Un-registering module: ";
            // Start with the XmlRegisteredFiles - these are .ocx/.dll server modules
            foreach (XElement element in _XmlRegisteredFiles.Descendants("File"))
            {
                op = new EltaLinOperation(sOperationPrefix + element.Value, "RegSvrFile", new object[] { element.Value, bRegister });
                _SetupOperations.Add(op);
            }
        }

        /// <summary>
        /// Queues msiexec registration for a fixed set of modules; TaskCtrl.dll is also passed to
        /// regsvr32. On a 64-bit OS this adds 7 operations: two for TaskCtrl and one each for mxpm,
        /// mxpm64, mxlogger, mxlogger64 and acme. A 32-bit OS gets 5.
        /// </summary>
        private void QueueMsiRegisteredModules(bool bRegister)
        {
            EltaLinOperation op = null;
            string sOperationPrefix = bRegister ? "Registering Module: " : "Un-registering module: ";

            string sFile = @"TaskCtrl.dll";
            op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
            _SetupOperations.Add(op);
            op = new EltaLinOperation(sOperationPrefix + sFile, "RegSvrFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
            _SetupOperations.Add(op);


            sFile = @"mxpm.dll";
            op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
            _SetupOperations.Add(op);
            if (Environment.Is64BitOperatingSystem)
            {
                sFile = @"mxpm64.dll";
                op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
                _SetupOperations.Add(op);
            }

            sFile = @"mxlogger.dll";
            op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
            _SetupOperations.Add(op);
            if (Environment.Is64BitOperatingSystem)
            {
                sFile = @"mxlogger64.dll";
                op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
                _SetupOperations.Add(op);
            }

            sFile = @"acme.dll";
            op = new EltaLinOperation(sOperationPrefix + sFile, "MsiExecFile", new object[] { Directory.GetCurrentDirectory() + @"\" + sFile, bRegister });
            _SetupOperations.Add(op);
        }

        // Checks for presence of install keys by any past and current product
        private bool IsProductInstalled()
        {
            RegistryKey regKeys;

            // On a 64-bit OS the Wow6432Node path, which holds the 32-bit registry view, is read
            // explicitly. In both views the first product key is tried before the second.
            if (Environment.Is64BitOperatingSystem)
            {
                regKeys = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Telranix\SystemSuite\CurrentVersion\GlobalProperties");
                if (regKeys == null)
                    regKeys = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Telranix\Fix-It\CurrentVersion\GlobalProperties");
            }
            else
            {
                regKeys = Registry.LocalMachine.OpenSubKey(@"Software\Telranix\SystemSuite\CurrentVersion\GlobalProperties");
                if (regKeys == null)
                    regKeys = Registry.LocalMachine.OpenSubKey(@"Software\Telranix\Fix-It\CurrentVersion\GlobalProperties");
            }

            if (regKeys == null)
                return false;

            string installDir = "";
            // A missing InstallDir value becomes an empty string. A key without a usable folder
            // therefore counts as not installed and leaves the cached folder unchanged.
            installDir = (regKeys.GetValue("InstallDir") ?? "").ToString();
            if (installDir.Length > 0)
            {
                _CurrentInstallationDir = installDir;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Detection rests on a running process with that name. An installed but stopped service,
        /// or any error while listing processes, gives false.
        /// </summary>
        private bool IsSunbeltInstalled()
        {
            try
            {
                Process[] procs = Process.GetProcessesByName("SBAMSvc");
                if (procs.Count() > 0)
                    return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
        private bool IsInPortableMode()
        {
            // Portable mode comes straight from the shared configuration.
            return BELVIVEL.Common.Config.IsPortable;
        }

        //
        // The following methods are invoked by the operation queue
        //
        private void RegSvrFile(string sFilePath, bool bRegister)
        {
            // /s keeps regsvr32 from showing dialogs, and /u switches it to unregistering.
            if (bRegister)
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\regsvr32.exe", @"/s """ + sFilePath + "\"", 30000, false);      // register
            else
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\regsvr32.exe", @"/s /u """ + sFilePath + "\"", 30000, false);   // un-register
        }
        /// <summary>
        /// msiexec /y self-registers a module and /z unregisters it.
        /// </summary>
        private void MsiExecFile(string sFilePath, bool bRegister)
        {
            if (bRegister)
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\MsiExec.exe", @"/y """ + sFilePath + "\"", 30000, false);        // register COM / dll ops
            else
                OSUtilities.LaunchApplication(OSUtilities.SystemX86Folder + @"\MsiExec.exe", @"/z """ + sFilePath + "\"", 30000, false);       // Un-register
        }

        /// <summary>
        /// Installs the task control services
        /// </summary>
        /// <param name="bInstall">true for install, false for remove</param>
        /// <param name="bStart">true to start, false to stop</param>
        private void QueueInstallServices(bool bInstall, bool bStart = false)
        {
            EltaLinOperation op;

            // With PortableTaskServer switched off nothing is queued. The bStart argument is not
            // read here.
            if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableTaskServer", true))
            {
                if (bInstall)
                {
                    // {MxTask1-n} Process Control
                    op = new EltaLinOperation("Installing MXTask service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\MXTask.exe", @"/register", 0u, false }, typeof(OSUtilities));
                    // MXTask is handled before TaskMgr in both directions. The u suffix boxes the
                    // value as a uint for the reflective call.
                    _SetupOperations.Add(op);
                    // {TaskMgr}  Task control
                    op = new EltaLinOperation("Installing TaskMgr service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\TaskMgr.exe", @"/Setup", 0u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                }
                else
                {
                    // {MxTask1-n} Process Control
                    op = new EltaLinOperation("Removing MXTask service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\MXTask.exe", @"/unregister", 15000u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                    // {TaskMgr}  Task control
                    op = new EltaLinOperation("Removing TaskMgr service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\TaskMgr.exe", @"/remove", 15000u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                }
            }
        }

        /// <summary>
        /// Starting queues TaskMgr and then a 5000 ms Wait that gives it time before later steps
        /// run. The monitor service has its own config switch, so either part can be queued without
        /// the other.
        /// </summary>
        private void QueueStartServices(bool bStart)
        {
            EltaLinOperation op;
            if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableTaskServer", true))
            {
                if (bStart)
                {
                    // {TaskMgr}  Task control
                    op = new EltaLinOperation("Starting TaskMgr service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\TaskMgr.exe", @"/Start", 0u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);

                    // Wait takes an int, so 5000 is boxed without the u suffix used for the launch
                    // arguments.
                    op = new EltaLinOperation("Waiting for services...", "Wait", new object[] { 5000 });
                    _SetupOperations.Add(op);
                }
                else
                {
                    // {TaskMgr}  Task control
                    op = new EltaLinOperation("Starting TaskMgr service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\TaskMgr.exe", @"/stop", 15000u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                }
            }

            if (BELVIVEL.Common.Config.GetValue<bool>("CONFIG", "PortableWinMon", true))
            {
                if (bStart)
                {
                    op = new EltaLinOperation("Starting QUASATORWindowsMonitor service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\AVQWinMonEngine.exe", @"/SSINSTALLSTARTSERVICE", 0u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                }
                else
                {
                    op = new EltaLinOperation("Stopping QUASATORWindowsMonitor service", "LaunchApplication", new object[] { Directory.GetCurrentDirectory() + @"\AVQWinMonEngine.exe", @"/SCM/UNINSTALL", 15000u, false }, typeof(OSUtilities));
                    _SetupOperations.Add(op);
                }
            }
        }

        /// <summary>
        /// Stores the state as a DWORD under GlobalProperties in the local machine store, and
        /// disposes the proxy after the write.
        /// </summary>
        private void SetExecutionState(AppExecutionState appState)
        {
            using (CPropMgrProxy propMgr = new CPropMgrProxy())
            {
                propMgr.Open("GlobalProperties", (uint)PMKEYS.PMKEY_LOCAL_MACHINE);
                propMgr.SetDWORD("AppExecutionState", (uint)appState);
            }

        }
        /// <summary>
        /// The enum cast does not validate, so a stored number outside the enum matches none of the
        /// state checks in StartupAQ or ShutdownAQ.
        /// </summary>
        private AppExecutionState GetExecutionState()
        {
            using (CPropMgrProxy propMgr = new CPropMgrProxy())
            {
                propMgr.Open("GlobalProperties", (uint)PMKEYS.PMKEY_LOCAL_MACHINE);
                uint uExecutionState = 0;
                propMgr.GetDWORD("AppExecutionState", ref uExecutionState);
                return (AppExecutionState)uExecutionState;
            }
        }

        // The following methods are used to Start/Stop installed services, which is required for portable transitioning
        private void QueueStartStopInstalledServices(bool bStart)
        {
            // {MxTask1-n}, {TaskMgr}, {WinMon}
            EltaLinOperation op;
            // Starting runs register, then start for MXTask, setup, then start for TaskMgr, then
            // the monitor install-and-start. All use executables from the cached install folder.
            if (bStart)
            {
                // Register
                op = new EltaLinOperation("Registering the installed MXTask service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\MXTask.exe", @"/register", 30000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
                op = new EltaLinOperation("Starting the installed MXTask service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\MXTask.exe", @"/start", 30000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
                
                op = new EltaLinOperation("Registering the installed TaskMgr service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\TaskMgr.exe", @"/Setup Now", 30000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
                op = new EltaLinOperation("Starting the installed TaskMgr service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\TaskMgr.exe", @"/start", 30000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);

                op = new EltaLinOperation("Starting the installed QUASATORWindowsMonitor service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\AVQWinMonEngine.exe", @"/SSINSTALLSTARTSERVICE", 5000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
            }
            else
            {
                // Stopping handles TaskMgr first, then MXTask, then removes the monitor service.
                op = new EltaLinOperation("Stopping the installed TaskMgr service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\TaskMgr.exe", @"/stop", 15000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);

                op = new EltaLinOperation("Removing the installed MXTask service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\MXTask.exe", @"/unregister", 15000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
                op = new EltaLinOperation("Stopping the installed MXTask service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\MXTask.exe", @"/stop", 15000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);

                op = new EltaLinOperation("Removing the installed Windows Monitor service", "LaunchApplication", new object[] { _CurrentInstallationDir + @"\AVQWinMonEngine.exe", @"/SCM/UNINSTALL", 15000u, false }, typeof(OSUtilities));
                _SetupOperations.Add(op);
            }
        }

        private void QueueDefragSettings()
        {
            EltaLinOperation op;
            // The second argument is passed as the int 3.
            op = new EltaLinOperation("Configuring defrag engine", "SetDefragEngineIS", new object[] { Directory.GetCurrentDirectory(), 3 }, typeof(DefragUtilities));
            _SetupOperations.Add(op);
        }
        /// <summary>
        /// Deletes only this one file from the data folder. An absent file is skipped.
        /// </summary>
        private void FinalCleanup()
        {
            string sFilePath;
            sFilePath = Path.Combine(_AppDataDirectory, "systemsuite.stg");
            if (File.Exists(sFilePath))
                File.Delete(sFilePath);
        }

        private void QueueFinalCleanup()
        {
            // The empty argument array leads ExecuteOperations to invoke this parameterless
            // method.
            EltaLinOperation op = new EltaLinOperation("Removing temporary files", "FinalCleanup", new object[] { });
            _SetupOperations.Add(op);
        }

        // This function registers shell extension modules which are not listed in RegisteredFiles.xml
        private void QueuePostRegisteredFiles(bool bRegister)
        {
            // QUASATOR Shell Extension
            EltaLinOperation op;
            // Shell extension names are passed without a folder, unlike the MSI module paths,
            // which are prefixed with the current directory. bRegister picks registration or
            // removal even though each message says registering.
            op = new EltaLinOperation("Registering modules", "RegSvrFile", new object[] { "avgssie.dll", bRegister });
            _SetupOperations.Add(op);
            op = new EltaLinOperation("Registering modules", "RegSvrFile", new object[] { "MxCtxMnu.dll", bRegister });
            _SetupOperations.Add(op);
            op = new EltaLinOperation("Registering modules", "RegSvrFile", new object[] { "IE_ContextMenu_Vault.dll", bRegister });
            _SetupOperations.Add(op);

            if (Environment.Is64BitOperatingSystem)
            {
                op = new EltaLinOperation("Registering modules", "RegSvrFile", new object[] { "MxCtxMnu64.dll", bRegister });
                _SetupOperations.Add(op);
            }
        }

        /// <summary>
        /// Blocks the thread running the queue for the given number of milliseconds.
        /// </summary>
        private void Wait(int uTimeout)
        {
            Thread.Sleep(uTimeout);
        }
    }
}
