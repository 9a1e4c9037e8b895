/*
 * Built-in read-only group standing for everyone. Its PrincipalId comes from the server reference,
 * and its name and description come from resources. Every setter, Users, Update, Create and Delete
 * throws NotSupportedException. Id is fixed at 0 and IsGroup is false even though the class
 * derives from Group.
 */
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Security.Data;
using System;

namespace Agilent.CyvaVik.SharedServices.Security {
	public class GroupEveryone : Group {

		private PrincipalRef _reference;

        /// <summary>
        /// Built through Group(), so it has no connection and its state is NotCreatedYet.
        /// </summary>
        internal GroupEveryone(PrincipalRef everyoneRef) {
            _reference = everyoneRef;
        }

        public override int PrincipalId {
            get { return _reference.Id; }
        }

        public override string Name {
            get { return Agilent.CyvaVik.SharedServices.Properties.Resources.EveryoneName; }
            set { throw new NotSupportedException("Object is readonly"); }
        }

        public override string Description {
            get { return Agilent.CyvaVik.SharedServices.Properties.Resources.EveryoneDescription; }
            set { throw new NotSupportedException("Object is readonly"); }
        }

        public override bool IsReadOnly {
            get { return true; }
        }

        public override int Id {
            // Principal.IdComparer matches on PrincipalId, which carries the reference's id, so
            // this fixed 0 does not affect that comparison.
            get { return 0; }
        }

        /// <summary>
        /// Overrides Group's true, so code that branches on IsGroup does not treat this object as a
        /// group.
        /// </summary>
        public override bool IsGroup {
            get { return false; }
        }

        public override UserCollection Users {
            get { throw new NotSupportedException(); }
        }

        public override void Update() {
            throw new NotSupportedException("Object is readonly");
        }

        public override void Create(Connection connection) {
            throw new NotSupportedException("Object is readonly");
        }

        public override void Delete() {
            throw new NotSupportedException("Object is readonly");
        }
    }
}
