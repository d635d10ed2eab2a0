/*
 * err_code values of the room-join extension replies (autoJR, autoJRWithTableBet), compared as ints.
 * 0 is success in every reply. 20 is "not enough money": the autoJR reply's code that
 * LobbySceneController.AutoJoinRoom and GameLobbyController.OnExtAutoJoinRoom answer with the
 * not-enough-money prompt (joinRoom uses 19 for the same, but ListRoomManager never sends joinRoom).
 */
public enum ERROR_CODE
{
    ERROR_CODE_OK = 0,
    ERROR_CODE_NOT_ENOUGH_MONEY = 20
}
