/*
 * Plays numbered sound clips loaded from Resources under Sounds/, plus the user's recorded clip
 * under a special name. GetAudioClipFromString validates and caches clips, and PlaySound returns
 * the temporary AudioSource that played the clip, tagged with an AudioSourceListener.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Managers
{
    public class AudioManager : Manager, IAudioManager
    {
        /// <summary>
        /// Keyed by validated name. Null results are cached as well, so a missing resource is never
        /// reloaded, and all invalid inputs share one entry.
        /// </summary>
        Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

        public override void Initialize()
        {
        }

        /// <summary>
        /// Accepts only integers 1 to 21 and returns the input unchanged: "7" gives "7", "07" gives
        /// "07" (path Sounds/07), while "abc" or "22" log a warning and give string.Empty.
        /// </summary>
        private string ValidateSoundName(string sound)
        {
            int soundInt;
            if (!int.TryParse(sound, out soundInt))
            {
                Debug.LogWarning(string.Format("Trying to play sound {0}, but input string was not a number", sound));
                return string.Empty;
            }
            else if (soundInt < 1 || soundInt > 21)
            {
                Debug.LogWarning(string.Format("Trying to play sound {0}, but input number was not between 1 and 21",  soundInt));
                return string.Empty;
            }

            string validatedSoundName = sound;
            return validatedSoundName;
        }

        /// <summary>
        /// PlayClipAtPoint creates its own temporary AudioSource, so this scans all sources for one
        /// playing this clip without an AudioSourceListener, tags it and returns it. Returns null
        /// if the clip is missing or no such source is found.
        /// </summary>
        public AudioSource PlaySound(string sound)
        {
            AudioClip clip = GetAudioClipFromString(sound);
            if (clip == null)
            {
                Debug.LogWarning(string.Format("Trying to play sound {0}, but could not find audio clip", sound));
                return null;
            }
            AudioSource.PlayClipAtPoint(clip, new Vector3(0, 0, 0));
            AudioSource[] sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
            foreach (AudioSource source in sources)
            {
                if (source.isPlaying && source.clip == clip && source.GetComponent<AudioSourceListener>() == null)
                {
                    source.gameObject.AddComponent<AudioSourceListener>();
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Clip length in seconds, or 0 when no clip is found.
        /// </summary>
        public float GetSoundLength(string sound)
        {
            AudioClip clip = GetAudioClipFromString(sound);
            if (clip != null)
            {
                return clip.length;
            }
            return 0;
        }

        AudioClip GetAudioClipFromString(string sound)
        {
            // Special case: Recorded Audio
            if (sound == UI.Consts.UserRecordedSoundName)
            {
                // The recorded clip bypasses validation and the cache, so each call asks the
                // microphone controller for its current cropped clip.
                return UI.MicrophoneController.Instance.GetUserRecordedClipCroppedForPlayback();
            }
 
            string soundName = ValidateSoundName(sound);

            if (!loadedClips.ContainsKey(soundName))
            {
                loadedClips.Add(soundName, Resources.Load<AudioClip>(string.Format("Sounds/{0}", soundName)));
            }

            return loadedClips[soundName];
        }
    }
}
