using System;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    /// <summary>
    /// Carries one log line to the subscribers of NotifyLogEvent.
    /// </summary>
    public class NotifyConfigJsonLogEventArgs
    {
        public string LogMessage
        {
            get { return _LogMessage; }
        }

        private String _LogMessage = string.Empty;

        public NotifyConfigJsonLogEventArgs(String strLog)
        {
            _LogMessage = strLog;
        }
    }
}
