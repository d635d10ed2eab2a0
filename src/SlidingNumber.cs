/*
 * Animated number label (the pot of 9K, the bank of Shan and Samgong): SetNumber sets the target
 * and AddToNumber adds to it; each frame the shown value moves towards the target so that it gets
 * there in slideTime seconds, and is written, in the money format of TextUtils, into the Text on
 * the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SlidingNumber : MonoBehaviour
{
    public float slideTime = 0.5f;

    private Text text;
    private double number;
    private double shownNumber;
    private double speed;

    void Awake()
    {
        text = GetComponent<Text>();
        viewNumber();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (shownNumber != number)
        {
            double step = speed * Time.deltaTime;
            if (speed <= 0 || Math.Abs(number - shownNumber) <= step)
            {
                shownNumber = number;
            }
            else
            {
                shownNumber += Math.Sign(number - shownNumber) * step;
            }
            viewNumber();
        }
    }

    public void SetNumber(double value)
    {
        number = value;
        // The speed is fixed per change, so a small and a large change both take slideTime.
        if (slideTime > 0)
        {
            speed = Math.Abs(number - shownNumber) / slideTime;
        }
        else
        {
            speed = 0;
        }
    }

    public void AddToNumber(long value)
    {
        SetNumber(number + value);
    }

    private void viewNumber()
    {
        if (text != null)
        {
            text.text = TextUtils.FormatMoney((long)Math.Round(shownNumber));
        }
    }
}
