namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Short information about a project, read from the server without loading the project itself.
    /// </summary>
    public sealed class ProjectInfo
    {
        internal ProjectInfo(EntityServices.Projects.ProjectInfo info)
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
