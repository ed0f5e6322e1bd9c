using System;
using System.Linq;
using System.Reflection;
using System.IO;

namespace WPFToaster.Classes
{
    /// <summary>
    /// Loads add-on libraries from this program's folder and calls their methods by name.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// Caller builds an array of string..
        /// string[0] = DLL string name
        /// string[1] = Class string name that is to be instantiated.
        /// string[2] = Method string name that is a method of the class.
        /// string[3] = Arguments ';' separated for the method arguments.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public static object InvokeFunction(string[] function)
        {
            // Any length other than four returns null without loading anything.
            if(4 == function.Length)
            {
                return InvokeFunction(function[0], function[1], function[2], function[3]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A method that is called to invoke a function within a 
        /// specific class that is passed in.
        /// </summary>
        /// <param name="dllName"> name of dll</param>
        /// <param name="className">name of class</param>
        /// <param name="functionName"> name of function inside class</param>
        /// <param name="arguments">arguments to pass to function</param>
        /// <returns></returns>
        public static object InvokeFunction(string dllName, string className, string functionName, string arguments)
        {
            // Libraries are looked up in the folder of this executable, not the working directory.
            string currDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Assembly myDllassembly;
            System.Type myType;
            object myClass;
            object returnValue;
            try
            {
                // The trailing separator keeps a sibling folder with the same starting name from
                // passing the prefix test. Example: for folder "C:\app", "C:\app2\x.dll" fails
                // against "C:\app\".
                string basePath = currDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string dllPath = Path.GetFullPath(currDir + @"\" + dllName);
                // A name resolving outside the folder, such as "..\x.dll", returns null without
                // loading.
                if (!dllPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                myDllassembly = Assembly.LoadFile(dllPath);
                if (null != myDllassembly)
                {
                    foreach (System.Type type in myDllassembly.GetTypes())
                    {
                        // Matches the simple type name. The first matching type that can be
                        // created is used.
                        if (type.Name == className)
                        {
                            // Creation takes the public parameterless constructor.
                            myClass = myDllassembly.CreateInstance(type.Namespace + "." + className, false, BindingFlags.CreateInstance, null, null, null, null);
                            myType = type;
                            if (null != myClass)
                            {
                                string[] args = null;

                                if (null != arguments)
                                {
                                    if (arguments.Contains(';'))
                                    {
                                        args = arguments.Split(new char[] { ';' });
                                        int count = args.Count();
                                        int last = count - 1;
                                        // Only one trailing empty entry is dropped. Example:
                                        // "a;b;" gives two arguments, "a" and "b".
                                        if ((count > 1) && (args[last] == ""))
                                        {
                                            var list = args.ToList();
                                            list.RemoveAt(list.Count() - 1);
                                            args = list.ToArray();
                                        }

                                    }
                                    else
                                    {
                                        // Text without ';' becomes a single argument. Null
                                        // arguments pass none.
                                        args = new string[1];
                                        args[0] = arguments;
                                    }

                                }
                                System.Reflection.BindingFlags flags =
                                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
                                //invoking the method
                                returnValue = myType.InvokeMember(functionName, flags, null, myClass, args);
                                return returnValue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {                
            }            
            // Reached when the class is not found or any step throws. Callers cannot tell these
            // cases from a method that returns null.
            return null;
        }
    }
}
