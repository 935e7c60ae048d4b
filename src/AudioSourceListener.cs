using System;
using UnityEngine;

/// <summary>
/// Audio source listener.
/// </summary>
public class AudioSourceListener : MonoBehaviour
{
    /// <summary>
    /// This function is called when the class is being initialized.
    /// </summary>
    private void Awake()
    {
        this.AddListeners();
    }

    /// <summary>
    /// This method will be called when the execution of the program is stopped. 
    /// </summary>
    /// <param name="sender">Message sender.</param>
    /// <param name="args">Event arguments.</param>
    private void ExecutionWasStopped(object sender, EventArgs args)
    {
        AudioSource audioSource = this.GetComponent<AudioSource>();
        if (audioSource)
        {
            audioSource.volume = 0;
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// This function is called when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Messaging.NotificationCenter.Instance.ExecutionWasStopped -= this.ExecutionWasStopped;
    }

    /// <summary>
    /// This method will subscribe this class's method with execution messages. 
    /// </summary>
    private void AddListeners()
    {
        Messaging.NotificationCenter.Instance.ExecutionWasStopped += this.ExecutionWasStopped;
    }
}
