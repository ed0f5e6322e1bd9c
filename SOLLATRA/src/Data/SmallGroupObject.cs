/*
 * A concurrent stack of SmallFileObject entries that carries an optional hash and three flags.
 * Push keeps IsMultiple up to date.
 */
using System.Collections.Concurrent;
using System.Numerics;
using System.Diagnostics;

namespace SOLLATRA.Data
{
    [DebuggerDisplay("{DebugString}")]
    class SmallGroupObject : ConcurrentStack<SmallFileObject>
    {
        #region Properties

        public string DebugString
        {
            get { return string.Format( ">1={0}, idx={1}, mkdup={2}, hash={3}", this.IsMultiple, this.IsIndexed, this.IsMakeDuped, this.Hash ); }
        }


        public System.Numerics.BigInteger Hash { get; private set; }

        public bool IsIndexed { get; set; }

        public bool IsMultiple { get; private set; }

        public bool IsMakeDuped { get; set; }
        #endregion


        #region Methods

        public SmallGroupObject()
        {
            this.IsMultiple = false;
        }

        /// <summary>
        /// The base constructor copies the files by pushing them in enumeration order, so the clone
        /// holds them in reverse stack order. The flags are copied by hand because Push is not
        /// used.
        /// </summary>
        private SmallGroupObject(SmallGroupObject cloneMe) : base(cloneMe)
        {
            this.Hash = cloneMe.Hash;
            this.IsIndexed = cloneMe.IsIndexed;
            this.IsMultiple = cloneMe.IsMultiple;
            this.IsMakeDuped = cloneMe.IsMakeDuped;
        }

        public SmallGroupObject Clone()
        {
            return new SmallGroupObject(this);
        }

        public SmallGroupObject(System.Numerics.BigInteger hash)
        {
            this.IsMultiple = false;
            this.Hash = hash;
        }

        /// <summary>
        /// Hides ConcurrentStack.Push to set IsMultiple once a second file arrives; popping never
        /// clears it.
        /// </summary>
        public void Push(SmallFileObject sfObj)
        {
            base.Push(sfObj);

            if (!this.IsMultiple && this.Count > 1)
            {
                this.IsMultiple = true;
            }
        }
        #endregion
    }
}
