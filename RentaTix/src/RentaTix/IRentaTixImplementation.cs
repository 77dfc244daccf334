/*
 * Contract for a file store whose operations return nothing and instead report their outcome
 * through the container argument, with reads handing back bytes through an Async_Get;
 * UserSpecificPath exposes the store's base path.
 */
namespace RentaTix
{
    public interface IRentaTixImplementation
    {
        void Initialize(Async_Call container);

        void DeInitialize(Async_Call container);

        void WriteAllBytes(string fileName, byte[] bytes, Async_Call container);

        void ReadAllBytes(string fileName, Async_Get container);

        void Delete(string path, Async_Call container);

        void Exists(string path, Async_Call container);

        void DirectoryCreate(string path, Async_Call container);

        void DirectoryExists(string path, Async_Call container);

        void DirectoryDelete(string path, Async_Call container);

        string UserSpecificPath { get; }
    }
}
