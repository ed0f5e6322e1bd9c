using System;
using System.Windows;
using System.Windows.Controls;

using Res = BELVIVEL.Common.Properties.Resources;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// Arguments of the WizardButton event: the one button that was clicked.
    /// </summary>
    public class WizardButtonEventArgs : RoutedEventArgs
    {
        public WizardButtonEventArgs(RoutedEvent routedEvent, object source, BUTTONS button)
            : base(routedEvent, source)
        {
            Button = button;
        }

        public BUTTONS Button { get; private set; }
    }

    /// <summary>
    /// A row of wizard buttons: one per bit of Show, in bit order, enabled per Enable. A click
    /// raises the bubbling WizardButton event with the clicked bit.
    /// </summary>
    [TemplatePart(Name = "PART_Buttons", Type = typeof(Panel))]
    public class WizardBar : Control
    {
        public static readonly DependencyProperty ShowProperty = DependencyProperty.Register("Show", typeof(BUTTONS), typeof(WizardBar),
            new FrameworkPropertyMetadata(BUTTONS.NONE, OnButtonsChanged));

        /// <summary>
        /// -1 sets every bit, so all shown buttons start enabled.
        /// </summary>
        public static readonly DependencyProperty EnableProperty = DependencyProperty.Register("Enable", typeof(BUTTONS), typeof(WizardBar),
            new FrameworkPropertyMetadata((BUTTONS)(-1), OnButtonsChanged));

        /// <summary>
        /// Bubbles, so a page above the bar can handle clicks from any bar inside it.
        /// </summary>
        public static readonly RoutedEvent WizardButtonEvent = EventManager.RegisterRoutedEvent("WizardButton", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(WizardBar));

        private Panel m_oPanel;

        static WizardBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardBar), new FrameworkPropertyMetadata(typeof(WizardBar)));
        }

        public BUTTONS Show
        {
            get { return (BUTTONS)GetValue(ShowProperty); }
            set { SetValue(ShowProperty, value); }
        }

        /// <summary>
        /// The enabled buttons; setting it replaces the whole set.
        /// </summary>
        public BUTTONS Enable
        {
            get { return (BUTTONS)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }

        /// <summary>
        /// Setting it disables the given buttons and leaves the others as they are.
        /// </summary>
        public BUTTONS Disable
        {
            // Example: with everything enabled, Disable = NEXT clears only NEXT; the getter is
            // simply the complement of Enable.
            get { return ~Enable; }
            set { Enable &= ~value; }
        }

        public event RoutedEventHandler WizardButton
        {
            add { AddHandler(WizardButtonEvent, value); }
            remove { RemoveHandler(WizardButtonEvent, value); }
        }

        /// <summary>
        /// Elements that aren't UIElements are ignored silently.
        /// </summary>
        public static void AddWizardButtonHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(WizardButtonEvent, handler);
        }

        public static void RemoveWizardButtonHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(WizardButtonEvent, handler);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_oPanel = GetTemplateChild("PART_Buttons") as Panel;
            // Property changes before the template is applied find no panel; this call builds the
            // row once it exists. Without a PART_Buttons Panel no buttons appear.
            Update();
        }

        private static void OnButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WizardBar)d).Update();
        }

        private void Update()
        {
            if (m_oPanel == null)
                return;

            // Every change rebuilds all buttons, so old ones and their Click handlers go with
            // them.
            m_oPanel.Children.Clear();
            BUTTONS show = Show;
            // Lowest bit first; bit != 0 ends the loop once the shift runs past the top bit.
            for (int bit = 1; bit != 0 && bit <= (int)show; bit <<= 1)
            {
                var eButton = (BUTTONS)bit;
                if ((show & eButton) == 0)
                    continue;

                // Tag carries the button's bit back to OnButtonClick.
                var oButton = new Button { Content = GetLabel(eButton), IsEnabled = (Enable & eButton) != 0, Tag = eButton };
                oButton.Click += OnButtonClick;
                m_oPanel.Children.Add(oButton);
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Raised from the bar with a WizardButtonEventArgs; handlers receive it as
            // RoutedEventArgs and cast to read Button.
            RaiseEvent(new WizardButtonEventArgs(WizardButtonEvent, this, (BUTTONS)((Button)sender).Tag));
        }

        private static string GetLabel(BUTTONS eButton)
        {
            switch (eButton)
            {
                case BUTTONS.OK: return Res.IDS_OK;
                case BUTTONS.CANCEL: return Res.IDS_CANCEL;
                case BUTTONS.APPLY: return Res.IDS_APPLY;
                case BUTTONS.BACK: return Res.IDS_BACK;
                case BUTTONS.NEXT: return Res.IDS_NEXT;
                case BUTTONS.FINISH: return Res.IDS_FINISH;
                case BUTTONS.STOP: return Res.IDS_STOP;
                case BUTTONS.DONE: return Res.IDS_DONE;
                case BUTTONS.SETTINGS: return Res.IDS_SETTINGS;
                case BUTTONS.HELP: return Res.IDS_HELP;
                case BUTTONS.PRINT: return Res.IDS_PRINT;
                case BUTTONS.SAVE: return Res.IDS_SAVE;
                case BUTTONS.UNDO: return Res.IDS_UNDO;
                case BUTTONS.PAUSE: return Res.IDS_PAUSE;
                case BUTTONS.RESUME: return Res.IDS_RESUME;
                case BUTTONS.EXIT: return Res.IDS_EXIT;
                case BUTTONS.SKIP: return Res.IDS_SKIP;
                case BUTTONS.DONE_READMORE: return Res.IDS_DONE_READMORE;
                case BUTTONS.RE_SCAN: return Res.IDS_RESCAN;
                case BUTTONS.HOME_FIX: return Res.IDS_HOME_FIX;
                // A bit with no resource string shows its enum name.
                default: return eButton.ToString();
            }
        }
    }
}
