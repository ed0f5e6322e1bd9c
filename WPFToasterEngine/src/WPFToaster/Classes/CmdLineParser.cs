/*
 * Reads the WPF startup arguments into a content file path, up to 24 ';'-separated arguments and a
 * four-part callback description. Each argument is tested against all three switches,
 * case-insensitively and independently, so one argument can match more than one switch and a later
 * argument overwrites an earlier value for the same switch.
 */
using System;
using System.Linq;
using System.Windows;

namespace WPFToaster.Classes
{
    internal class CmdLineParser
    {
        string m_ContentFilePath;
        string[] m_arguments = new string[24];
        string[] m_enabledCallback = new string[4];

        public string ContentFilePath
        {
            get { return m_ContentFilePath; }
            set { m_ContentFilePath = value; }
        }

        public string[] Arguments
        {
            get { return m_arguments; }
            set { m_arguments = value; }
        }

        public string[] EnabledCallback
        {
            get { return m_enabledCallback; }
            set { m_enabledCallback = value; }
        }

        public CmdLineParser(StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                if (arg.ToLower().Contains("/file"))
                {
                    // The split stops at the first ':', so '/file:C:\data\toast.xml' yields
                    // 'C:\data\toast.xml'; with no colon, the remaining switch tests for this
                    // argument are skipped.
                    string[] argsToken = arg.Split(new char[] { ':' }, 2);
                    if (argsToken.Length < 2)
                        continue;
                    m_ContentFilePath = argsToken[1];

                }
       
                if (arg.ToLower().Contains("/args:"))
                {
                    // The 6 is the length of '/args:'. For example, '/args:a;b' fills slots 0 and
                    // 1 with 'a' and 'b', and the other slots keep their earlier contents.
                    string sArgs = arg.Substring(arg.IndexOf("/args:", StringComparison.OrdinalIgnoreCase) + 6, arg.Length - arg.IndexOf("/args:", StringComparison.OrdinalIgnoreCase) - 6);                    
                    string[] args = sArgs.Split(new char[] { ';' });
                    for (int i = 0; i < args.Length; i++)
                    {
                        Arguments[i] = args[i];
                    }
                }
                if (arg.ToLower().Contains("/enabledcallback"))
                {
                    string sArgs = arg.Substring(arg.IndexOf(":") + 1, arg.Length - arg.IndexOf(":") - 1);
                    string[] enableCallbackArgs = sArgs.Split(new char[] { ';' });
                    // Parts are copied only when there are exactly four, in the DLL, class, method
                    // and arguments order that Globals.InvokeFunction(string[]) expects.
                    if( 4 == enableCallbackArgs.Length)
                    {
                        for (int i = 0; i < enableCallbackArgs.Length; i++)
                        {
                            EnabledCallback[i] = enableCallbackArgs[i];
                        }
                    }
                }
            }
        }
    }
}
