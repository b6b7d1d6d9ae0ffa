/*
 * Plays one-shot sound effects and looping background music that fades in, using two AudioSources,
 * and keeps both volumes in PlayerPrefs. Awake publishes the singleton Instance and loads the
 * saved volumes, so callers must wait until that Awake has run. Each setter takes a 0–1 slider
 * value, scales it by maxMusicVolume and saves the scaled result. The music setter also updates
 * _musicVolume, which is the level that FadeIn ramps toward.
 */
using System.Collections;
using UnityEngine;

namespace Manager
{
    /// <summary>
    /// 声音管理：音效、背景音乐和它们的音量
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public enum SoundType
        {
            Button,
        }

        public static SoundManager Instance;

        [Header("音效播放源")]
        public AudioSource soundSource;

        [Header("音乐播放源")]
        public AudioSource musicSource;

        [Header("按钮音效")]
        public AudioClip buttonClip;

        [Header("背景音乐")]
        public AudioClip background;

        [Header("最大音量")]
        public float maxMusicVolume = 1f;

        private const string SoundVolumeKey = "SOUND_VOLUME_KEY";
        private const string MusicVolumeKey = "MUSIC_VOLUME_KEY";

        /// <summary>
        /// The music volume a fade-in ends at.
        /// </summary>
        private float _musicVolume;

        private void Awake()
        {
            Instance = this;

            // Kept volumes already include maxMusicVolume; without one, full volume.
            soundSource.volume = PlayerPrefs.HasKey(SoundVolumeKey)
                ? PlayerPrefs.GetFloat(SoundVolumeKey)
                : maxMusicVolume;
            _musicVolume = PlayerPrefs.HasKey(MusicVolumeKey)
                ? PlayerPrefs.GetFloat(MusicVolumeKey)
                : maxMusicVolume;
            musicSource.volume = _musicVolume;
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        public void PlaySound(SoundType type)
        {
            AudioClip clip = null;
            switch (type)
            {
                case SoundType.Button:
                    clip = buttonClip;
                    break;
            }

            soundSource.PlayOneShot(clip);
        }

        /// <summary>
        /// 循环播放音乐，在fadeSeconds秒内淡入
        /// </summary>
        public void PlayMusic(AudioClip clip, float fadeSeconds)
        {
            // This stops a fade left over from an earlier call, so two FadeIn loops never write
            // the volume at once. It also stops any other coroutine running on this behaviour.
            StopAllCoroutines();
            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.volume = 0;
            musicSource.Play();
            StartCoroutine(FadeIn(fadeSeconds));
        }

        private IEnumerator FadeIn(float fadeSeconds)
        {
            float time = 0;
            // If fadeSeconds is zero or negative the loop never runs, and the volume jumps
            // straight to the target.
            while (time < fadeSeconds)
            {
                time += Time.deltaTime;
                // Example: with _musicVolume 0.8 and fadeSeconds 2, after 0.5 s the volume is 0.8
                // × 0.25 = 0.2. Min stops the last frame from overshooting when time passes
                // fadeSeconds.
                musicSource.volume = _musicVolume * Mathf.Min(time / fadeSeconds, 1f);
                yield return null;
            }

            // After the loop the volume is set to the exact target, so the fade always ends at
            // _musicVolume.
            musicSource.volume = _musicVolume;
        }

        /// <summary>
        /// 设置音效音量（滑动条的0–1）
        /// </summary>
        public void SetSoundVolume(float value)
        {
            // Example: slider 0.5 with maxMusicVolume 0.8 gives 0.4. That scaled value is what
            // gets saved, so Awake can apply a saved value unchanged.
            soundSource.volume = value * maxMusicVolume;
            PlayerPrefs.SetFloat(SoundVolumeKey, soundSource.volume);
        }

        /// <summary>
        /// 设置音乐音量（滑动条的0–1）
        /// </summary>
        public void SetMusicVolume(float value)
        {
            // If a fade is still running, its next frame already ramps toward this new target.
            _musicVolume = value * maxMusicVolume;
            musicSource.volume = _musicVolume;
            PlayerPrefs.SetFloat(MusicVolumeKey, _musicVolume);
        }
    }
}
