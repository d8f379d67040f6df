/*
 * Version-check shapes: whether an upgrade is forced, where to get it, and a message with its
 * language and id.
 */
namespace FenriNix.WebApi.Models
{
    public class UpgradeMessage
    {
        public string Language { get; set; }
        public string Message { get; set; }
        public int MessageId { get; set; }
    }

    public class VersionContainer
    {
        public bool ForceUpgrade { get; set; }
        public string UpgradeUrl { get; set; }
        public UpgradeMessage UpgradeMessage { get; set; }
    }
}
