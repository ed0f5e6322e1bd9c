/*
 * Moves whatever content is declared inside this control into a RoundedClipBorderCore, so that
 * content is shown through the inner control's clip.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SOLLATRA.Controls
{
    public class RoundedClipBorder : UserControl
    {
        private RoundedClipBorderCore m_pCore;
        public RoundedClipBorder()
        {
            m_pCore = new RoundedClipBorderCore();
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var pTmpContent = this.Content;
            // Content is cleared before it is handed to the core, because an element can have only
            // one logical parent. The core then becomes this control's only child.
            this.Content = null;
            m_pCore.Content = pTmpContent;
            this.Content = m_pCore;
        }
    }
}
