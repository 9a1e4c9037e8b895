namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Short information about an instrument, read from the server without loading the instrument itself.
    /// </summary>
    public sealed class InstrumentInfo
    {
        internal InstrumentInfo(EntityServices.Instruments.InstrumentInfo info)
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
