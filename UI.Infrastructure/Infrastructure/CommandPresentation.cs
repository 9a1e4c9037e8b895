/*
 * Base of the commands that the ribbon and the menus show: Name, ToolTip and ImageUri notify their
 * changes; SetImage names an image of the command's own assembly (Images/<name>).
 * CanExecuteChanged follows WPF's CommandManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public abstract class CommandPresentation : ICommandPresentation
    {
        string _name;
        string _toolTip;
        Uri _imageUri;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; OnPropertyChanged("ToolTip"); }
        }

        public Uri ImageUri
        {
            get { return _imageUri; }
            set { _imageUri = value; OnPropertyChanged("ImageUri"); }
        }

        protected void SetImage(string imageName)
        {
            ImageUri = ResourceHelper.BuildImageUri(GetType().Assembly, imageName);
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A command that acts on one kind of view part: the ribbon attaches it to the view part shown and
    /// passes that view part as the parameter; a change of the view part's properties makes WPF ask
    /// CanExecute again.
    /// </summary>
    public abstract class ViewPartCommand<T> : CommandPresentation, IViewAwareCommand where T : class
    {
        IViewPart _viewPart;

        public abstract void Execute(T parameter);

        public virtual bool CanExecute(T parameter)
        {
            return parameter != null;
        }

        public override bool CanExecute(object parameter)
        {
            return CanExecute(parameter as T);
        }

        public override void Execute(object parameter)
        {
            Execute(parameter as T);
        }

        public void AttachTo(IViewPart viewPart)
        {
            if (_viewPart != null)
                _viewPart.PropertyChanged -= OnViewPartChanged;
            _viewPart = viewPart;
            if (_viewPart != null)
                _viewPart.PropertyChanged += OnViewPartChanged;
        }

        static void OnViewPartChanged(object sender, PropertyChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
