/*
 * Dialogs that browse a storage repository for a folder: the folders appear as a tree whose
 * branches are read from the repository when first opened; the selected folder is SelectedPath.
 * The caller gives the action of the dialog's OK button (SaveAction) and shows the dialog (Show),
 * which the theme's data template draws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Agilent.CyvaVik.Storage;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Storage
{
    public interface IStorageDialogViewModel
    {
        string Title { get; set; }

        /// <summary>The folder whose subfolders the tree starts with.</summary>
        UnifiedPath InitialPath { get; set; }

        UnifiedPath SelectedPath { get; }

        /// <summary>Makes the OK button run <paramref name="execute"/> on this dialog when <paramref name="canExecute"/> allows it.</summary>
        void SaveAction<T>(Action<T> execute, Predicate<T> canExecute) where T : class;

        void Show();

        void Close(bool dialogResult);
    }

    public abstract class StorageDialogViewModel : DialogContentViewModel, IStorageDialogViewModel
    {
        readonly IRepository _repository;
        readonly bool _showFiles;
        ICommand _saveCommand;
        StorageNodeViewModel _selectedNode;

        protected StorageDialogViewModel(IRepository repository, bool showFiles)
        {
            _repository = repository;
            _showFiles = showFiles;
            Nodes = new ObservableCollection<StorageNodeViewModel>();
        }

        public UnifiedPath InitialPath { get; set; }

        public ObservableCollection<StorageNodeViewModel> Nodes { get; private set; }

        public UnifiedPath SelectedPath
        {
            get { return _selectedNode == null ? null : _selectedNode.Path; }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
            private set { SetValue(ref _saveCommand, value, "SaveCommand"); }
        }

        public void SaveAction<T>(Action<T> execute, Predicate<T> canExecute) where T : class
        {
            SaveCommand = new RelayCommand<T>(execute, canExecute);
        }

        public void Show()
        {
            Nodes.Clear();
            var start = InitialPath == null || string.IsNullOrEmpty(InitialPath.AbsolutePath) ? _repository.GetRootFolder() : _repository.GetFolderInfo(InitialPath);
            foreach (var node in ReadChildren(start.Path))
                Nodes.Add(node);
            ServiceFactory.UserDialogs.ShowModalWindow(this);
        }

        internal StorageNodeViewModel[] ReadChildren(UnifiedPath folder)
        {
            var folders = _repository.GetFolders(folder).Select(item => new StorageNodeViewModel(this, item.Name, item.Path, true));
            var files = _showFiles ? _repository.GetFiles(folder).Select(item => new StorageNodeViewModel(this, item.Name, item.Path, false)) : Enumerable.Empty<StorageNodeViewModel>();
            return folders.Concat(files).ToArray();
        }

        internal void Select(StorageNodeViewModel node)
        {
            _selectedNode = node;
            OnPropertyChanged("SelectedPath");
        }
    }

    /// <summary>A folder (or file) of the tree; a folder reads its children when it is first expanded.</summary>
    public class StorageNodeViewModel : BaseViewModel
    {
        static readonly StorageNodeViewModel Placeholder = new StorageNodeViewModel(null, string.Empty, null, false);

        readonly StorageDialogViewModel _owner;
        bool _isExpanded;
        bool _isSelected;
        bool _isLoaded;

        internal StorageNodeViewModel(StorageDialogViewModel owner, string name, UnifiedPath path, bool isFolder)
        {
            _owner = owner;
            Name = name;
            Path = path;
            Children = new ObservableCollection<StorageNodeViewModel>();
            if (isFolder)
                Children.Add(Placeholder);
            _isLoaded = !isFolder;
        }

        public string Name { get; private set; }

        public UnifiedPath Path { get; private set; }

        public ObservableCollection<StorageNodeViewModel> Children { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                SetValue(ref _isExpanded, value, "IsExpanded");
                if (value && !_isLoaded)
                {
                    _isLoaded = true;
                    Children.Clear();
                    foreach (var child in _owner.ReadChildren(Path))
                        Children.Add(child);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetValue(ref _isSelected, value, "IsSelected");
                if (value && _owner != null)
                    _owner.Select(this);
            }
        }
    }
}
