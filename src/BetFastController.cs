/*
 * Holds per-round betting state: a list of BettingInfoEntity records and four counters, each
 * exposed through a plain read/write property. The class itself only initialises and zeroes these
 * values, so any other change to them comes through the properties from outside the class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BetFastController : MonoBehaviour
{



    private List<BettingInfoEntity> listBettingInfo;
    /// <summary>
    /// document ref control
    /// </summary>
    private int countMaxDouble;
    /// <summary>
    /// document ref control
    /// </summary>
    private int countBet;
    /// <summary>
    /// document ref control
    /// </summary>
    private int countRebet;
    /// <summary>
    /// document ref control
    /// </summary>
    private int countAllIn;


    public List<BettingInfoEntity> ListBettingInfo
    {
        get
        {
            return listBettingInfo;
        }

        set
        {
            listBettingInfo = value;
        }
    }

    public int CountMaxDouble
    {
        get
        {
            return countMaxDouble;
        }

        set
        {
            countMaxDouble = value;
        }
    }

    public int CountBet
    {
        get
        {
            return countBet;
        }

        set
        {
            countBet = value;
        }
    }

    public int CountRebet
    {
        get
        {
            return countRebet;
        }

        set
        {
            countRebet = value;
        }
    }

    public int CountAllIn
    {
        get
        {
            return countAllIn;
        }

        set
        {
            countAllIn = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Only the list and countMaxDouble are set here; the other counters start at the int
        // default of 0.
        this.listBettingInfo = new List<BettingInfoEntity>();
        this.countMaxDouble = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Zeroes all four counters but keeps listBettingInfo and its entries, so the list has to be
    /// cleared or replaced separately. Unity also calls a method named Reset in the editor when the
    /// component is added or reset.
    /// </summary>
    public void Reset()
    {
        this.countAllIn = 0;
        this.countRebet = 0;
        this.countMaxDouble = 0;
        this.countBet = 0;
    }
}
