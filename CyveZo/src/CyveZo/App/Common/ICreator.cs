using System.Threading.Tasks;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Something that creates an instance of T asynchronously.
    /// </summary>
    public interface ICreator<T>
    {
        Task<T> CreateInstance();
    }

    /// <summary>
    /// An asynchronous create call, as wrapped by manager factories.
    /// </summary>
    public delegate Task<object> Create();
}
