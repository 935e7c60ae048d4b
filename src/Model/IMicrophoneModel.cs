/*
 * Microphone model holding volume, recorded-clip begin and end times and recording length; volume
 * is derived from a sample buffer or from one value.
 */
using UnityEngine;

using Utils;

namespace Model
{
    /// <summary>
    ///  Interface for a microphone model
    /// </summary>
    public interface IMicrophoneModel 
    {
        int Volume{ get; set;}

        float RecordedClipBeginTime{ get; set;}

        float RecordedClipEndTime{ get; set;}

        int UserRecordingLength{ get; set;}

        void CalculateVolumeFromSamples(float[] samples);

        void CalculateVolumeFromValue( float volumeValue);
    }
}
