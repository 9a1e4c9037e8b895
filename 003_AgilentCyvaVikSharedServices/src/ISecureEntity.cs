/*
 * An entity that takes part in the security hierarchy and logging, exposing its id, name,
 * description and three IMixedDictionary members.
 */
namespace Agilent.CyvaVik.SharedServices
{
    public interface ISecureEntity : Security.ISecurableObject, ILoggable
    {
        int Id { get; }
        string Name { get; }
        string Description { get; }
        IMixedDictionary Attributes { get; }
        IMixedDictionary Attachments { get; }
        IMixedDictionary UserSettings { get; }
    }
}
