/*
 * Holds maintenance state in static fields shared by the whole process: a flag and a countdown.
 * Both start at false and zero, and are set and read without checks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MaintenanceConstant
{

    private static bool isMaintenance;

    public static bool IsMaintenance {
        get {
            return isMaintenance;
        }
        set {
            isMaintenance = value;
        }
    }


    private static long timeCountDown;

    public static long TimeCountDown {
        get {
            return timeCountDown;
        }
        set {
            timeCountDown = value;
        }
    }

}
