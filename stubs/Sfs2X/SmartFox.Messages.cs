// Replacement for the SmartFox 2X client API (Sfs2X): how the client applies what the server sends (one message
// of the JSON-line protocol described in SmartFox.Network.cs) to its model and which events it raises, written
// for this project's callers.
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;

namespace Sfs2X
{
    public partial class SmartFox
    {
        // Server → client messages and their data:
        //   login {zone, user, data, rooms[room], rs, tok}         → LOGIN {user, data, zone}
        //   loginError {errorMessage, errorCode}                    → LOGIN_ERROR
        //   logout {zone}                                           → LOGOUT {zone}
        //   roomJoin {room (with users)}                            → ROOM_JOIN {room}
        //   roomJoinError {errorMessage, errorCode}                 → ROOM_JOIN_ERROR
        //   userEnter {roomId, user}                                → USER_ENTER_ROOM {user, room}
        //   userExit {roomId, userId}                               → USER_EXIT_ROOM {user, room}
        //   userCount {roomId, uCount, sCount}                      → USER_COUNT_CHANGE {room, uCount, sCount}
        //   userVars {userId, vars[var]}                            → USER_VARIABLES_UPDATE {user, changedVars}
        //   roomVars {roomId, vars[var]}                            → ROOM_VARIABLES_UPDATE {room, changedVars}
        //   roomAdd {room} / roomRemove {roomId}                    → ROOM_ADD / ROOM_REMOVE {room}
        //   groupSubscribe {groupId, rooms[room]}                   → ROOM_GROUP_SUBSCRIBE {groupId, newRooms}
        //   groupSubscribeError {errorMessage, errorCode}           → ROOM_GROUP_SUBSCRIBE_ERROR
        //   groupUnsubscribe {groupId}                              → (model only)
        //   publicMessage {roomId, senderId, message, data}         → PUBLIC_MESSAGE {sender, message, room, data}
        //   extension {cmd, params, roomId}                         → EXTENSION_RESPONSE {cmd, params, room}
        //   invitation {id, inviter, seconds, params}               → INVITATION {invitation}
        //   pingPong {}                                             → PING_PONG {lagValue}
        //   buddyList {buddies[buddy]}                              → BUDDY_LIST_INIT {buddyList, myVariables}
        //   buddyAdd {buddy} / buddyRemove {name}                   → BUDDY_ADD / BUDDY_REMOVE {buddy}
        //   buddyOnline {name, online}                              → BUDDY_ONLINE_STATE_UPDATE {buddy, isItMe}
        //   buddyMessage {buddy, message, isItMe, data}             → BUDDY_MESSAGE {buddy, message, isItMe, data}
        //   buddyError {errorMessage, errorCode}                    → BUDDY_ERROR
        // user = {id, name, pid, vars}; room = {id, name, groupId, isGame, isHidden, isPwd, maxUsers, maxSpec,
        // uCount, sCount, vars, users?}; buddy = {id, name, online, blocked, temp, vars}; var = [name, type, value].

