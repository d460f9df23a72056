using UnityEngine;

using System.Collections;

namespace XChange
{
    /// <summary>
    /// Ensures the AudioSource that Awake fetches exists.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundData : MonoBehaviour
    {
        [HideInInspector]
        public AudioSource _audio;
        /// <summary>
        /// 强制重播
        /// </summary>
        public bool isForceReplay;
        
        /// <summary>
        /// 循环
        /// </summary>
        public bool isLoop;
        /// <summary>
        /// 可以切换
        /// </summary>
        public bool isChange = true;
        /// <summary>
        /// 音量
        /// </summary>
        public float volume = 1;
        /// <summary>
        /// Play(ulong) reads this as samples at 44.1 kHz; PlayDelayed reads it as seconds.
        /// </summary>
        public ulong delay;

        public delegate void AudioCallBack();
        private AudioCallBack AudioCallback;
        private Coroutine callbackRoutine;
        public AudioSource GetAudio()
        {
            return _audio;
        }

        public bool IsPlaying
        {
            get { return _audio != null && _audio.isPlaying; }
        }

        public bool IsPause { get; set; }

        void Awake()
        {
            this._audio = gameObject.GetComponent<AudioSource>();
        }

        /// <summary>
        /// 灭亡
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// 声音类型
        /// </summary>
        public SoundLengthType Sound { get; set; }
        /// <summary>
        /// 是否静音
        /// </summary>
        public bool Mute { get { return _audio.mute; } set { _audio.mute = value; } }
        /// <summary>
        /// 音量
        /// </summary>
        public float Volume { get { return _audio.volume; } set { _audio.volume = value; } }
        /// <summary>
        /// 播放
        /// </summary>
        public void PlayClipData(AudioCallBack callback = null)
        {
            StopCallBackIEnumerator();
            _audio.Play(delay);
            AudioCallback = callback;
            // The callback fires when the clip ends: its delay in samples, then clip.length seconds.
            if (callback != null)
            {
                callbackRoutine = StartCoroutine(DelayedCallBack(delay / 44100f + _audio.clip.length));
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void ResumeData(AudioCallBack callback = null)
        {
            StopCallBackIEnumerator();
            _audio.PlayDelayed((float)delay);
            AudioCallback = callback;
            if (callback != null)
            {
                // RChangeBGM runs only when a callback is given. The coroutine below always
                // starts, and with no callback it ends doing nothing.
                RChangeBGM();
            }
            callbackRoutine = StartCoroutine(DelayedCallBack(delay + _audio.clip.length));
        }

        public async void RChangeBGM()
        {
            _audio.PlayDelayed((float)delay);
            // The clip is swapped only when isChange is set. Being async void, the caller cannot
            // await this or observe its exceptions.
            if (isChange)
            {
                _audio.clip = await SoundService.sharedInstance.ChangeBGM();
            }
            // Restarts playback, after its delay, after a possible clip swap.
            _audio.PlayDelayed((float)delay);
        }

        /// <summary>
        /// 调用延时方法
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private IEnumerator DelayedCallBack(float time)
        {
            yield return new WaitForSeconds(time);
            if (AudioCallback != null)
            {
                AudioCallback();
            }
        }
        /// <summary>
        /// 停止调用延时方法
        /// </summary>
        public void StopCallBackIEnumerator()
        {
            // callbackRoutine is null until a coroutine has been started.
            if (callbackRoutine != null)
            {
                // Cleared first so a stopped wait can never invoke the old callback.
                AudioCallback = null;
                StopCoroutine(callbackRoutine);
            }
        }
    }
}
