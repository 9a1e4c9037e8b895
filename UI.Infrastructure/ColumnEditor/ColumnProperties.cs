/*
 * The columns of a grid as the column editor changes them: their order (Index) and whether the
 * user may move them (fixed columns are not Configurable); the editor shows each by its Header.
 */
using Agilent.CyvaVik.UI.Infrastructure;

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

    public class ColumnInfo
    {
        public string Header { get; set; }

        public bool Configurable { get; set; }

        public int Index { get; set; }
    }
}
