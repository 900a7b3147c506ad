using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.ID.Desktop
{
    /// <summary>
    /// Signs a desktop app's user in and out through the browser.
    /// </summary>
    public interface IAuthenticator
    {
        Task<bool> Login(bool silent = false, int timeoutInMs = 180000, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> Logout(bool singleSignOut = false, CancellationToken cancellationToken = default(CancellationToken));
    }
}
