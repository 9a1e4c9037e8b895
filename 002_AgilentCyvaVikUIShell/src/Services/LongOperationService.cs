/*
 * Runs one long operation at a time: its work on a background thread while a progress window is
 * shown over the main window; back on the calling (UI) thread the window closes and the operation
 * shows its result or its error. Cancel closes the window at once and drops what the work returns.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Shell.Views;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class LongOperationService : ILongOperationService
    {
        /// <summary>
        /// A non-null worker marks the one operation that is running; Cancel and completion set it
        /// back to null.
        /// </summary>
        BackgroundWorker _worker;
        ProgressBarWindow _window;

        public bool IsActive
        {
            get { return _worker != null; }
        }

        public void LongOperationInDialogWindow<T>(Func<T> work, Action<T> showResult, Action<Exception> showError)
        {
            BeginDoWork(new DelegateOperation<T>(work, showResult, showError));
        }

        void BeginDoWork(ILongOperation operation)
        {
            // A second call while an operation runs throws instead of queueing.
            if (IsActive)
                throw new InvalidOperationException("A long operation is already running.");
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => operation.DoWork();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // After Cancel, or once a newer operation has started, this worker is no longer
                // _worker, so its result or error is dropped; the work itself is not stopped.
                if (worker != _worker)
                    return;
                // The operation is ended before its result is shown, so the progress window is
                // gone and IsActive is false when showResult or showError runs, and they may start
                // another operation.
                End();
                if (e.Error != null)
                    operation.ShowError(e.Error);
                else
                    operation.ShowResult();
            };
            _worker = worker;
            _window = new ProgressBarWindow
            {
                Content = new ProgressBar { IsIndeterminate = true, Height = 20, Margin = new Thickness(12) },
                Width = 300,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false
            };
            var owner = Application.Current.MainWindow;
            // The progress window is owned by and centred over the main window only while that
            // window is visible; otherwise it is unowned.
            if (owner != null && owner.IsVisible)
            {
                _window.Owner = owner;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // The user closing the progress window cancels the operation; End's own Close also
            // raises this handler, which then finds nothing left to close.
            _window.Closed += (sender, e) => Cancel();
            _window.Show();
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            End();
        }

        void End()
        {
            _worker = null;
            var window = _window;
            // _window is cleared before Close, so the re-entrant End from the Closed handler sees
            // null and does not close the window again.
            _window = null;
            if (window != null)
                window.Close();
        }

        class DelegateOperation<T> : ILongOperation
        {
            readonly Func<T> _work;
            readonly Action<T> _showResult;
            readonly Action<Exception> _showError;
            /// <summary>
            /// DoWork writes this on the worker thread, and ShowResult reads it only after
            /// RunWorkerCompleted.
            /// </summary>
            T _result;

            public DelegateOperation(Func<T> work, Action<T> showResult, Action<Exception> showError)
            {
                _work = work;
                _showResult = showResult;
                _showError = showError;
            }

            public void DoWork()
            {
                _result = _work();
            }

            public void ShowResult()
            {
                _showResult(_result);
            }

            public void ShowError(Exception ex)
            {
                _showError(ex);
            }
        }
    }
}
