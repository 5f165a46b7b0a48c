/*
 * Empty base that the request bodies here derive from.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api
{
    public class RequestMessage
    {
    }
}
