// Replacement for the SmartFox 2X client API (Sfs2X): what every request exposes to SmartFox.Send and the
// network half — its type and the data it sends — written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        /// <summary>Request type on the wire: "login", "extension", "joinRoom", "publicMessage"...</summary>
        string Type { get; }

        /// <summary>The request's arguments (filled by its constructor, completed by Prepare).</summary>
        SFSObject Data { get; }

        /// <summary>Called by SmartFox.Send just before the request goes out: fills what depends on the client's
        /// state (default zone, last joined room).</summary>
        void Prepare(SmartFox sfs);
    }
}
