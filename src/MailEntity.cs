/*
 * Builds a mail record from an ISFSObject. safeId, fromUser and time are always read. note and
 * money are read only when their keys exist, so otherwise they stay null and 0.
 */
using System;

[Serializable]
public class MailEntity
{
    public int safeId;
    public string fromUser;
    public string time;
    public string note;
    public double money;

    public static MailEntity Create(Sfs2X.Entities.Data.ISFSObject obj)
    {
        MailEntity entity = new MailEntity();

        entity.safeId = obj.GetInt("safeId");
        entity.fromUser = obj.GetUtfString("fromUser");
        entity.time = obj.GetUtfString("time");
        if (obj.ContainsKey("note"))
        {
            entity.note = obj.GetUtfString("note");
        }
        if (obj.ContainsKey("money"))
        {
            entity.money = obj.GetDouble("money");
        }

        return entity;
    }
}
