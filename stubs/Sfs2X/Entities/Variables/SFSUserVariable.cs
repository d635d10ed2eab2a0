// Replacement for the SmartFox 2X client API (Sfs2X): a user variable, written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class SFSUserVariable : BaseVariable, UserVariable
    {
        public SFSUserVariable(string name, object value)
            : base(name, value)
        {
        }

        public SFSUserVariable(string name, object value, VariableType type)
            : base(name, value, type)
        {
        }

        public static SFSUserVariable FromSFSArray(ISFSArray sfsa)
        {
            string name;
            object value;
            VariableType type;
            ReadSFSArray(sfsa, out name, out value, out type);
            return new SFSUserVariable(name, value, type);
        }
    }
}
