// Replacement for the SmartFox 2X client API (Sfs2X): the variable interfaces (user, room, buddy variables),
// written for this project's callers. The value getters sit on the shared base interface Variable.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public enum VariableType
    {
        NULL = 0,
        BOOL = 1,
        INT = 2,
        DOUBLE = 3,
        STRING = 4,
        OBJECT = 5,
        ARRAY = 6
    }

    public interface Variable
    {
        string Name { get; }
        VariableType Type { get; }
        object Value { get; }
        bool GetBoolValue();
        int GetIntValue();
        double GetDoubleValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
        ISFSArray GetSFSArrayValue();
        bool IsNull();
        ISFSArray ToSFSArray();
    }

    public interface UserVariable : Variable
    {
    }

    public interface RoomVariable : UserVariable
    {
    }

    public interface BuddyVariable : Variable
    {
    }
}
