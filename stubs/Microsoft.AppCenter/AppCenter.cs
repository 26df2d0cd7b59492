// Stand-in for the Microsoft App Center SDK (analytics and crash reporting): nothing is sent
// anywhere; the few settings are kept in memory and the tracking calls do nothing.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static string UserId { get; private set; }
        internal static string CountryCode { get; private set; }
        internal static Type[] Services { get; private set; } = Array.Empty<Type>();

        public static void SetUserId(string userId) => UserId = userId;

        public static void SetCountryCode(string countryCode) => CountryCode = countryCode;

        public static void Start(string appSecret, params Type[] services) => Services = services ?? Array.Empty<Type>();
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>Files to attach to a crash report. The stand-in sends no reports, so it is never called.</summary>
        public static Func<Exception, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }

    public sealed class ErrorAttachmentLog
    {
        internal byte[] Data { get; }
        internal string FileName { get; }
        internal string ContentType { get; }

        private ErrorAttachmentLog(byte[] data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string filename, string contentType) =>
            new(data, filename, contentType);
    }
}

namespace Microsoft.AppCenter.Crashes.Utils
{
    public static class ErrorLogHelper
    {
        /// <summary>The report text for an exception (the stand-in's error log is plain text).</summary>
        public static string CreateErrorLog(Exception exception) =>
            $"{DateTime.UtcNow:O} {exception}";

        /// <summary>Would write the crash files for a later upload; the stand-in writes nothing.</summary>
        public static void SaveErrorLogFiles(Exception exception, string errorLog)
        {
        }
    }
}
