namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Short information about a location, read from the server without loading the location itself.
    /// </summary>
    public sealed class LocationInfo
    {
        internal LocationInfo(EntityServices.Instruments.LocationInfo info)
        {
            Id = info.Reference.Id;
            Name = info.Name;
            Description = info.Description;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }
    }
}
