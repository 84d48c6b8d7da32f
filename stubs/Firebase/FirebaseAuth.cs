// Stand-in for Firebase Authentication (Firebase.Auth): signs a local user in from a Google credential or a custom token.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public class Credential
    {
        internal string IdToken;
    }

    public class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential { IdToken = idToken };
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // The user id comes from hashing the ID token locally; Firebase verifies the
            // credential on its servers.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.IdToken));
            string uid = Convert.ToBase64String(hash).Replace('+', 'A').Replace('/', 'B').Substring(0, 28);
            return Task.FromResult(new FirebaseUser { UserId = uid, DisplayName = "Player " + uid.Substring(0, 6) });
        }

        public Task<FirebaseUser> SignInWithCustomTokenAsync(string token)
        {
            try
            {
                // Only the payload's uid is read, with no signature check, which Firebase performs
                // on its servers.
                string payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                payload = Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight((payload.Length + 3) / 4 * 4, '=')));
                string uid = (string)JObject.Parse(payload)["uid"] ?? throw new FormatException();
                return Task.FromResult(new FirebaseUser { UserId = uid, DisplayName = uid });
            }
            catch (Exception)
            {
                return Task.FromException<FirebaseUser>(new ArgumentException("The custom token format is incorrect."));
            }
        }
    }
}
