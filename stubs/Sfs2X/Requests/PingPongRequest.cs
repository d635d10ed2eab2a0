// Replacement for the SmartFox 2X client API (Sfs2X): a ping the server answers (lag measure, keep-alive),
// written for this project's callers.
namespace Sfs2X.Requests
{
    public class PingPongRequest : BaseRequest
    {
        public const string TYPE = "pingPong";

        public PingPongRequest()
            : base(TYPE)
        {
        }
    }
}
