// Stand-in for the SmartFox 2X game server: its console lines (send, uvar, rvar, mail, drop).
using System;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        // ---- console --------------------------------------------------------------------------------------

        /// <summary>One console line: "send &lt;cmd&gt; &lt;json&gt; [room &lt;id&gt;|user &lt;name&gt;]",
        /// "uvar &lt;user&gt; &lt;name&gt; &lt;json&gt;", "rvar &lt;roomId&gt; &lt;name&gt; &lt;json&gt;" or
        /// "mail &lt;user&gt; &lt;money&gt; &lt;from&gt; [note]" or "drop &lt;user&gt;". Returns a short result line.</summary>
        public string Console(string verb, string args)
        {
            try
            {
                args = (args ?? string.Empty).Trim();
                switch (verb)
                {
                    case "send": return ConsoleSend(args);
                    case "uvar": return ConsoleVariable(args, true);
                    case "rvar": return ConsoleVariable(args, false);
                    case "mail": return ConsoleMail(args);
                    case "drop": return Drop(args) ? "dropped " + args : "no user " + args + " connected";
                    default: return "unknown command " + verb;
                }
            }
            catch (Exception e)
            {
                return "error: " + e.Message;
            }
        }

        private string ConsoleSend(string args)
        {
            string[] words = args.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "usage: send <cmd> <json> [room <id>|user <name>]";
            }
            string cmd = words[0];
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string targetKind = null;
            string target = null;
            string[] tail = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (tail.Length >= 2 && (tail[tail.Length - 2] == "room" || tail[tail.Length - 2] == "user"))
            {
                string json = rest.Substring(0, rest.LastIndexOf(tail[tail.Length - 2] + " ", StringComparison.Ordinal)).Trim();
                if (json.Length == 0 || IsJson(json))
                {
                    targetKind = tail[tail.Length - 2];
                    target = tail[tail.Length - 1];
                    rest = json;
                }
            }
            SFSObject parameters = rest.Length == 0 ? new SFSObject() : SFSObject.NewFromJsonData(rest);
            int count;
            if (targetKind == "room")
            {
                count = Push(cmd, parameters, int.Parse(target));
            }
            else if (targetKind == "user")
            {
                count = Push(cmd, parameters, target);
            }
            else
            {
                count = Push(cmd, parameters);
            }
            return "sent " + cmd + " to " + count + " user(s)";
        }

        private static bool IsJson(string text)
        {
            try
            {
                SFSObject.NewFromJsonData(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>uvar / rvar: the value is JSON; a number takes the type the variable already has (money stays
        /// a double), else integers are ints and other numbers doubles.</summary>
        private string ConsoleVariable(string args, bool user)
        {
            string[] words = args.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 3)
            {
                return user ? "usage: uvar <user> <name> <json>" : "usage: rvar <roomId> <name> <json>";
            }
            object value = SFSArray.NewFromJsonData("[" + words[2] + "]").GetElementAt(0);
            lock (gate)
            {
                if (user)
                {
                    GameClient c = FindUser(words[0]);
                    if (c == null)
                    {
                        return "no user " + words[0] + " logged in";
                    }
                    SFSUserVariable existing;
                    c.Vars.TryGetValue(words[1], out existing);
                    SetUserVariables(c, existing != null && value != null
                        ? new SFSUserVariable(words[1], value, existing.Type)
                        : new SFSUserVariable(words[1], value));
                    return "set " + words[1] + " of " + words[0];
                }
                GameRoom room = rooms.Find(r => r.Id.ToString() == words[0]);
                if (room == null)
                {
                    return "no room " + words[0];
                }
                SFSRoomVariable old;
                room.Vars.TryGetValue(words[1], out old);
                SetRoomVariables(room, old != null && value != null
                    ? new SFSRoomVariable(words[1], value, old.Type)
                    : new SFSRoomVariable(words[1], value));
                return "set " + words[1] + " of room " + room.Id;
            }
        }
    }
}
