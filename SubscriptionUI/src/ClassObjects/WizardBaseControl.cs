/*
 * Base for wizard pages that check input on a BackgroundWorker. A derived page calls
 * ShowBusyIndicator, starts a worker whose completion is wired to BackgroundWorkCompleted, and
 * returns. On completion the busy dialog is closed and the cursor override cleared, then a
 * successful result goes to the page's ProcessValidationResults. That override decides pass or
 * fail and reports it with RaiseValidationCompleteEvent. The only shared state is the busy dialog,
 * and exceptions in these helpers are traced and not rethrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SubscriptionUI.Dialogs;


namespace SubscriptionUI.ClassObjects
{
    public abstract class WizardBaseControl : UserControl
    {
        /// <summary>
        /// Busy dialog currently shown, or null when none is open; HideBusyIndicator clears it
        /// because a closed Window cannot be shown again, so the next show builds a new one.
        /// </summary>
        ConnectDialog m_ConnectDialog;

        /// <summary>
        /// Provides a way for derived classes to take follow-up
        /// action after the the result of ther validation checks
        /// hve been returned.
        /// </summary>
        protected abstract void ProcessValidationResults(InputValidationResult oInputValidationResult);

        protected void ShowBusyIndicator()
        {
            try
            {
                if (m_ConnectDialog == null)
                {
                    m_ConnectDialog = new ConnectDialog();
                }
                if (m_ConnectDialog != null)
                {
                    // Owner ties the dialog to the window that hosts this control, so it stays in
                    // front of that window.
                    m_ConnectDialog.Owner = Window.GetWindow(this);
                    m_ConnectDialog.Show();
                }
            }
            catch (Exception oException)
            {
                // Any exception here is logged and swallowed; the text assumes the cause is a call
                // from outside the UI thread.
                Trace.TraceError("ShowBusyIndicator() was called on a non-UI thread!");
                Trace.TraceError(oException.Message);
                if (oException.InnerException != null)
                {
                    Trace.TraceError(oException.InnerException.Message);
                }
            }
        }

        protected void HideBusyIndicator()
        {
            try
            {
                if (m_ConnectDialog != null)
                {
                    m_ConnectDialog.Close();
                    m_ConnectDialog = null;
                }
                // Having problems with the mouse cursor getting stuck in here!!!
                Mouse.OverrideCursor = null;
            }
            catch (Exception oException)
            {
                Trace.TraceError("HideBusyIndicator() was called on a non-UI thread!");
                Trace.TraceError(oException.Message);
                if (oException.InnerException != null)
                {
                    Trace.TraceError(oException.InnerException.Message);
                }
            }
        }

        protected void BackgroundWorkCompleted(
            object sender,
            RunWorkerCompletedEventArgs oRunWorkerCompletedEventArgs)
        {
            try
            {
                // Hidden first, so the dialog and wait cursor go away whether the work succeeded,
                // failed or was cancelled.
                HideBusyIndicator();
                // Cancelled and failed work is only traced; ProcessValidationResults is not
                // called, so no validation-complete event follows in those cases.
                if (oRunWorkerCompletedEventArgs.Cancelled == true)
                {
                    Trace.TraceWarning("Background work was cancelled... somehow.");
                }
                else if (oRunWorkerCompletedEventArgs.Error != null)
                {
                    Trace.TraceWarning("Background work reported an error/exception... somehow.");
                }
                else
                {
                    // The as cast gives null if the worker stored no InputValidationResult, and
                    // that null is passed on as is.
                    InputValidationResult oInputValidationResult = oRunWorkerCompletedEventArgs.Result as InputValidationResult;
                    ProcessValidationResults(oInputValidationResult);
                }
            }
            catch (Exception oException)
            {
                Trace.TraceError("BackgroundWorkCompleted() was called on a non-UI thread!");
                Trace.TraceError(oException.Message);
                if (oException.InnerException != null)
                {
                    Trace.TraceError(oException.InnerException.Message);
                }
            }
        }

        protected void RaiseValidationCompleteEvent(InputValidationResult oInputValidationResult)
        {
            // Uses the routed event declared on SubscriptionWizardDialog; its routing strategy is
            // set where that event is registered.
            ValidationResultEventArgs oValidateCompleteEventArgs =
                new ValidationResultEventArgs(
                    SubscriptionWizardDialog.m_ContentValidationComplete_RoutedEvent,
                    oInputValidationResult
                );
            this.RaiseEvent(oValidateCompleteEventArgs);
        }
    }
}
