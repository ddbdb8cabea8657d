/*
 * Keeps one process-wide login session. Instance stays null until Create is called, and each
 * Create call replaces the previous session with a new one holding the given id and key.
 */
namespace Bravaza.Services
{
    public class LoginSession
    {
        private static LoginSession _instance;

        public static LoginSession Instance
        {
            get { return _instance; }
        }

        private LoginSession(string sessionId)
        {
            SessionId = sessionId;
        }

        public static LoginSession Create(string sessionId, byte[] privateKey)
        {
            _instance = new LoginSession(sessionId);
            _instance.PrivateKey = privateKey;
            return _instance;
        }

        public string SessionId { get; set; }

        public byte[] PrivateKey { get; set; }
    }
}
