// Stand-in for the App Center SDK (telemetry host). A plain stand-in: it accepts the calls the
// program makes and records nothing; no event, error or attachment leaves the process.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    /// <summary>Configuration calls; there is no telemetry host, so nothing is kept or sent.</summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void SetCountryCode(string countryCode)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Sends nothing: there is no telemetry host here.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public string StackTrace { get; internal set; }
    }

    public class ErrorAttachmentLog
    {
        private ErrorAttachmentLog()
        {
        }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog();

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType) => new ErrorAttachmentLog();
    }

    public class SendingErrorReportEventArgs : EventArgs
    {
    }

    public class SentErrorReportEventArgs : EventArgs
    {
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
    }

    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    /// <summary>
    /// Error reporting without a host: TrackError drops the error. Nothing is ever sent, so the
    /// callbacks are never asked and the Sending/Sent/Failed events never fire.
    /// </summary>
    public static class Crashes
    {
        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

#pragma warning disable CS0067 // raised only by a real sender
        public static event EventHandler<SendingErrorReportEventArgs> SendingErrorReport;
        public static event EventHandler<SentErrorReportEventArgs> SentErrorReport;
        public static event EventHandler<FailedToSendErrorReportEventArgs> FailedToSendErrorReport;
#pragma warning restore CS0067

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, ErrorAttachmentLog errorAttachments = null)
        {
        }
    }
}
