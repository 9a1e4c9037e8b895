/*
 * A mutable pair of a level number and its description.
 */
namespace Agilent.CyvaVik.SharedServices
{
    public class SignatureLevel
    {
        public int Level { get; set; }
        public string Description { get; set; }
    }
}
