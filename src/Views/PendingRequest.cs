/*
 * Names the kinds of request a view can mark as pending, or None.
 */
namespace RingToneMaker.Views
{
  public enum PendingRequest
  {
    None,
    DrmProtected,
    PlayOrStop,
    Save,
  }
}
