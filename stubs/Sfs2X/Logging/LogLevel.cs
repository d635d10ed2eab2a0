// Replacement for the SmartFox 2X client API (Sfs2X): the Sfs2X.Logging namespace, which this project imports
// without using a member; SmartFox uses these levels for its own debug lines.
namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        DEBUG = 100,
        INFO = 200,
        WARN = 300,
        ERROR = 400
    }
}
