using System.Windows;


namespace RingToneMaker.Models
{
  /// <summary>
  /// Handlers take no arguments; only Activated needs event data.
  /// </summary>
  public delegate void ApplicationStateDelgate();
  public delegate void ApplicationStateActivateDelgate(object sender, ApplicationStateActivateEventArgs e);

  public interface IApplicationState
  {
    event ApplicationStateDelgate Launching;
    /// <summary>
    /// Activated is the only event that carries arguments, passed through
    /// ApplicationStateActivateEventArgs.
    /// </summary>
    event ApplicationStateActivateDelgate Activated;
    event ApplicationStateDelgate Deactivated;
    event ApplicationStateDelgate Closing;
  }
}
