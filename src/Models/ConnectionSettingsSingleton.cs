/*
 * Keeps one lazily created object so the whole application shares the same list of connection
 * settings.
 */
using SelviRex.Models;
using System.Collections.Generic;

namespace SelviRex.Models
{
  public class ConnectionSettingsSingleton
  {
    private static ConnectionSettingsSingleton instance;

    private ConnectionSettingsSingleton() { }

    public static ConnectionSettingsSingleton Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new ConnectionSettingsSingleton();
        }
        return instance;
      }
    }

    /// <summary>
    /// Stays null until some caller assigns a list.
    /// </summary>
    public List<ConnectionSettingsData> ConnectionSettings { get; set; }
  }
}
