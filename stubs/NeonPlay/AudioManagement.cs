// Stand-in for the NeonPlay framework's audio, written from the game's calls. There is no sound
// device, so playing a clip only logs it.
using System.Globalization;
using UnityEngine;

namespace NeonPlay.AudioManagement
{
    /// <summary>
    /// What to play. The stand-in has no pitch, looping or 3D sound, so it keeps only the name and
    /// the volume.
    /// </summary>
    public class AudioClipProperties
    {
        internal readonly string clipName;
        public float spatialBlend;
        public float volume = 1f;

        public AudioClipProperties(string clipName, float pitch, bool loop)
        {
            this.clipName = clipName;
        }
    }

    /// <summary>
    /// Asks the audio manager to play a clip. Source and delay are not used: the clip plays at
    /// once.
    /// </summary>
    public class NotificationPlayAudioClip
    {
        internal readonly AudioClipProperties properties;

        public NotificationPlayAudioClip(AudioClipProperties properties, GameObject source, float delay)
        {
            this.properties = properties;
        }
    }

    /// <summary>
    /// Plays the clips named by NotificationPlayAudioClip, logged as e.g.
    /// "sound sfx_explosion_1 (volume 1)". It only receives them once acquired through Initialiser.
    /// </summary>
    public class AudioManager : INotificationReceiver
    {
        void INotificationReceiver.Receive(object notification)
        {
            if (notification is NotificationPlayAudioClip play)
            {
                string volume = play.properties.volume.ToString(CultureInfo.InvariantCulture);
                Engine.Log("sound " + play.properties.clipName + " (volume " + volume + ")");
            }
        }
    }
}
