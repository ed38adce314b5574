/*
 * Defines the handler signature and argument type that carry a status message with a severity
 * level; FileConfigJsonDataParser.FireConfigParserNotifyGuiEvent builds these arguments and passes
 * them to NotifyGuiEvent subscribers.
 */
using System;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    public delegate void FileConfigParserNotifyGuiEventHandler(object sender, FileConfiJsonParserNotifyGuiEventArgs a);

    #region GuiNotificationEvents

    public class FileConfiJsonParserNotifyGuiEventArgs
    {
        /////////////////////////////////

        public enum enumActionStatus
        {
            Info = 0,
            Normal = 1,
            /// <summary>
            /// Warning and Error take the implicit values 2 and 3, following Normal = 1.
            /// </summary>
            Warning,
            Error
        }

        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { _StatusMessage = value; }
        }

        private String _StatusMessage = string.Empty;
        /// <summary>
        /// This is a public field rather than a property, and the constructor always overwrites
        /// this default.
        /// </summary>
        public enumActionStatus enStatus = enumActionStatus.Normal;


        /////////////////////////////////
        public FileConfiJsonParserNotifyGuiEventArgs(String strMsg, enumActionStatus status)
        {
            StatusMessage = strMsg;
            enStatus = status;
        }
        /////////////////////////////////
    }
    #endregion //GuiNotificationEvents

}
