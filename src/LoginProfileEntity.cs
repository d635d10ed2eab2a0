/*
 * Serializable bag of string fields for a login session and profile, including expiry, session,
 * device id and timestamp.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginProfileEntity
{
    public string expired;
    public string session;
    public string name;
    public string avatar;
    public string userId;
    public string email;
    public string device_id;
    public string time_stamp;
}
