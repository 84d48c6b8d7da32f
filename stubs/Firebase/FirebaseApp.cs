// Stand-in for the Firebase Unity SDK app core (Firebase, Firebase.Unity.Editor): dependencies are always available.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        internal string DatabaseUrl;

        public static DependencyStatus CheckDependencies()
        {
            // Always Available here, while the real SDK can report missing Google Play services.
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    public static class FirebaseStandIn
    {
        public static void Reset()
        {
            Database.FirebaseDatabase.DefaultInstance.Clear();
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.DatabaseUrl = url;
        }
    }
}
