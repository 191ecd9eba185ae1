/*
 * Classifies log entries as errors, messages or data for LogHelper.Log.
 */
using System.Windows;

namespace TrayBox.Utils
{
    internal enum LogSourceType { Error, Message, Data }
}
