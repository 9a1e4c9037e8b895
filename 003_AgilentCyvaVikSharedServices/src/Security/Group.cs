/*
 * Abstract group principal that adds a description, member users and Update, Create and Delete
 * operations. IsGroup reports true unless a subclass overrides it.
 */
using System.Diagnostics;

namespace Agilent.CyvaVik.SharedServices.Security {
    public abstract class Group : Principal {

        public abstract string Description
        {
        get;
        set;
    }

        /// <summary>
        /// Hidden from debugger views, so inspecting a group does not evaluate this getter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public abstract UserCollection Users
        {
        get;
    }


        public abstract void Update();
        public abstract void Create(Connection connection);
        public abstract void Delete();

        /// <summary>
        /// Uses Principal's parameterless constructor, which leaves Connection unset and sets the
        /// state to NotCreatedYet.
        /// </summary>
        internal Group() {}

        internal Group(Connection connection) : base(connection){
            
        }

        public override bool IsGroup {
            get { return true; }
        }
    }
}
