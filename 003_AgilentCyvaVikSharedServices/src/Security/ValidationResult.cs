/*
 * Pairs a warning type with the id of an entity found inaccessible. The parameterless constructor
 * leaves Type at its default value and the id at zero.
 */
using System;

namespace Agilent.CyvaVik.SharedServices.Security
{
    public class ValidationResult
    {
        public ValidationResult(ValidationWarningType type, int id)
        {
            this.Type = type;
            this.InaccessibleEntityId = id;
        }

        public ValidationResult()
        {

        }

        public ValidationWarningType Type { get; private set; }

        public int InaccessibleEntityId { get; private set; }
    }
}
