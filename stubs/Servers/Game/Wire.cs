// Stand-in for the SmartFox 2X game server: the wire forms it sends (one typed-JSON line per message, see
// stubs/Sfs2X/SmartFox.Network.cs and SmartFox.Messages.cs) and the extension reply envelope.
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers.Game
{
    internal static class Wire
    {
        /// <summary>One message: {"t": type, "d": data} in typed JSON, ending with a newline.</summary>
        public static string Line(string type, SFSObject data)
        {
            SFSObject message = new SFSObject();
            message.PutUtfString("t", type);
            message.PutSFSObject("d", data ?? new SFSObject());
            return message.ToTypedJson() + "\n";
        }

        /// <summary>An SFSObject from alternating keys and values (typed as SFSObject.Put would wrap them).</summary>
        public static SFSObject Obj(params object[] keysAndValues)
        {
            SFSObject obj = new SFSObject();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                Put(obj, (string)keysAndValues[i], keysAndValues[i + 1]);
            }
            return obj;
        }

        public static void Put(SFSObject obj, string key, object value)
        {
            switch (value)
            {
                case null: obj.PutNull(key); break;
                case bool b: obj.PutBool(key, b); break;
                case int i: obj.PutInt(key, i); break;
                case short s: obj.PutShort(key, s); break;
                case long l: obj.PutLong(key, l); break;
                case double d: obj.PutDouble(key, d); break;
                case string str: obj.PutUtfString(key, str); break;
                case ISFSObject o: obj.PutSFSObject(key, o); break;
                case ISFSArray a: obj.PutSFSArray(key, a); break;
                default: throw new System.ArgumentException("no wire form for " + value.GetType().Name);
            }
        }

        /// <summary>The extension reply envelope the client reads: {err_code, err_msg, data}.</summary>
        public static SFSObject Reply(int errorCode, string errorMessage, SFSObject data)
        {
            SFSObject reply = new SFSObject();
            reply.PutInt("err_code", errorCode);
            reply.PutUtfString("err_msg", errorMessage ?? string.Empty);
            reply.PutSFSObject("data", data ?? new SFSObject());
            return reply;
        }

        public static SFSObject Ok(SFSObject data)
        {
            return Reply(0, string.Empty, data);
        }

        public static SFSArray Vars<T>(IEnumerable<T> variables) where T : Variable
        {
            SFSArray arr = new SFSArray();
            foreach (T variable in variables)
            {
                arr.AddSFSArray(variable.ToSFSArray());
            }
            return arr;
        }

        /// <summary>user = {id, name, pid, vars}; pid is the player id in the room the message is about.</summary>
        public static SFSObject User(GameClient user, int playerId)
        {
            return Obj("id", user.Id, "name", user.Name, "pid", playerId, "vars", Vars(user.Vars.Values));
        }

        /// <summary>room = {id, name, groupId, isGame, isHidden, isPwd, maxUsers, maxSpec, uCount, sCount, vars,
        /// users (with their player ids) when withUsers}.</summary>
        public static SFSObject Room(GameRoom room, bool withUsers)
        {
            SFSObject obj = Obj(
                "id", room.Id, "name", room.Name, "groupId", room.GroupId, "isGame", room.IsGame,
                "isHidden", false, "isPwd", false, "maxUsers", room.MaxUsers, "maxSpec", room.MaxSpectators,
                "uCount", room.UserCount, "sCount", room.SpectatorCount, "vars", Vars(room.Vars.Values));
            if (withUsers)
            {
                SFSArray users = new SFSArray();
                foreach (GameClient user in room.Users)
                {
                    users.AddSFSObject(User(user, room.PlayerIdOf(user)));
                }
                obj.PutSFSArray("users", users);
            }
            return obj;
        }

        /// <summary>buddy = {id, name, online, blocked, temp, vars}, with the $-variables BuddyEntity reads.</summary>
        public static SFSObject Buddy(Account account, bool online)
        {
            List<SFSBuddyVariable> vars = new List<SFSBuddyVariable>
            {
                new SFSBuddyVariable("$userId", account.UserId),
                new SFSBuddyVariable("$fullName", account.FullName ?? account.Name),
                new SFSBuddyVariable("$avatar", account.Avatar ?? string.Empty),
                new SFSBuddyVariable("$avatarType", account.AvatarType)
            };
            return Obj("id", account.UserId, "name", account.Name, "online", online, "blocked", false, "temp", false,
                "vars", Vars(vars));
        }

        /// <summary>A user in a friends reply (getReqBuddy, findUserById, notiReqBuddy): {userId, fullName, avatar,
        /// avatarType, accountName}.</summary>
        public static SFSObject Friend(Account account)
        {
            return Obj("userId", account.UserId, "fullName", account.FullName ?? account.Name,
                "avatar", account.Avatar ?? string.Empty, "avatarType", account.AvatarType, "accountName", account.Name);
        }

        public static SFSObject Error(string message, short code)
        {
            return Obj("errorMessage", message, "errorCode", code);
        }
    }
}
