/*
 * Orders columns so non-configurable ones come first, because false compares below true, then by
 * Index within each group.
 */
using System.Collections.Generic;
using Agilent.CyvaVik.UI.ColumnEditor;

namespace Agilent.CyvaVik.UI.Configuration.GridColumns
{
	internal class ColumnComparer : IComparer<ColumnInfo>
	{
		public int Compare(ColumnInfo x, ColumnInfo y)
		{
			int value = x.Configurable.CompareTo(y.Configurable);
			if (value == 0)
			{
				return x.Index.CompareTo(y.Index);
			}
			return value;
		}
	}
}
