// Stand-in for the SmartFox 2X game server: joining and leaving rooms (player ids), room groups, creating and
// removing rooms.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        // ---- rooms and groups -----------------------------------------------------------------------------

        private void JoinRoomRequest(GameClient c, SFSObject d)
        {
            GameRoom room = d.ContainsKey("roomId")
                ? rooms.Find(r => r.Id == d.GetInt("roomId"))
                : rooms.Find(r => r.Name == d.GetUtfString("roomName"));
            if (room == null)
            {
                c.Send("roomJoinError", Wire.Error("The room does not exist", 19));
                return;
            }
            JoinRoom(c, room, d.GetBool("asSpectator"), d.ContainsKey("roomIdToLeave") ? d.GetInt("roomIdToLeave") : -1);
        }

        /// <summary>Puts the user in the room (ROOM_JOIN to it, USER_ENTER_ROOM to the others, the count to the
        /// group), then takes it out of the room it leaves (-1: none). False, with ROOM_JOIN_ERROR, when it cannot.</summary>
        internal bool JoinRoom(GameClient c, GameRoom room, bool asSpectator, int roomIdToLeave)
        {
            int playerId;
            if (c.Rooms.Contains(room))
            {
                c.Send("roomJoinError", Wire.Error("Already joined in " + room.Name, 21));
                return false;
            }
            if (!room.Seat(c, asSpectator, out playerId))
            {
                c.Send("roomJoinError", Wire.Error("The room " + room.Name + " is full", 20));
                return false;
            }
            TableJoined(c, room, playerId);
            c.Rooms.Add(room);
            c.Send("roomJoin", Wire.Obj("room", Wire.Room(room, true)));
            SFSObject enter = Wire.Obj("roomId", room.Id, "user", Wire.User(c, playerId));
            foreach (GameClient other in room.Users)
            {
                if (other != c)
                {
                    other.Send("userEnter", enter);
                }
            }
            NotifyCount(room);
            GameRoom old = c.Rooms.Find(r => r.Id == roomIdToLeave && r != room);
            if (old != null)
            {
                LeaveRoom(c, old, true);
            }
            return true;
        }

        /// <summary>The room the user joined last (-1: none), which a join made by a command leaves, as SmartFox's
        /// server-side join does by default.</summary>
        private static int LastJoinedRoomId(GameClient c)
        {
            return c.Rooms.Count == 0 ? -1 : c.Rooms[c.Rooms.Count - 1].Id;
        }

        /// <summary>Takes the user out of the room: USER_EXIT_ROOM to those left (and to the user when
        /// notifySelf), the count to the group; an emptied RemoveWhenEmpty room goes away.</summary>
        internal void LeaveRoom(GameClient c, GameRoom room, bool notifySelf)
        {
            if (!room.Users.Contains(c))
            {
                return;
            }
            SFSObject exit = Wire.Obj("roomId", room.Id, "userId", c.Id);
            foreach (GameClient user in room.Users)
            {
                if (user != c || notifySelf)
                {
                    user.Send("userExit", exit);
                }
            }
            room.Remove(c);
            c.Rooms.Remove(room);
            NotifyCount(room);
            if (room.RemoveWhenEmpty && room.Users.Count == 0)
            {
                RemoveRoom(room);
            }
        }

        private void NotifyCount(GameRoom room)
        {
            SFSObject count = Wire.Obj("roomId", room.Id, "uCount", room.UserCount, "sCount", room.SpectatorCount);
            foreach (GameClient user in clients)
            {
                if (user.LoggedIn && (user.Groups.Contains(room.GroupId) || room.Users.Contains(user)))
                {
                    user.Send("userCount", count);
                }
            }
        }

        private void RemoveRoom(GameRoom room)
        {
            room.RemoveWhenEmpty = false;
            foreach (GameClient user in new List<GameClient>(room.Users))
            {
                LeaveRoom(user, room, true);
            }
            rooms.Remove(room);
            SFSObject removed = Wire.Obj("roomId", room.Id);
            foreach (GameClient user in clients.FindAll(x => x.LoggedIn && x.Groups.Contains(room.GroupId)))
            {
                user.Send("roomRemove", removed);
            }
        }

        /// <summary>Subscribes the user to a room group: ROOM_GROUP_SUBSCRIBE with the group's rooms; the user then
        /// waits in the group's lobby room (ROOM_JOIN), the last joined room whose group the room lists read.</summary>
        internal void SubscribeGroup(GameClient c, string groupId)
        {
            GameRoom lobby = rooms.Find(r => r.GroupId == groupId && !r.IsGame);
            if (lobby == null)
            {
                int lobbyId = CreateRoom(groupId, groupId + "_lobby", false, 1000, null, false);
                lobby = rooms.Find(r => r.Id == lobbyId);
            }
            if (!c.Groups.Contains(groupId))
            {
                c.Groups.Add(groupId);
            }
            SFSArray list = new SFSArray();
            foreach (GameRoom room in rooms.FindAll(r => r.GroupId == groupId))
            {
                list.AddSFSObject(Wire.Room(room, false));
            }
            c.Send("groupSubscribe", Wire.Obj("groupId", groupId, "rooms", list));
            if (!c.Rooms.Contains(lobby))
            {
                JoinRoom(c, lobby, false, -1);
            }
        }

        internal void UnsubscribeGroup(GameClient c, string groupId)
        {
            GameRoom lobby = c.Rooms.Find(r => r.GroupId == groupId && !r.IsGame);
            if (lobby != null)
            {
                LeaveRoom(c, lobby, true);
            }
            if (c.Groups.Remove(groupId))
            {
                c.Send("groupUnsubscribe", Wire.Obj("groupId", groupId));
            }
        }

        /// <summary>Creates a room in a group (ROOM_ADD to the group's subscribers) and returns its id. vars: room
        /// variables, each entry typed as stored (a money stake as an int, say).</summary>
        public int CreateRoom(string groupId, string name, bool isGame, int maxUsers, SFSObject vars, bool removeWhenEmpty)
        {
            lock (gate)
            {
                GameRoom room = new GameRoom();
                room.Id = ++nextRoomId;
                room.GroupId = groupId ?? "default";
                room.Name = string.IsNullOrEmpty(name) ? room.GroupId + "_" + room.Id : name;
                room.IsGame = isGame;
                room.MaxUsers = maxUsers;
                room.MaxSpectators = isGame ? maxUsers : 0;
                room.RemoveWhenEmpty = removeWhenEmpty;
                if (vars != null)
                {
                    foreach (string key in vars.GetKeys())
                    {
                        room.SetVariable(new SFSRoomVariable(key, vars.GetValue(key)));
                    }
                }
                rooms.Add(room);
                SFSObject added = Wire.Obj("room", Wire.Room(room, false));
                foreach (GameClient user in clients.FindAll(x => x.LoggedIn && x.Groups.Contains(room.GroupId)))
                {
                    user.Send("roomAdd", added);
                }
                return room.Id;
            }
        }

        /// <summary>Removes a room: its users exit (USER_EXIT_ROOM), ROOM_REMOVE to the group's subscribers.</summary>
        public bool RemoveRoom(int roomId)
        {
            lock (gate)
            {
                GameRoom room = rooms.Find(r => r.Id == roomId);
                if (room == null)
                {
                    return false;
                }
                RemoveRoom(room);
                return true;
            }
        }
    }
}
