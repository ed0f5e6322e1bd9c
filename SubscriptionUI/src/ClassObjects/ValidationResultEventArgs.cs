/*
 * Routed event arguments that carry an InputValidationResult from a wizard control up the element
 * tree to its handlers.
 */
using System.Windows;


namespace SubscriptionUI.ClassObjects
{
    public class ValidationResultEventArgs : RoutedEventArgs
    {
        public InputValidationResult m_oInputValidationResult;


        public ValidationResultEventArgs(RoutedEvent oRoutedEvent, InputValidationResult oInputValidationResult)
            : base(oRoutedEvent)
        {
            m_oInputValidationResult = oInputValidationResult;
        }
    }
}
