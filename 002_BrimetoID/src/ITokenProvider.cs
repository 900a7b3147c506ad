/*
 * Gives the access token that TokenHandler sends as each request's Bearer credential.
 */
using System.Threading.Tasks;

namespace Brimeto.ID
{
    public interface ITokenProvider
    {
        Task<string> RetrieveToken();
    }
}