        /// <summary>Network half: applies one server message (on the ProcessEvents thread).</summary>
        internal void HandleServerMessage(string type, SFSObject d)
        {
            // Messages are told apart by these type strings and read through named keys, while the
            // SmartFox 2X client receives binary SFSObject packets that it tells apart by numeric
            // action ids.
            switch (type)
            {
                case "login": OnLoginMessage(d); break;
                case "loginError": FireError(SFSEvent.LOGIN_ERROR, d); break;
                case "logout":
                    ResetModel();
                    FireEvent(new SFSEvent(SFSEvent.LOGOUT, Args("zone", d.GetUtfString("zone"))));
                    break;
                case "roomJoin": OnRoomJoinMessage(d); break;
                case "roomJoinError": FireError(SFSEvent.ROOM_JOIN_ERROR, d); break;
                case "userEnter": OnUserEnterMessage(d); break;
                case "userExit": OnUserExitMessage(d); break;
                case "userCount": OnUserCountMessage(d); break;
                case "userVars": OnUserVarsMessage(d); break;
                case "roomVars": OnRoomVarsMessage(d); break;
                case "roomAdd":
                    {
                        Room room = ReadRoom(d.GetSFSObject("room"));
                        AddRoom(room);
                        FireEvent(new SFSEvent(SFSEvent.ROOM_ADD, Args("room", room)));
                        break;
                    }
                case "roomRemove":
                    {
                        Room room = GetRoomById(d.GetInt("roomId"));
                        if (room != null)
                        {
                            RemoveRoom(room);
                            FireEvent(new SFSEvent(SFSEvent.ROOM_REMOVE, Args("room", room)));
                        }
                        break;
                    }
                case "groupSubscribe": OnGroupSubscribeMessage(d); break;
                case "groupSubscribeError": FireError(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, d); break;
                case "groupUnsubscribe": RemoveRoomGroup(d.GetUtfString("groupId")); break;
                case "publicMessage": OnPublicMessage(d); break;
                case "extension":
                    {
                        int roomId = d.ContainsKey("roomId") ? d.GetInt("roomId") : -1;
                        FireEvent(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, Args(
                            "cmd", d.GetUtfString("cmd"),
                            "params", (SFSObject)d.GetSFSObject("params") ?? new SFSObject(),
                            "room", roomId < 0 ? null : GetRoomById(roomId))));
                        break;
                    }
                case "invitation": OnInvitationMessage(d); break;
                case "pingPong": OnPingPongReply(); break;
                case "buddyList": OnBuddyListMessage(d); break;
                case "buddyAdd":
                    {
                        SFSBuddy buddy = ReadBuddy(d.GetSFSObject("buddy"));
                        Buddies.AddBuddy(buddy);
                        FireEvent(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_ADD, Args("buddy", buddy)));
                        break;
                    }
                case "buddyRemove":
                    {
                        Buddy buddy = Buddies.RemoveBuddyByName(d.GetUtfString("name"));
                        if (buddy != null)
                        {
                            FireEvent(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_REMOVE, Args("buddy", buddy)));
                        }
                        break;
                    }
                case "buddyOnline":
                    {
                        SFSBuddy buddy = Buddies.GetBuddyByName(d.GetUtfString("name")) as SFSBuddy;
                        if (buddy != null)
                        {
                            buddy.IsOnline = d.GetBool("online");
                            // isItMe is always false here, so a change of the client's own online
                            // state never raises this event with isItMe true, as SmartFox 2X does.
                            FireEvent(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, Args("buddy", buddy, "isItMe", false)));
                        }
                        break;
                    }
                case "buddyMessage": OnBuddyMessage(d); break;
                case "buddyError": FireError(SFSBuddyEvent.BUDDY_ERROR, d); break;
                default:
                    Log(LogLevel.WARN, "Unknown message from the server: " + type);
                    break;
            }
        }

        private void FireError(string eventType, ISFSObject d)
        {
            Dictionary<string, object> args = Args(
                "errorMessage", d.ContainsKey("errorMessage") ? d.GetUtfString("errorMessage") : string.Empty,
                "errorCode", d.ContainsKey("errorCode") ? d.GetShort("errorCode") : (short)0);
            if (eventType == SFSBuddyEvent.BUDDY_ERROR)
            {
                FireEvent(new SFSBuddyEvent(eventType, args));
            }
            else
            {
                FireEvent(new SFSEvent(eventType, args));
            }
        }

        private void OnLoginMessage(SFSObject d)
        {
            CurrentZone = d.GetUtfString("zone");
            User me = ReadUser(d.GetSFSObject("user"));
            MySelf = me;
            AddUser(me);
            ISFSArray list = d.ContainsKey("rooms") ? d.GetSFSArray("rooms") : null;
            if (list != null)
            {
                for (int i = 0; i < list.Size(); i++)
                {
                    Room room = ReadRoom(list.GetSFSObject(i));
                    AddRoomGroup(room.GroupId);
                    AddRoom(room);
                }
            }
            FireEvent(new SFSEvent(SFSEvent.LOGIN, Args(
                "user", me,
                "data", (SFSObject)d.GetSFSObject("data") ?? new SFSObject(),
                "zone", CurrentZone)));
        }

        private void OnRoomJoinMessage(SFSObject d)
        {
            Room room = ReadRoom(d.GetSFSObject("room"));
            room.IsJoined = true;
            AddRoom(room);
            LastJoinedRoom = room;
            FireEvent(new SFSEvent(SFSEvent.ROOM_JOIN, Args("room", room)));
        }

        private void OnUserEnterMessage(SFSObject d)
        {
            SFSRoom room = GetRoomById(d.GetInt("roomId")) as SFSRoom;
            if (room == null)
            {
                return;
            }
            ISFSObject data = d.GetSFSObject("user");
            SFSUser user = ReadUser(data);
            AddUser(user);
            user.SetPlayerId(data.ContainsKey("pid") ? data.GetInt("pid") : 0, room);
            room.AddUser(user);
            FireEvent(new SFSEvent(SFSEvent.USER_ENTER_ROOM, Args("user", user, "room", room)));
        }

        private void OnUserExitMessage(SFSObject d)
        {
            SFSRoom room = GetRoomById(d.GetInt("roomId")) as SFSRoom;
            if (room == null)
            {
                return;
            }
            SFSUser user = (room.GetUserById(d.GetInt("userId")) ?? GetUserById(d.GetInt("userId"))) as SFSUser;
            if (user == null)
            {
                return;
            }
            room.RemoveUser(user);
            if (user.IsItMe)
            {
                room.IsJoined = false;
                room.ClearUsers();
                if (LastJoinedRoom != null && LastJoinedRoom.Id == room.Id)
                {
                    List<Room> joined = JoinedRooms;
                    LastJoinedRoom = joined.Count > 0 ? joined[joined.Count - 1] : null;
                }
                if (!ContainsRoomGroup(room.GroupId))
                {
                    rooms.RemoveAll(r => r.Id == room.Id);
                }
            }
            // the listeners may still read the leaver's player id in that room
            FireEvent(new SFSEvent(SFSEvent.USER_EXIT_ROOM, Args("user", user, "room", room)));
            user.RemovePlayerId(room);
            if (!user.IsItMe && !rooms.Exists(r => r.ContainsUser(user)))
            {
                RemoveUser(user);
            }
        }

        private void OnUserCountMessage(SFSObject d)
        {
            Room room = GetRoomById(d.GetInt("roomId"));
            if (room == null)
            {
                return;
            }
            int uCount = d.GetInt("uCount");
            int sCount = d.GetInt("sCount");
            room.UserCount = uCount;
            room.SpectatorCount = sCount;
            FireEvent(new SFSEvent(SFSEvent.USER_COUNT_CHANGE, Args("room", room, "uCount", uCount, "sCount", sCount)));
        }

        private void OnUserVarsMessage(SFSObject d)
        {
            User user = GetUserById(d.GetInt("userId"));
            if (user == null)
            {
                return;
            }
            List<string> changed = new List<string>();
            ISFSArray vars = d.GetSFSArray("vars");
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                SFSUserVariable variable = SFSUserVariable.FromSFSArray(vars.GetSFSArray(i));
                user.SetVariable(variable);
                changed.Add(variable.Name);
            }
            FireEvent(new SFSEvent(SFSEvent.USER_VARIABLES_UPDATE, Args("user", user, "changedVars", changed)));
        }

        private void OnRoomVarsMessage(SFSObject d)
        {
            Room room = GetRoomById(d.GetInt("roomId"));
            if (room == null)
            {
                return;
            }
            List<string> changed = new List<string>();
            ISFSArray vars = d.GetSFSArray("vars");
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                SFSRoomVariable variable = SFSRoomVariable.FromSFSArray(vars.GetSFSArray(i));
                room.SetVariable(variable);
                changed.Add(variable.Name);
            }
            FireEvent(new SFSEvent(SFSEvent.ROOM_VARIABLES_UPDATE, Args("room", room, "changedVars", changed)));
        }

        private void OnGroupSubscribeMessage(SFSObject d)
        {
            string groupId = d.GetUtfString("groupId");
            AddRoomGroup(groupId);
            List<Room> newRooms = new List<Room>();
            ISFSArray list = d.GetSFSArray("rooms");
            for (int i = 0; list != null && i < list.Size(); i++)
            {
                Room room = ReadRoom(list.GetSFSObject(i));
                AddRoom(room);
                newRooms.Add(room);
            }
            FireEvent(new SFSEvent(SFSEvent.ROOM_GROUP_SUBSCRIBE, Args("groupId", groupId, "newRooms", newRooms)));
        }

        private void OnPublicMessage(SFSObject d)
        {
            Room room = GetRoomById(d.GetInt("roomId"));
            int senderId = d.GetInt("senderId");
            User sender = (room == null ? null : room.GetUserById(senderId)) ?? GetUserById(senderId);
            FireEvent(new SFSEvent(SFSEvent.PUBLIC_MESSAGE, Args(
                "sender", sender,
                "message", d.GetUtfString("message"),
                "room", room,
                "data", (SFSObject)d.GetSFSObject("data") ?? new SFSObject())));
        }

        private void OnInvitationMessage(SFSObject d)
        {
            ISFSObject inviterData = d.GetSFSObject("inviter");
            User inviter = GetUserById(inviterData.GetInt("id")) ?? ReadUser(inviterData);
            SFSInvitation invitation = new SFSInvitation(inviter, MySelf, d.GetInt("seconds"), d.GetSFSObject("params"));
            invitation.Id = d.GetInt("id");
            FireEvent(new SFSEvent(SFSEvent.INVITATION, Args("invitation", invitation)));
        }

        private void OnBuddyListMessage(SFSObject d)
        {
            List<Buddy> list = new List<Buddy>();
            ISFSArray buddies = d.GetSFSArray("buddies");
            for (int i = 0; buddies != null && i < buddies.Size(); i++)
            {
                list.Add(ReadBuddy(buddies.GetSFSObject(i)));
            }
            Buddies.SetBuddies(list);
            Buddies.Inited = true;
            FireEvent(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_LIST_INIT, Args(
                "buddyList", Buddies.BuddyList,
                "myVariables", Buddies.MyVariables)));
        }

        private void OnBuddyMessage(SFSObject d)
        {
            SFSBuddy sent = ReadBuddy(d.GetSFSObject("buddy"));
            Buddy buddy = Buddies.GetBuddyByName(sent.Name) ?? sent;
            FireEvent(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_MESSAGE, Args(
                "buddy", buddy,
                "message", d.GetUtfString("message"),
                "isItMe", d.GetBool("isItMe"),
                "data", (SFSObject)d.GetSFSObject("data") ?? new SFSObject())));
        }

        // ---- entities from their wire form ----------------------------------------------------------------

        /// <summary>The known user with that id (variables refreshed), or a new one.</summary>
        private SFSUser ReadUser(ISFSObject data)
        {
            int id = data.GetInt("id");
            SFSUser user = GetUserById(id) as SFSUser;
            if (user == null)
            {
                user = new SFSUser(id, data.GetUtfString("name"));
            }
            ISFSArray vars = data.ContainsKey("vars") ? data.GetSFSArray("vars") : null;
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                user.SetVariable(SFSUserVariable.FromSFSArray(vars.GetSFSArray(i)));
            }
            return user;
        }

        /// <summary>The known room with that id (refreshed), or a new one; with "users", its user list.</summary>
        private SFSRoom ReadRoom(ISFSObject data)
        {
            int id = data.GetInt("id");
            SFSRoom room = GetRoomById(id) as SFSRoom;
            if (room == null)
            {
                room = new SFSRoom(id, data.GetUtfString("name"), data.GetUtfString("groupId"));
            }
            room.Name = data.GetUtfString("name");
            room.GroupId = data.GetUtfString("groupId");
            room.IsGame = data.GetBool("isGame");
            room.IsHidden = data.GetBool("isHidden");
            room.IsPasswordProtected = data.GetBool("isPwd");
            room.MaxUsers = data.GetInt("maxUsers");
            room.MaxSpectators = data.GetInt("maxSpec");
            room.UserCount = data.GetInt("uCount");
            room.SpectatorCount = data.GetInt("sCount");
            ISFSArray vars = data.ContainsKey("vars") ? data.GetSFSArray("vars") : null;
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                room.SetVariable(SFSRoomVariable.FromSFSArray(vars.GetSFSArray(i)));
            }
            ISFSArray users = data.ContainsKey("users") ? data.GetSFSArray("users") : null;
            if (users != null)
            {
                room.ClearUsers();
                for (int i = 0; i < users.Size(); i++)
                {
                    ISFSObject userData = users.GetSFSObject(i);
                    SFSUser user = ReadUser(userData);
                    AddUser(user);
                    user.SetPlayerId(userData.ContainsKey("pid") ? userData.GetInt("pid") : 0, room);
                    room.AddUser(user);
                }
            }
            return room;
        }

        private static SFSBuddy ReadBuddy(ISFSObject data)
        {
            SFSBuddy buddy = new SFSBuddy(data.GetInt("id"), data.GetUtfString("name"), data.GetBool("blocked"), data.GetBool("temp"));
            buddy.IsOnline = data.GetBool("online");
            ISFSArray vars = data.ContainsKey("vars") ? data.GetSFSArray("vars") : null;
            for (int i = 0; vars != null && i < vars.Size(); i++)
            {
                buddy.SetVariable(SFSBuddyVariable.FromSFSArray(vars.GetSFSArray(i)));
            }
            return buddy;
        }
    }
}
