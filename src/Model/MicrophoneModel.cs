/*
 * Keeps the microphone volume as a rolling average of the last three levels. Each level comes from
 * the peak sample amplitude converted to decibels. The model also holds the begin and end trim
 * times of the user's recording.
 */
using System.Collections.Generic;
using UI;

namespace Model
{
	public class MicrophoneModel : IMicrophoneModel
	{
        private Queue<int> volumeMeasures = new Queue<int>();

		public MicrophoneModel () {
		}

        int IMicrophoneModel.UserRecordingLength
        {
            get 
            {
                return Consts.UserRecordingLength;
            }
            // Writes are discarded; the length always comes from Consts.UserRecordingLength.
            set {}
        }

        float IMicrophoneModel.RecordedClipBeginTime { get; set; }

        private float recordedClipEndTime = Consts.UserRecordingLength;
        float IMicrophoneModel.RecordedClipEndTime
        {
            get { return recordedClipEndTime; }
            set { recordedClipEndTime = value; }
        }

		void IMicrophoneModel.CalculateVolumeFromSamples (float[] samples) 
		{
            float maxValue = float.MinValue;
            for (int i=0; i < samples.Length; i++){ 
                float sampleValue = System.Math.Abs(samples[i]);
                if (sampleValue > maxValue)
                    maxValue = sampleValue;
            }
            // calculate dB using this formula: 20 * log10 (value1/value2)
            double decibellMeasure = 20 * System.Math.Log10(maxValue);
            this.Volume = Consts.SoundLevel(decibellMeasure);
		}

        void IMicrophoneModel.CalculateVolumeFromValue( float volumeValue) 
        {
            // calculate dB using this formula: 20 * log10 (value1/value2)
            double decibellMeasure = 20 * System.Math.Log10(volumeValue);
            this.Volume = Consts.SoundLevel(decibellMeasure);
        }

        public int Volume 
        { 
            get {
                float average = 0; 
                foreach (int measure in volumeMeasures) {
                    average += measure/(float)volumeMeasures.Count;
                }
                return (int)average;
            }
            set {
                // Once three values are held, each new one drops the oldest first, so the queue
                // never exceeds three; the getter then averages them, e.g. 4, 5 and 9 give 6, and
                // an empty queue gives 0.
                if (volumeMeasures.Count > 2.5f) 
                    volumeMeasures.Dequeue();
                volumeMeasures.Enqueue(value);
            }

        }
	}
}
