/*
 * Process-wide singleton that relays tweak changes: TweakEntity calls OnTweakChanged, which raises
 * TweakChangedEvent to subscribers with the group, the tweak and the reason.
 */
using System;

namespace SystemTweakUI.Classes
{
    public class TweakManager
    {
        private TweakManager()
        {
        }

        private static TweakManager instance;
        public static TweakManager Instance
        {
            get
            {
                // The instance is created on first access.
                if (instance == null)
                {
                    instance = new TweakManager();
                }
                return instance;
            }
        }

        public delegate void TweakChangedEventHandler(object sender, TweakChangedArgs e);
        public event TweakChangedEventHandler TweakChangedEvent;
        // Invoke the Changed event; called whenever a tweak changes:
        public void OnTweakChanged(object sender, TweakChangedArgs e)
        {
            // With no subscribers the call does nothing.
            if (TweakChangedEvent != null)
                TweakChangedEvent(sender, e);
        }
    }

    public class TweakChangedArgs : EventArgs
    {
        private TweakGroup group;
        public TweakGroup Group
        {
            get { return group; }
            set { group = value; }
        }

        private TweakEntity tweak;
        public TweakEntity Tweak
        {
            get { return tweak; }
            set { tweak = value; }
        }

        private ChangeReason reason;
        /// <summary>
        /// Internal, so only code in this assembly can read why the change happened.
        /// </summary>
        internal ChangeReason Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        public TweakChangedArgs(TweakGroup group, TweakEntity tweak, ChangeReason reason)
        {
            this.group = group;
            this.tweak = tweak;
            this.reason = reason;
        }
    }
}
