/*
 * View model bases. BaseViewModel notifies property changes (SetValue stores a value and notifies
 * the names given, or the property of the lambda given). RegionViewModel is a view part the shell
 * shows in its main region, with a title and a switch that lets its view show validation errors. DialogContentViewModel is the content of a modal dialog
 * (IUserDialogService.ShowModalWindow): Close ends the dialog with a result and raises Closed.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;

namespace Agilent.CyvaVik.UI.Infrastructure.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        readonly NotifyPropertyChangedHelper _helper = new NotifyPropertyChangedHelper();

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _helper.Add(value); }
            remove { _helper.Remove(value); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            _helper.NotifyPropertyChanged(this, propertyName);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected bool SetValue<T>(ref T field, T value, params string[] propertyNames)
        {
            return _helper.SetValue(this, ref field, value, propertyNames);
        }

        protected bool SetValue<T>(ref T field, T value, Expression<Func<T>> property)
        {
            return SetValue(ref field, value, ((MemberExpression)property.Body).Member.Name);
        }
    }

    public abstract class RegionViewModel : BaseViewModel, IViewPart
    {
        string _title;
        bool _visualizeErrors;

        public string Title
        {
            get { return _title; }
            set { SetValue(ref _title, value, "Title"); }
        }

        /// <summary>Set once the view should show its validation errors (after the user first tried to go on).</summary>
        public bool VisualizeErrors
        {
            get { return _visualizeErrors; }
            set { SetValue(ref _visualizeErrors, value, "VisualizeErrors"); }
        }

        public abstract void Dispose();
    }

    public abstract class DialogContentViewModel : BaseViewModel
    {
        string _title;
        ICommand _cancelCommand;

        protected DialogContentViewModel()
        {
            _cancelCommand = new RelayCommand(() => Close(false));
        }

        /// <summary>Raised once, when the dialog ends.</summary>
        public event EventHandler<DataEventArgs<DialogContentViewModel>> Closed;

        public string Title
        {
            get { return _title; }
            set { SetValue(ref _title, value, "Title"); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { SetValue(ref _cancelCommand, value, "CancelCommand"); }
        }

        public bool DialogResult { get; private set; }

        public bool IsClosed { get; private set; }

        public void Close(bool dialogResult)
        {
            if (IsClosed)
                return;
            IsClosed = true;
            DialogResult = dialogResult;
            var handler = Closed;
            if (handler != null)
                handler(this, new DataEventArgs<DialogContentViewModel>(this));
        }
    }
}
