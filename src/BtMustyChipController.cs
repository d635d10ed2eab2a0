using UnityEngine;

public class BtMustyChipController : MonoBehaviour
{
    public int indexMusty;
    public long moneyMusty=100;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
