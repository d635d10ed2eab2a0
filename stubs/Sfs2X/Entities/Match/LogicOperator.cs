// Replacement for the SmartFox 2X client API (Sfs2X): the Sfs2X.Entities.Match namespace, which this project
// imports without using a member; only the logic operators of a match expression live here.
namespace Sfs2X.Entities.Match
{
    public enum LogicOperator
    {
        AND,
        OR
    }
}
