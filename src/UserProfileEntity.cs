/*
 * Serializable player profile. Ids and strings start at sentinel or empty values, and money, VIP,
 * payment and counters default to zero.
 */
using System;

[Serializable]
public class UserProfileEntity
{
    /// <summary>
    /// -1 marks a profile whose id has not been filled.
    /// </summary>
    public int userId = -1;
    public string avatar = string.Empty;
    public string fullName = string.Empty;
    public string sdkId = string.Empty;
    public string lastLoginDay = string.Empty;
    public string lastPayDay = string.Empty;

    public double money;
    public int vip;
    public int avatarType;
    public string userName = string.Empty;
    public bool isFreeUpdateName;
    public long vipPoint;
    public long nextPoint;
    public int rewardsNumber;
    public int inboxNumber;
    public string countryCode = string.Empty;
    /// <summary>
    /// Defaults to 10 unless the deserialised data overrides it.
    /// </summary>
    public int vAP = 10;
    public long amountPay;
    public bool isMau;
}
