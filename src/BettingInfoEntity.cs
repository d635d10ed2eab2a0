/*
 * Plain record of one bet: door, amount, count and user id. It is filled either field by field or
 * from a SmartFox SFSObject.
 */
using Sfs2X.Entities.Data;

public class BettingInfoEntity
{
    public int door;
    public long money;
    public int count;
    public int userId;

    public BettingInfoEntity()
    {

    }
    public BettingInfoEntity(SFSObject sfsBetting)
    {

        // Reads the keys "door", "money", "count" and "userId"; money is read as a long and the
        // others as ints.
        this.door = sfsBetting.GetInt("door");
        this.money = sfsBetting.GetLong("money");
        this.count = sfsBetting.GetInt("count");
        this.userId = sfsBetting.GetInt("userId");
    }

}
