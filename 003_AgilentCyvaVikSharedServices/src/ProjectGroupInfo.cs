namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Short information about a project group, read from the server without loading the project group itself.
    /// </summary>
    public sealed class ProjectGroupInfo
    {
        internal ProjectGroupInfo(EntityServices.Projects.ProjectGroupInfo info)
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
