// Replacement for the SmartFox 2X client API (Sfs2X): a room variable, written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public class SFSRoomVariable : SFSUserVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object value)
            : base(name, value)
        {
        }

        public SFSRoomVariable(string name, object value, VariableType type)
            : base(name, value, type)
        {
        }

        public new static SFSRoomVariable FromSFSArray(ISFSArray sfsa)
        {
            string name;
            object value;
            VariableType type;
            ReadSFSArray(sfsa, out name, out value, out type);
            return new SFSRoomVariable(name, value, type);
        }
    }
}
