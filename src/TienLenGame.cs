/*
 * Sets up a Tien Len table for the room last joined. InitGame stores the connection, finds the
 * User and GameManager scene objects and registers extension, room-variable and user-count
 * listeners. It then sends a ready request and draws the room labels and the players. InitGame
 * must run before any other member, since the handlers use the fields it sets. A change in user
 * count refreshes the waiting notice and passes the other players to addPlayer again.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TienLenGame  {

    private SmartFox sfs;
    private UserController userController;
    private GameManager gameManager;

    public void InitGame(SmartFox smartFox) {
        sfs = smartFox;

        userController = GameObject.Find("User").GetComponent<UserController>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Register callback delegate for message
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        // Register callback delegate for message
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
        sfs.AddEventListener(SFSEvent.USER_COUNT_CHANGE, OnUserCountChange);

        sfs.Send(new ExtensionRequest("ready", new SFSObject(), sfs.LastJoinedRoom));

        viewRoomInfo(sfs.LastJoinedRoom);
        viewUserOndeck(sfs.LastJoinedRoom);
    }

    private void OnRoomVariablesUpdate(BaseEvent evt) {
        
    }

    private void OnUserCountChange(BaseEvent evt) {
        Room roomCurrent = sfs.LastJoinedRoom;        
        changeNotiRoom(roomCurrent);
        viewUserOndeck(roomCurrent);
    }

    public void OnExtensionResponse(BaseEvent evt)
    {
		string cmd = (string) evt.Params["cmd"];
		// Incoming commands are only logged here, and no state changes.
		SFSObject resObj = (SFSObject) evt.Params["params"];
        switch (cmd)
        {
            case "sendCards":
                Debug.Log("chia bai");    
                break;
            case "start":
                Debug.Log("gamestart!");                
                break;
            case "ready":
            break;
        }
    }

    private void viewRoomInfo(Room roomCurrent) {
        RoomVariable roomVariable = roomCurrent.GetVariable(ConstantData.ROOM_VARIABLE_MONEY);
        // The money room variable is cast to int, so it must hold an integer value.
        int money = (int)roomVariable.Value;
        Text textRoomType = GameObject.Find("tx_room_type").GetComponent<Text>();
        textRoomType.text = "Cược : " + money;
        int idRoom = roomCurrent.Id;
        Text tx_room_id = GameObject.Find("tx_room_id").GetComponent<Text>();
        tx_room_id.text = "Bàn : " + idRoom;

        changeNotiRoom(roomCurrent);
    }

    private void changeNotiRoom(Room roomCurrent) {
        Text tx_noti = GameObject.Find("tx_noti").GetComponent<Text>();
        string roomState = (string)roomCurrent.GetVariable(ConstantData.ROOM_VARIABLE_GAMESTATE).Value;
        // The notice shows only while the room waits for more players; any other state clears it.
        if(roomState == ConstantData.GAMESTATE_WAIT_USER) {
            tx_noti.text = "Xin đợi người khác vào chơi!";
        } else {
            tx_noti.text = string.Empty;
        }
    }

    private void viewUserOndeck(Room roomCurrent) {
		List<User> userList = roomCurrent.PlayerList;
        // Users are keyed by their position in the player list, and indexMe records where the
        // local player sits.
        Dictionary<int, User> dicUser = new Dictionary<int, User>();
        int indexMe = 0;
        for (int i = 0; i < userList.Count; i++) {
			User sfsUser = userList[i];
            
            if(sfsUser.IsItMe) {
                userController.viewUserInfo(sfsUser);    
                indexMe = i;    
                dicUser.Add(i, sfsUser);        
            } else {
                dicUser.Add(i, sfsUser);   
            }            
		}

        // Walks the positions starting just after the local player and wrapping once, so other
        // players reach addPlayer in list order around the table. With four users and the local
        // player at 2, the order is 3, 0, 1, then 2, which is skipped. One subtraction is enough
        // because indexMe + 1 + i is at most twice the count minus one.
        for (int i = 0; i < dicUser.Keys.Count; i++) {            
           int indexNext = indexMe + 1 + i;
           if(indexNext >= userList.Count) {
               indexNext -= userList.Count;
           } 
           if(!dicUser[indexNext].IsItMe) {
                    gameManager.addPlayer(dicUser[indexNext]);
            }
        }
        
    }
    
}
