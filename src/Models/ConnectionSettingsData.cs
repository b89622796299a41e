/*
 * Holds one connection profile: its name, user name and password, set together by the constructor
 * and freely changeable afterwards.
 */
namespace SelviRex.Models
{
    public class ConnectionSettingsData
    {
        public ConnectionSettingsData(string profileName, string userName, string userPassword)
        {
            ProfileName = profileName;
            UserName = userName;
            UserPassword = userPassword;
        }

        public string ProfileName { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
    }
}
