/*
 * Error codes of the SmartFox login reply: its err_code is 0 when the login succeeded, as in every
 * other reply the client reads.
 */
public static class GeneralErrorConstant
{
    public const int LOGIN_SUCCESS = 0;
}
