/*
 * Custom-tweak entity with a button caption and a delegate taking x and y.
 */
namespace SystemTweakUI.Classes
{
    public class CustomTweak : TweakEntity
    {
        public delegate void ShowUI(int x, int y);
        public ShowUI ShowUIDelegate;

        public string ButtonCaption { get; set; }
    }
}
