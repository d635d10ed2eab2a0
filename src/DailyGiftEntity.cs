/*
 * Value record for one day's gift, holding the day number, base chips, bonus chips and the isRecv
 * flag, all set only through the constructor.
 */
using UnityEngine;

public class DailyGiftEntity
{
    public int numDay;
    public int chip;
    public int chipBonus;
    public bool isRecv;

    public DailyGiftEntity(int numDay, int chip, int chipBonus, bool isRecv)
    {
        this.numDay = numDay;
        this.chip = chip;
        this.chipBonus = chipBonus;
        this.isRecv = isRecv;
    }
}
