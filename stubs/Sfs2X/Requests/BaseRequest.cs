// Replacement for the SmartFox 2X client API (Sfs2X): the common body of the requests (a type and an
// SFSObject of arguments), written for this project's callers.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public abstract class BaseRequest : IRequest
    {
        /// <summary>Room id sent when a request targets no room.</summary>
        public const int NO_ROOM = -1;

        private readonly string type;
        private readonly SFSObject data = new SFSObject();

        protected BaseRequest(string type)
        {
            this.type = type;
        }

        public string Type
        {
            get { return type; }
        }

        public SFSObject Data
        {
            get { return data; }
        }

        public virtual void Prepare(SmartFox sfs)
        {
        }

        /// <summary>An SFSObject argument as stored in Data (a non-SFSObject implementation is copied).</summary>
        protected static SFSObject AsSFSObject(ISFSObject parameters)
        {
            if (parameters == null)
            {
                return null;
            }
            SFSObject obj = parameters as SFSObject;
            if (obj != null)
            {
                return obj;
            }
            obj = new SFSObject();
            foreach (string key in parameters.GetKeys())
            {
                obj.Put(key, parameters.GetData(key));
            }
            return obj;
        }

        protected static int RoomIdOf(Room room)
        {
            return room == null ? NO_ROOM : room.Id;
        }

        /// <summary>Sets Data[key] to the client's last joined room when it is missing or NO_ROOM.</summary>
        protected void DefaultToLastJoinedRoom(SmartFox sfs, string key)
        {
            if (data.GetInt(key) == NO_ROOM || !data.ContainsKey(key))
            {
                data.PutInt(key, RoomIdOf(sfs == null ? null : sfs.LastJoinedRoom));
            }
        }

        public override string ToString()
        {
            return "[" + GetType().Name + " " + type + ": " + data.ToJson() + "]";
        }
    }
}
