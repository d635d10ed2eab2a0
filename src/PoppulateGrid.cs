using UnityEngine;

public class PoppulateGrid : MonoBehaviour
{

    public GameObject prefab;
    public int numberToCreate;

    // Use this for initialization
    void Start()
    {
        Populate();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Populate()
    {
        for (int i = 0; i < numberToCreate; i++)
        {
            Instantiate(prefab, transform);
        }
    }
}
