/*
 * Declares the contract for one named synchronization configuration: its options, settings,
 * identifier, display name and selection flag.
 */
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public interface IConfiguration
    {
        SynchronizationOptions SynchronizationOptions { get; set; }

        ConfigurationSettings Settings { get; set; }

        string Id { get; }

        string Name { get; set; }
        bool Selected { get; set; }
    }
}
