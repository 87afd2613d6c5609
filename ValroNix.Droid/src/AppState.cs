using System.Runtime.Serialization;

namespace ValroNix.Droid
{
    /// <summary>
    /// The state ReactiveUI's suspension host keeps for the app across suspend and resume; the app
    /// keeps nothing in it yet.
    /// </summary>
    [DataContract]
    public class AppState
    {
    }
}
