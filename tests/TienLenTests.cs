/*
 * Checks the Tien Len table through a guest login: another account is seated first so the user
 * joins that same table, whose stake, id, waiting notice and player names are then read from its
 * Text objects. A further test adds two more players after the user, and the last one runs the
 * SmartFox test scene that logs in as a guest and chats in the lobby.
 */
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
    public class TienLenTests
    {
        private static string TextOf(string objectName)
        {
            // GameObject.Find returns null when no active object has that name, so a missing label
            // ends the test with an exception.
            return GameObject.Find(objectName).GetComponent<Text>().text;
        }

        [Fact]
        public void TheTienLenTableShowsItsStakeIdWaitAndPlayersAndSaysReady()
        {
            Harness.LoginAsGuest();
            Servers.Account friend = Servers.Accounts.Create("Friend");
            SmartFox other = Harness.SeatOther(friend, "tienlen");
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("tienlen");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "TienLenScene" && Harness.Received("extension ready {}")));
            Room table = ServerConnection.Instance.sfs.LastJoinedRoom;
            // The friend was seated before the user's click, so both must be in the same room.
            Assert.Equal(other.LastJoinedRoom.Id, table.Id);
            Assert.Equal("Cược : 100", TextOf("tx_room_type"));
            Assert.Equal("Bàn : " + table.Id, TextOf("tx_room_id"));
            Assert.Equal("Xin đợi người khác vào chơi!", TextOf("tx_noti"));
            Assert.True(Harness.Shows(Harness.Me.FullName));
            Assert.True(Harness.Shows(friend.FullName));
            // Once gameState is PLAYING and sendCards arrives, the waiting notice must be emptied.
            Harness.Game.SetRoomVariable(table.Id, "gameState", "PLAYING");
            Harness.Game.Push("sendCards", new SFSObject(), table.Id);
            Assert.True(Harness.RunUntil(() => TextOf("tx_noti").Length == 0));
            other.Disconnect();
        }

        [Fact]
        public void TheTienLenGameSeatsEveryPlayerWhoJoinsAfterTheUser()
        {
            Harness.LoginAsGuest();
            SmartFox friend = Harness.SeatOther(Servers.Accounts.Create("Friend"), "tienlen");
            Engine.Find<ListGameManager>().OnClickSubcribeRoomGroup("tienlen");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "TienLenScene" && Harness.Received("extension ready {}")));
            // A new game object is started on the same connection before the third and fourth
            // players join; the user's room must list four players and show both new names.
            new TienLenGame().InitGame(ServerConnection.Instance.sfs);
            Servers.Account third = Servers.Accounts.Create("Third");
            Servers.Account fourth = Servers.Accounts.Create("Fourth");
            SmartFox thirdClient = Harness.SeatOther(third, "tienlen");
            SmartFox fourthClient = Harness.SeatOther(fourth, "tienlen");
            Assert.True(Harness.RunUntil(() => ServerConnection.Instance.sfs.LastJoinedRoom.PlayerList.Count == 4));
            Assert.True(Harness.RunUntil(() => Harness.Shows(third.FullName) && Harness.Shows(fourth.FullName)));
            friend.Disconnect();
            thirdClient.Disconnect();
            fourthClient.Disconnect();
        }

        [Fact]
        public void TheTestClientLogsInAsAGuestJoinsTheLobbyAndSaysHello()
        {
            Harness.StartOnline();
            Engine.LoadScene("SFS2X_Connect");
            // Waits for the lobby chat line of a Guest ending in ":Hello tester", then checks the
            // connect and login lines and that a joinRoom was sent.
            Assert.True(Harness.RunUntil(() => Harness.Log.Exists(l => l.StartsWith("[lobby]Guest#") && l.EndsWith(":Hello tester"))));
            Assert.Contains("connected!", Harness.Log);
            Assert.Contains(Harness.Log, l => l.StartsWith("Loged In :[User: Guest#"));
            Assert.True(Harness.Received("joinRoom"));
        }
    }
}
