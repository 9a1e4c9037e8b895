namespace Agilent.CyvaVik
{
    /// <summary>
    /// Named values of any serializable type, such as the attributes or attachments of a record.
    /// </summary>
    public interface IMixedDictionary
    {
        /// <summary>The value of <paramref name="name"/>; throws if there is none.</summary>
        T Get<T>(string name);

        /// <summary>The value of <paramref name="name"/>; false if there is none.</summary>
        bool TryGet<T>(string name, out T value);

        /// <summary>Creates or replaces the value of <paramref name="name"/>.</summary>
        void Set<T>(string name, T value);

        /// <summary>Removes the value of <paramref name="name"/>, if there is one.</summary>
        void Remove(string name);

        string[] Keys { get; }

        int Count { get; }

        bool Contains(string key);

        void Clear();
    }

    public static class MixedDictionaryExtensions
    {
        /// <summary>
        /// The value of <paramref name="name"/>, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public static T GetWithDefault<T>(this IMixedDictionary dictionary, string name, T defaultValue)
        {
            T value;
            return dictionary.TryGet(name, out value) ? value : defaultValue;
        }
    }
}
