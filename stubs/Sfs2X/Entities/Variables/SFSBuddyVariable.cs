// Replacement for the SmartFox 2X client API (Sfs2X): a buddy variable, written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class SFSBuddyVariable : BaseVariable, BuddyVariable
    {
        public SFSBuddyVariable(string name, object value)
            : base(name, value)
        {
        }

        public SFSBuddyVariable(string name, object value, VariableType type)
            : base(name, value, type)
        {
        }

        public static SFSBuddyVariable FromSFSArray(ISFSArray sfsa)
        {
            string name;
            object value;
            VariableType type;
            ReadSFSArray(sfsa, out name, out value, out type);
            return new SFSBuddyVariable(name, value, type);
        }
    }
}
