/*
 * Builds a leaderboard entry from an ISFSObject, copying avatarType and avatar and reading the
 * fullName key into playerName and money as a long.
 */
using System;

[Serializable]
public class TopVipEntity
{
    public string playerName;
    public long money;
    public string avatar;
    public int avatarType;

    public static TopVipEntity Create(Sfs2X.Entities.Data.ISFSObject obj)
    {
        TopVipEntity entity = new TopVipEntity();

        entity.avatarType = obj.GetInt("avatarType");
        entity.avatar = obj.GetUtfString("avatar");
        entity.playerName = obj.GetUtfString("fullName");
        entity.money = obj.GetLong("money");

        return entity;
    }
}
