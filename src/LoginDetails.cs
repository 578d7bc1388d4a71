/*
 * Plain fields passed to ICCTConnector.Connect; ToString describes the target without ever
 * including the password.
 */
namespace CustomDesktop
{
    /// <summary>
    /// Details required to attempt a login.
    /// </summary>
    public struct LoginDetails
    {
        public string server;
        public string port;
        public bool useCurrentUser;
        public string user;
        public string password;
        public string domain;

        public override string ToString()
        {
            if (useCurrentUser)
            {
                return $"Credentials for currently logged in user on {server}:{port}";
            }
            else
            {
                return $"Credentials for {domain}\\{user} on {server}:{port}";
            }
        }
    }
}
