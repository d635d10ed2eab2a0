/*
 * Keys of the user variables the server sets on each user and of the getProfiler reply. Each is
 * named after the UserProfileEntity field it fills; the six that ConstantData also names
 * (USER_VARIABLE_USERID, _AVATAR, _AVATARTYPE, _VIP, _FULLNAME, _MONEY) have the same value here.
 */
public static class UserDef
{
    public const string USER_ID_VARIABLE = "userId";
    public const string USER_AVATAR_VARIABLE = "avatar";
    public const string USER_AVATAR_TYPE_VARIABLE = "avatarType";
    public const string USER_VIP_VARIABLE = "vip";
    public const string USER_IS_FREE_UPDATE_NAME_VARIABLE = "isFreeUpdateName";
    public const string USER_FULL_NAME_VARIABLE = "fullName";
    public const string USER_MONEY_VARIABLE = "money";
    public const string USER_VIP_POINT_VARIABLE = "vipPoint";
    public const string USER_NEXT_POINT_VARIABLE = "nextPoint";
    public const string USER_REWARDS_NUMBER_VARIABLE = "rewardsNumber";
    public const string USER_INBOX_NUMBER_VARIABLE = "inboxNumber";
    public const string USER_INBOX_LAST_LOGIN_DAY = "lastLoginDay";
    public const string USER_INBOX_LAST_PAY_DAY = "lastPayDay";
    public const string USER_INBOX_USERNAME = "userName";
    public const string USER_INBOX_AMOUNT_PAY = "amountPay";
    public const string USER_COUNTRY_CODE = "countryCode";
    public const string USER_VAP = "vAP";
    public const string USER_IS_MAU = "isMau";
}
