using System;
using System.Collections.Generic;
using System.Linq;

namespace EltaLin.Classes
{
    /// <summary>
    /// Describes one queued step: a progress message, the name of the method to run, an optional
    /// class to find it on, and the arguments to pass.
    /// </summary>
    class EltaLinOperation
    {
        /// <summary>
        /// A list of objects that are passed as parameters
        /// </summary>
        private List<Object> _OperationParameters = new List<Object>();
        /// <summary>
        /// The setter replaces the list reference outright, so a null assigned here is kept and
        /// later reads see null.
        /// </summary>
        public List<Object> OperationParameters
        {
            get
            {
                return this._OperationParameters;
            }
            set
            {
                this._OperationParameters = value;
            }
        }

        /// <summary>
        /// The description of what's happening right now
        /// </summary>
        private string _OperationDescription = "";
        public string OperationProgressMessage
        {
            get
            {
                return this._OperationDescription;
            }
            set
            {
                this._OperationDescription = value;
            }
        }

        /// <summary>
        /// The method to call on every operation thread loop iteration
        /// </summary>
        private string _OperationMethod = "";
        /// <summary>
        /// Held only as a name, so a misspelt or renamed method is not caught when the program is
        /// built.
        /// </summary>
        public string OperationMethod
        {
            get
            {
                return this._OperationMethod;
            }
            set
            {
                this._OperationMethod = value;
            }
        }
        
        /// <summary>
        /// Class type to invoke method from
        /// </summary>
        private Type _MethodClass = null;
        /// <summary>
        /// Stays null unless one of the constructors taking a Type is used.
        /// </summary>
        public Type MethodClass
        {
            get
            {
                return this._MethodClass;
            }
            set
            {
                this._MethodClass = value;
            }
        }
        
        /// <summary>
        /// The value that is returned
        /// </summary>
        private object _ReturnValue = null;

        /// <summary>
        /// The default constructor is disabled
        /// </summary>
        internal EltaLinOperation() { throw new System.NotSupportedException(); }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="sDescription"></param>
        /// <param name="sFunction"></param>
        internal EltaLinOperation(String sDescription, String sFunction)
        {
            this._OperationDescription = sDescription;
            this._OperationMethod = sFunction;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="sDescription"></param>
        /// <param name="sFunction"></param>
        /// <param name="tClass"></param>
        internal EltaLinOperation(String sDescription, String sFunction, System.Type tClass)
        {
            this._OperationDescription = sDescription;
            this._OperationMethod = sFunction;
            this._MethodClass = tClass;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="sDescription"></param>
        /// <param name="sFunction"></param>
        /// <param name="aParameters"></param>
        internal EltaLinOperation(String sDescription, String sFunction, Object[] aParameters)
        {
            // Throws on a null array; an empty array leaves the list empty.
            this._OperationDescription = sDescription;
            this._OperationMethod = sFunction;

            //Load parameters
            foreach (Object startParam in aParameters)
            {
                this._OperationParameters.Add(startParam);
            }
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="sDescription"></param>
        /// <param name="sFunction"></param>
        /// <param name="aParameters"></param>
        /// <param name="tClass"></param>
        internal EltaLinOperation(String sDescription, String sFunction, Object[] aParameters, System.Type tClass)
        {
            this._OperationDescription = sDescription;
            this._OperationMethod = sFunction;

            //Load parameters
            foreach (Object startParam in aParameters)
            {
                this._OperationParameters.Add(startParam);
            }

            // Set after the parameters are copied, so a null array throws before the class is
            // stored.
            this._MethodClass = tClass;
        }

        /// <summary>
        /// Returns the retval
        /// </summary>
        /// <returns></returns>
        internal object GetReturnValue()
        {
            // Nothing in this class assigns the field, so this returns null unless a value is set
            // on it elsewhere.
            return this._ReturnValue;
        }
    }
}
