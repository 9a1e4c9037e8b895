using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.DataObjects.Filters
{
    /// <summary>Selects the records that carry a metadata item equal to the one given.</summary>
    public class MetadataFilter
    {
        private readonly Metadata _metadata;

        public MetadataFilter(Metadata metadata)
        {
            _metadata = metadata;
        }

        public bool Matches(DataObject dataObject)
        {
            return dataObject.Metadata != null && dataObject.Metadata.Any(m => m.Name == _metadata.Name
                && Equals(m.ObjectRef, _metadata.ObjectRef) && m.Text == _metadata.Text && m.Integer == _metadata.Integer);
        }
    }
}
