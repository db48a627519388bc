/*
 * Relays the phone platform's four application lifetime events through a small interface, so other
 * code can subscribe without using PhoneApplicationService directly. The implementation's
 * constructor hooks PhoneApplicationService.Current once and raises each event again. Activated
 * passes on IsApplicationInstancePreserved inside ApplicationStateActivateEventArgs, while the
 * other three carry no arguments.
 */
using System.Windows;


namespace RingToneMaker.Models
{
  public delegate void ApplicationStateDelgate();
  public delegate void ApplicationStateActivateDelgate(object sender, ApplicationStateActivateEventArgs e);

  public interface IApplicationState
  {
    event ApplicationStateDelgate Launching;
    event ApplicationStateActivateDelgate Activated;
    event ApplicationStateDelgate Deactivated;
    event ApplicationStateDelgate Closing;
  }
}

namespace RingToneMaker.Models
{
  using Microsoft.Phone.Shell;

  /// <summary>
  /// Passes on the lifetime events of PhoneApplicationService.
  /// </summary>
  public class ApplicationStateImp : IApplicationState
  {
    public event ApplicationStateDelgate Launching;
    public event ApplicationStateActivateDelgate Activated;
    public event ApplicationStateDelgate Deactivated;
    public event ApplicationStateDelgate Closing;

    /// <summary>
    /// PhoneApplicationService.Current must already exist here. Each relay checks for subscribers
    /// first, so an event with none is dropped.
    /// </summary>
    public ApplicationStateImp()
    {
      PhoneApplicationService service = PhoneApplicationService.Current;
      service.Launching += (s, e) => { if (Launching != null) Launching(); };
      service.Activated += (s, e) => { if (Activated != null) Activated(this, new ApplicationStateActivateEventArgs(e.IsApplicationInstancePreserved)); };
      service.Deactivated += (s, e) => { if (Deactivated != null) Deactivated(); };
      service.Closing += (s, e) => { if (Closing != null) Closing(); };
    }
  }
}
