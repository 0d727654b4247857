/*
 * Extends the audit log DTO with fields describing one exchanged request and its response, and
 * defines the two request methods it can record.
 */
namespace BWC.In.Car.Communication.Model
{
    public partial class AuditLogDataDto
    {
        public string? FlowDirection { get; set; }

        public string? StreamUrl { get; set; }

        public int StatusCode { get; set; }

        public string? StatusDescription { get; set; }

        public string? MessageType { get; set; }

        public string? ExtractionBoundary { get; set; }

        /// <summary>
        /// Get is 0, so an entry whose method is never set records Get.
        /// </summary>
        public RequestMethod RequestMethod { get; set; }

        public string AuditLogMessage { get; set; }
    }

    public enum RequestMethod
    {
        Get = 0,
        Post = 1
    }
}
