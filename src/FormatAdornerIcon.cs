/*
 * Sets its Text component once at start to two fixed private-use Unicode characters separated by a
 * space.
 */
using ZenvaRio;
using Managers;
using Model;
using UnityEngine;
using UnityEngine.UI;

public class FormatAdornerIcon : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Text>().text = "\uF037 \uF038";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
