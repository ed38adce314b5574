/*
 * Declares the handler signature for log notifications: a sender plus
 * NotifyConfigJsonLogEventArgs.
 */
namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    public delegate void NotifyConfigJsonLogEventHandler(object sender, NotifyConfigJsonLogEventArgs a);
}
