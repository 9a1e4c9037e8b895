/*
 * Holds a user's name, which is set only through the constructor.
 */
namespace Agilent.CyvaVik.SharedServices
{

    /// <summary>
    /// Holds information about a user.
    /// </summary>
    public sealed class UserInfo
    {
        /// <summary>
        /// Name of the user
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfo"/> class.
        /// </summary>
        public UserInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfo"/> class.
        /// </summary>
        /// <param name="name">Name of the user</param>
        public UserInfo(string name)
        {
            // The setter is private, so the name is fixed once built; the parameterless
            // constructor leaves Name null.
            Name = name;
        }
    }
}
