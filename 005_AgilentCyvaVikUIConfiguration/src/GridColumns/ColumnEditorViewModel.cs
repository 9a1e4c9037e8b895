/*
 * Dialog view model for reordering grid columns. The constructor sorts the fixed columns ahead of
 * the configurable ones and counts them. The move commands exchange a column's Index with its
 * neighbour's and shift it one place in the list. Save closes the dialog with a true result and
 * Cancel closes it with false.
 */
using System.Linq;
using Agilent.CyvaVik.UI.ColumnEditor;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.GridColumns
{
	public class ColumnEditorViewModel : DialogContentViewModel, IHelpContent
	{
		private readonly ColumnProperties _columnProperties;

		private readonly int _numberOfFixed;

		public int HelpTopicId { get; set; }

		public RelayCommand SaveCommand { get; private set; }

		public RelayCommand<ColumnInfo> MoveUpCommand { get; private set; }

		public RelayCommand<ColumnInfo> MoveDownCommand { get; private set; }

		public ColumnProperties ColumnProperties => _columnProperties;

		public ColumnEditorViewModel(ColumnProperties columnData)
		{
			_columnProperties = columnData;
			_columnProperties.Columns.Sort(new ColumnComparer());
			// The fixed columns fill list positions 0 to _numberOfFixed-1. For example, with 2
			// fixed columns, the column at position 2 cannot move up, while the column at position
			// 3 can.
			_numberOfFixed = _columnProperties.Columns.Count((ColumnInfo item) => !item.Configurable);
			SaveCommand = new RelayCommand(OnSaveCommand);
			CancelCommand = new RelayCommand(delegate
			{
				Close(dialogResult: false);
			});
			MoveUpCommand = new RelayCommand<ColumnInfo>(OnMoveUp, CanMoveUp);
			MoveDownCommand = new RelayCommand<ColumnInfo>(OnMoveDown, CanMoveDown);
		}

		private void OnMoveDown(ColumnInfo info)
		{
			// This relies on each Index matching its list position. The neighbour with Index+1 and
			// the moved column trade Index values, and then the list mirrors that swap.
			ColumnInfo columnInfo = _columnProperties.Columns.SingleOrDefault((ColumnInfo i) => i.Index == info.Index + 1);
			info.Index++;
			columnInfo.Index--;
			int oldIndex = _columnProperties.Columns.IndexOf(info);
			_columnProperties.Columns.Move(oldIndex, oldIndex + 1);
		}

		private void OnMoveUp(ColumnInfo info)
		{
			// This is the mirror of OnMoveDown. The column trades Index values with the one whose
			// Index is one lower, then moves one position earlier in the list.
			ColumnInfo columnInfo = _columnProperties.Columns.SingleOrDefault((ColumnInfo i) => i.Index == info.Index - 1);
			info.Index--;
			columnInfo.Index++;
			int oldIndex = _columnProperties.Columns.IndexOf(info);
			_columnProperties.Columns.Move(oldIndex, oldIndex - 1);
		}

		private bool CanMoveUp(ColumnInfo info)
		{
			if (info == null)
			{
				return false;
			}
			return _columnProperties.Columns.IndexOf(info) > _numberOfFixed;
		}

		private bool CanMoveDown(ColumnInfo arg)
		{
			if (arg != null)
			{
				// A column in the last list position cannot move down.
				return _columnProperties.Columns.IndexOf(arg) < _columnProperties.Columns.Count - 1;
			}
			return false;
		}

		protected void OnSaveCommand()
		{
			Close(dialogResult: true);
		}
	}
}
