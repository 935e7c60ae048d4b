/*
 * Publishes the most recently started instance through the static Instance field.
 */
using UnityEngine;
using UnityEngine.UI;
using Managers;

public class DeletionCanvas : MonoBehaviour
{
    public static DeletionCanvas Instance;

	void Start()
	{
	    Instance = this;
	}
}
