using Nokia.Analytics;
using Ninject;
using System;

using System.Windows;

namespace RingToneMaker.Models
{
  public interface IClientAnalytics
  {
    void Initialise();
    void LogEvent(string viewName, string eventName, LogLevel level);
  }

  public delegate void HandleSendCompleteHandler(AnalyticsSendStatusArgs e);

  /// <summary>
  /// Marked Flags, so Primary and Secondary can be combined; None is zero and matches no level.
  /// </summary>
  [Flags]
  public enum LogLevel
  {
    None = 0,
    Primary = 1,
    Secondary = 2
  }

}
