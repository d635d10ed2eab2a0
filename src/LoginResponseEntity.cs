/*
 * Serializable login reply shape made of an error code, a message and a raw data string.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginResponseEntity
{
    public int errorCode;
    public string msg;
    public string data;
}
