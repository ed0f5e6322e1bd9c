/*
 * Tweak entity for combo box tweaks, carrying the item texts the user can choose from.
 */
using System.Collections.Generic;

namespace SystemTweakUI.Classes
{
    public class ComboBoxTweak : TweakEntity
    {
        private List<string> comboBoxItems = new List<string>();
        public List<string> ComboBoxItems
        {
            get { return comboBoxItems; }
            set { comboBoxItems = value; }
        }
    }
}
