/*
 * Declares app settings as read-only analytics and locale values, plus a key-value store with an
 * explicit Save, which the settings page calls after each write.
 */
using System;
using System.IO.IsolatedStorage;

namespace RingToneMaker.Models
{
  public interface IApplicationSettings
  {
    int NacBundleSize { get; }
    string NacKey { get; }
    bool NacEnabled { get; }
    string Territory { get; }
    string Language { get; }
    string Version { get; }

    bool Contains(string key);
    void Add(string key, object value);
    void Remove(string key);
    object this[string key] { get; set; }
    void Save();
  }

}
