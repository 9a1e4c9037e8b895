namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// A storage that can hold project folders.
    /// </summary>
    public interface IProjectRepository
    {
        /// <summary>
        /// Throws when the path can't be the folder of a project.
        /// </summary>
        void CheckPathValidForProjects(UnifiedPath path);
    }
}
