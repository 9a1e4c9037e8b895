/*
 * The columns of a grid as the column editor changes them: their order (Index) and whether the
 * user may move them (fixed columns are not Configurable).
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.ColumnEditor
{
    public class ColumnProperties
    {
        public ColumnProperties()
        {
            Columns = new ObservableCollectionExt<ColumnInfo>();
        }

        public ObservableCollectionExt<ColumnInfo> Columns { get; private set; }
    }

    public class ColumnInfo : BaseViewModel
    {
        int _index;

        public bool Configurable { get; set; }

        public int Index
        {
            get { return _index; }
            set { SetValue(ref _index, value, "Index"); }
        }
    }
}
