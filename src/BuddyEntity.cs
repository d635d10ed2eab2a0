/*
 * Builds a buddy record from one of two sources: a raw ISFSObject or a SmartFox Buddy. Each path
 * fills the same fields, and both always set buddyType to Friend.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

public class BuddyEntity
{
    public int userId;
    public string fullName;
    public string avatar;
    public int avatarType;
    public string accountName;
    public BuddyType buddyType;
    public bool isOnline;

    public static BuddyEntity Create(ISFSObject obj)
    {
        BuddyEntity entity = new BuddyEntity();
        // A null object still yields an instance, with userId -1 as the marker and every other
        // field left at its default.
        if (obj != null)
        {
            entity.userId = obj.GetInt("userId");
            entity.fullName = obj.GetUtfString("fullName");
            entity.avatar = obj.GetUtfString("avatar");
            entity.avatarType = obj.GetInt("avatarType");
            entity.accountName = obj.GetUtfString("accountName");
            // The ISFSObject path carries no presence data, so the entry is always marked offline
            // here.
            entity.buddyType = BuddyType.Friend;
            entity.isOnline = false;
        }
        else
        {
            entity.userId = -1;
        }

        return entity;
    }

    public static BuddyEntity Create(Buddy buddy)
    {
        BuddyEntity entity = new BuddyEntity();

        if (buddy != null)
        {
            // When the buddy carries a $userId variable, the profile comes from its buddy
            // variables. Otherwise the code falls back to the Buddy's own Id and Name, with an
            // empty avatar and avatarType 0.
            if (buddy.ContainsVariable("$userId"))
            {
                entity.userId = buddy.GetVariable("$userId").GetIntValue();
                entity.fullName = buddy.GetVariable("$fullName").GetStringValue();
                entity.avatar = buddy.GetVariable("$avatar").GetStringValue();
                entity.avatarType = buddy.GetVariable("$avatarType").GetIntValue();
            }
            else
            {
                entity.userId = buddy.Id;
                entity.fullName = buddy.Name;
                entity.avatar = string.Empty;
                entity.avatarType = 0;
            }
            
            // accountName takes buddy.Name in both branches, even when fullName came from the
            // variables.
            entity.accountName = buddy.Name;
            entity.buddyType = BuddyType.Friend;
            entity.isOnline = buddy.IsOnline;
        }

        return entity;
    }

    public enum BuddyType
    {
        Friend,
        Guest
    }

}
