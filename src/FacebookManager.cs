/*
 * An empty MonoBehaviour component; it imports the Facebook Unity SDK but declares no members.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
}
