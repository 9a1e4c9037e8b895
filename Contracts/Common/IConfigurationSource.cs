namespace Agilent.CyvaVik.Configuration
{
    /// <summary>
    /// Configuration kept as sections, one per section type (each a plain serializable class).
    /// </summary>
    public interface IConfigurationSource
    {
        /// <summary>
        /// The section of type <typeparamref name="T"/>; throws when there is none.
        /// </summary>
        T GetSection<T>();

        bool TryGetSection<T>(out T section);

        /// <summary>
        /// The section of type <typeparamref name="T"/>, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        T GetSectionWithDefault<T>(T defaultValue);

        /// <summary>
        /// Stores the section, replacing one of the same type.
        /// </summary>
        void WriteSection<T>(T section);
    }
}
