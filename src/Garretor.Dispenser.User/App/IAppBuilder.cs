/*
 * Contract for any host that can hand out an IConfiguration instance.
 */
using Microsoft.Extensions.Configuration;

namespace Garretor.App
{
    public interface IAppBuilder
    {
        IConfiguration GetConfiguration();
    }
}
