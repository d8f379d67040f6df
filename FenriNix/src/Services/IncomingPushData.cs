namespace FenriNix.Services
{
    public class IncomingPushData
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string AppUrl { get; set; }
        public string ExternalUrl { get; set; }
        /// <summary>
        /// Urgent is a string, not a bool, so readers must interpret its value themselves.
        /// </summary>
        public string Urgent { get; set; }
    }
}
