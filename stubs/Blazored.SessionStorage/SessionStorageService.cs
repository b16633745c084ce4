// Stand-in for the Blazored.SessionStorage package, which NuGet does not serve here.
// MusicUI only injects ISessionStorageService and hands it to Storage.InitializeStorage,
// which keeps it and calls nothing on it, so the interface has no members.
namespace Blazored.SessionStorage {
    public interface ISessionStorageService {
    }

    public class SessionStorageService : ISessionStorageService {
    }
}
