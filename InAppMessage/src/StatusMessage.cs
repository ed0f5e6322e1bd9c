/*
 * Holds a subscription status line and its button styling, parsed from '|'-separated fields in the
 * order text, text color, button text, button text color, gradient top and gradient bottom. The
 * constructor sets default colors, and any color field that is missing or empty keeps its default.
 */
using System;
using System.Windows.Media;

namespace InAppMessage
{
    public class StatusMessage : Message
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public string ButtonText { get; set; }
        public Color ButtonTextColor { get; set; }
        public Color ButtonGradientTop { get; set; }
        public Color ButtonGradientBottom { get; set; }

        public StatusMessage()
            : base(Type.SubscriptionStatus)
        {
            TextColor = Colors.White;
            ButtonTextColor = Colors.Black;
            ButtonGradientTop = Colors.White;
            ButtonGradientBottom = (Color)ColorConverter.ConvertFromString("#FFD8D8D8");
        }

        public override void ParseMessageInfo(string messageInfo)
        {
            // Example: "Renew|FF0000||000000" sets Text "Renew", TextColor from "#FF0000",
            // ButtonText "" and ButtonTextColor from "#000000", and both gradients keep their
            // defaults.
            var contents = messageInfo.Split(new[] { '|' });
            if (contents.Length > 0)
                Text = contents[0];

            // Colors arrive as hex digits without '#'; ConvertFromString throws on text it cannot
            // parse.
            if (contents.Length > 1 && !string.IsNullOrEmpty(contents[1]))
                TextColor = (Color)ColorConverter.ConvertFromString("#" + contents[1]);

            // Button text is copied even when empty, unlike the color fields.
            if (contents.Length > 2)
                ButtonText = contents[2];

            if (contents.Length > 3 && !string.IsNullOrEmpty(contents[3]))
                ButtonTextColor = (Color)ColorConverter.ConvertFromString("#" + contents[3]);

            if (contents.Length > 4 && !string.IsNullOrEmpty(contents[4]))
                ButtonGradientTop = (Color)ColorConverter.ConvertFromString("#" + contents[4]);

            if (contents.Length > 5 && !string.IsNullOrEmpty(contents[5]))
                ButtonGradientBottom = (Color)ColorConverter.ConvertFromString("#" + contents[5]);
        }
    }
}
