/*
 * Wraps an analytics client that is created lazily, and only while the stored NacEnabled setting
 * is true. Initialise builds and starts the client from the settings' key, version, territory,
 * language and bundle size. LogEvent forwards events only after that. A report of each finished
 * send goes to the app log. Events logged before Initialise, or while the setting is off, are
 * dropped silently.
 */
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
  /// LogEvent drops only None, so Primary, Secondary or both combined are all sent.
  /// </summary>
  [Flags]
  public enum LogLevel
  {
    None = 0,
    Primary = 1,
    Secondary = 2
  }

}

namespace RingToneMaker.Models
{
  using RingToneMaker.Utils;

  /// <summary>
  /// Sends the app's events to the analytics service, only while the user allows it (NacEnabled).
  /// </summary>
  public class ClientAnalyticsImp : IClientAnalytics
  {
    private readonly IApplicationSettings settings;
    private readonly HandleSendCompleteHandler sendComplete;
    private AnalyticsClient client;

    public ClientAnalyticsImp(IApplicationSettings settings)
    {
      this.settings = settings;
      // Stored once, so the SendCompleted lambda in Initialise forwards each result to
      // HandleSendComplete.
      sendComplete = HandleSendComplete;
    }

    public void Initialise()
    {
      // Started once per run, and not at all while the setting is off.
      if (client != null || !settings.NacEnabled)
      {
        return;
      }
      client = new AnalyticsClient(settings.NacKey, settings.Version, settings.Territory, settings.Language);
      client.BundleSize = settings.NacBundleSize;
      client.SendCompleted += (s, e) => sendComplete(e);
      client.Start();
    }

    public void LogEvent(string viewName, string eventName, LogLevel level)
    {
      // NacEnabled is read again on each call. Turning it off after Initialise stops logging,
      // although the client stays started.
      if (client == null || !settings.NacEnabled || level == LogLevel.None)
      {
        return;
      }
      client.LogEvent(viewName, eventName);
    }

    private void HandleSendComplete(AnalyticsSendStatusArgs e)
    {
      RingtoneMakerLogger.Log("analytics bundle sent: " + e.Success + ", " + e.EventCount + " events");
    }
  }
}
