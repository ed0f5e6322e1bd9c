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
            var contents = messageInfo.Split(new[] { '|' });
            if (contents[0] != null)
                Text = contents[0];

            if (contents[1] != null)
                TextColor = (Color)ColorConverter.ConvertFromString("#" + contents[1]);

            if (contents[2] != null)
                ButtonText = contents[2];

            if (contents[3] != null)
                ButtonTextColor = (Color)ColorConverter.ConvertFromString("#" + contents[3]);

            if (contents[4] != null)
                ButtonGradientTop = (Color)ColorConverter.ConvertFromString("#" + contents[4]);

            if (contents[5] != null)
                ButtonGradientBottom = (Color)ColorConverter.ConvertFromString("#" + contents[5]);
        }
    }
}
