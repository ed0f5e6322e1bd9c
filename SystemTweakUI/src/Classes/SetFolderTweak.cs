/*
 * Tweak entity for folder path tweaks; it adds nothing to the base.
 */
namespace SystemTweakUI.Classes
{
    public class SetFolderTweak : TweakEntity
    {
    }
}
