/*
 * Plays and tracks game audio through one shared instance. Named sound prefabs are loaded from
 * Resources, cached in the static abSounds map, registered by name in m_clips and by kind in
 * _allClips, and then played through PlayMusic. Volume and mute setters walk those registries and
 * save their values to PlayerPrefs, and the constructor reads them back, so the settings last from
 * one run to the next. A separate path loads bare AudioClips into ac_clips and plays them as
 * one-shots on the Fight source. PreloadSound picks and caches a background track that the next
 * ChangeBGM call then returns.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
namespace XChange
{
    public class SoundService
    {
        /// <summary>
        /// The single shared instance. Its constructor runs once, the first time the type is used,
        /// and creates the SoundDatas root and the Fight source.
        /// </summary>
        public static readonly SoundService sharedInstance = new SoundService();
        /// <summary>
        /// Static cache of instantiated sound prefabs, keyed by the name passed to LoadSound. Only
        /// Stop removes entries from it.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, SoundData> abSounds = new System.Collections.Generic.Dictionary<string, SoundData>();

        /// <summary>
        /// 背景板音量
        /// </summary>
        float _soundVolume = 1;
        /// <summary>
        /// 音效
        /// </summary>
        float _soundEffectsVolume = .5f;
        /// <summary>
        /// BGM
        /// </summary>
        float _soundMusicBGMVolume = .5f;
        /// <summary>
        /// Raw AudioClips loaded from Sound/Cilp/, keyed by clip name such as a SoundType name or
        /// BGM_3. LoadClip, PlayCilp1 and ChangeBGM share it, and nothing here ever empties it.
        /// </summary>
        System.Collections.Generic.Dictionary<string, AudioClip> ac_clips;
        /// <summary>
        /// Holds every registered SoundData by name. AddClip keeps it in step with _allClips, so
        /// each entry here also sits in the kind map it was added with.
        /// </summary>
        System.Collections.Generic.Dictionary<string, SoundData> m_clips;

        /// <summary>
        /// Registered SoundData split into Music and Sound, so each volume or mute setter reaches
        /// only its own kind.
        /// </summary>
        private System.Collections.Generic.Dictionary<SoundLengthType, System.Collections.Generic.Dictionary<string, SoundData>> _allClips;


        Transform root;
        bool _musicMute, _soundMute;
        /// <summary>
        /// Source taken from the Sound/Fight prefab. Every one-shot from PlayCilp and PlayCilp1
        /// plays on it, and StopCilp stops it.
        /// </summary>
        AudioSource FightaudioSource;
        AudioSource BGMaudioSourece;
        /// <summary>
        /// Counts PlayCilp calls since the last throttle reset.
        /// </summary>
        public int PlayCount = 0;
        int _defaultId = -1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SoundService()
        {
            ac_clips = new System.Collections.Generic.Dictionary<string, AudioClip>();
            m_clips = new System.Collections.Generic.Dictionary<string, SoundData>();
            // The kind maps must exist before the volume setters below run, because those setters
            // index _allClips.
            _allClips = new System.Collections.Generic.Dictionary<SoundLengthType, System.Collections.Generic.Dictionary<string, SoundData>> {
            {SoundLengthType.Music,new System.Collections.Generic.Dictionary<string, SoundData>()},
            {SoundLengthType.Sound,new System.Collections.Generic.Dictionary<string, SoundData>()},
            };

            isPlay = true;
            // The mute flags go straight into the fields, so no PlayerPrefs write happens for them
            // here.
            _musicMute = PlayerPrefs.GetInt("MusicMute", 0) == 1;
            _soundMute = PlayerPrefs.GetInt("SoundMute", 0) == 1;
            root = new GameObject("SoundDatas").transform;
            UnityEngine.Object.DontDestroyOnLoad(root.gameObject);
            //初始化背景音乐
            if (PlayerPrefs.HasKey("SoundMusic"))
            {
                // Assigned through the setter, which clamps the value to 0..1, updates the Music
                // entries (there are none yet) and writes the value back.
                SoundMusicBGMVolume = PlayerPrefs.GetFloat("SoundMusic");
            }
            if (PlayerPrefs.HasKey("SoundEffect"))
            {
                SoundEffectsVolume = PlayerPrefs.GetFloat("SoundEffect");
            }

            // The Fight prefab is registered after the volume setters have run, so its SoundData
            // keeps its prefab volume. Only its mute flag is synced, in the next step.
            var fightsource_object = GameObject.Instantiate(Resources.Load("Sound/Fight") as GameObject, root);
            FightaudioSource = fightsource_object.GetComponent<AudioSource>();
            AddClip("Fight", fightsource_object.GetComponent<SoundData>(), SoundLengthType.Sound);
            fightsource_object.GetComponent<SoundData>().Mute = SoundMute;
        }


        /// <summary>
        /// 背景版音量
        /// </summary>
        public float SoundVolume
        {
            get { return _soundVolume; }
            set
            {
                // Clamped, so 1.4 becomes 1 and -0.2 becomes 0. Each registered entry's Volume
                // then becomes this master value times that entry's own volume field. Unlike the
                // other setters, this one does not save to PlayerPrefs.
                _soundVolume = Mathf.Clamp(value, 0, 1);
                foreach (SoundData data in m_clips.Values)
                {
                    data.Volume = _soundVolume * data.volume;
                }
            }
        }

        /// <summary>
        /// 音效
        /// </summary>
        public float SoundEffectsVolume
        {
            get { return _soundEffectsVolume; }
            set
            {
                _soundEffectsVolume = Mathf.Clamp(value, 0, 1);
                // Sets the Volume of every Sound-kind entry to the raw effects level, without the
                // master SoundVolume factor that PlayClip applies.
                foreach (SoundData data in _allClips[SoundLengthType.Sound].Values)
                {
                    data.Volume = _soundEffectsVolume;
                }
                PlayerPrefs.SetFloat("SoundEffect", _soundEffectsVolume);
            }
        }

        /// <summary>
        /// BGM
        /// </summary>
        public float SoundMusicBGMVolume
        {
            get { return _soundMusicBGMVolume; }
            set
            {
                _soundMusicBGMVolume = Mathf.Clamp(value, 0, 1);
                foreach (SoundData data in _allClips[SoundLengthType.Music].Values)
                {
                    data.Volume = _soundMusicBGMVolume;
                }
                PlayerPrefs.SetFloat("SoundMusic", _soundMusicBGMVolume);
            }
        }

        /// <summary>
        /// 音乐静音
        /// </summary>
        public bool MusicMute
        {
            get { return _musicMute; }
            set
            {
                _musicMute = value;
                // Applies the flag to Music entries only; Sound entries follow SoundMute.
                foreach (SoundData data in _allClips[SoundLengthType.Music].Values)
                {
                    data.Mute = _musicMute;
                }
                PlayerPrefs.SetInt("MusicMute", (value ? 1 : 0));
            }
        }

        /// <summary>
        /// 音效静音
        /// </summary>
        public bool SoundMute
        {
            get { return _soundMute; }
            set
            {
                _soundMute = value;
                foreach (SoundData data in _allClips[SoundLengthType.Sound].Values)
                {
                    data.Mute = _soundMute;
                }
                PlayerPrefs.SetInt("SoundMute", (value ? 1 : 0));
            }
        }

        #region 函数
        /// <summary>
        /// 获取SoundData
        /// </summary>
        /// <param name="clipName"></param>
        /// <returns></returns>
        private SoundData GetAudioSource(string clipName)
        {
            // Returns null for an unknown name, which Stop, Pause and Resume treat as nothing to
            // do.
            if (IsContainClip(clipName))
            {
                return m_clips[clipName];
            }
            return null;
        }

        /// <summary>
        /// 是否存在音频
        /// </summary>
        /// <param name="clipName"></param>
        /// <returns></returns>
        private bool IsContainClip(string clipName)
        {
            // Uses the same lock object as AddClip. C# locks are reentrant on the owning thread,
            // so the nested call from AddClip does not block.
            lock (m_clips)
            {
                if (m_clips.ContainsKey(clipName))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 添加音频
        /// </summary>
        /// <param name="clipName"></param>
        /// <param name="data"></param>
        private void AddClip(string clipName, SoundData data, SoundLengthType type)
        {
            lock (m_clips)
            {
                data.IsPause = false;
                // Reparented under the SoundDatas root, which is marked DontDestroyOnLoad.
                data.transform.transform.SetParent(root);
                data.Sound = type;
                // Adding a name that already exists replaces the entry in both maps, where a plain
                // Add would throw on the duplicate key.
                if (IsContainClip(clipName))
                {
                    m_clips[clipName] = data;
                    _allClips[type][clipName] = data;
                }
                else
                {
                    m_clips.Add(clipName, data);
                    _allClips[type].Add(clipName, data);
                }
            }
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="clipName"></param>
        public async void PlayClip(string clipName, Action action = null)
        {
            // LoadSound has no await inside, so this resumes at once with the cached or newly
            // created SoundData.
            var asource = await LoadSound(clipName);
            if (null != asource)
            {
                // The effects level is scaled by the master volume, e.g. 1 × 0.5 gives 0.5.
                // PlayMusic later copies this value onto the AudioSource.
                asource.volume = Mathf.Clamp(_soundVolume * _soundEffectsVolume, 0.0f, 1.0f);
                asource.Mute = SoundMute;
                if (!IsContainClip(clipName))
                {
                    AddClip(clipName, asource, SoundLengthType.Sound);
                }

                PlayMusic(clipName, asource, action);
            }
        }

        /// <summary>
        /// 播放背景乐
        /// forceReplay是否强制重新播放
        /// </summary>
        public async void PlayBgmMusic(string clipName, ulong delay = 0, bool isloop = false, bool forceReplay = false, Action action = null)
        {
            var asource = await LoadSound(clipName);
            if (null != asource)
            {
                // The playback settings are stored on the SoundData first, because PlayMusic reads
                // them from there and not from these arguments.
                asource.isForceReplay = forceReplay;
                asource.isLoop = isloop;
                asource.delay = delay;
                asource.volume = Mathf.Clamp(_soundVolume * _soundMusicBGMVolume, 0.0f, 1.0f);
                asource.Mute = MusicMute;
                if (!IsContainClip(clipName))
                {
                    AddClip(clipName, asource, SoundLengthType.Music);
                }
                PlayMusic(clipName, asource, action);
            }
        }

        /// <summary>
        /// Stops the BGM source and returns the next background clip without playing it. Indexing
        /// abSounds throws KeyNotFoundException unless a sound named BGM has already gone through
        /// LoadSound.
        /// </summary>
        public async Task<AudioClip> ChangeBGM()
        {
            lock (ac_clips)
            {
                SoundService.abSounds["BGM"]._audio.Stop();

                int bgmId = 0;
                // Random.Range with int arguments excludes the upper bound, so bgmId is 1 to 7. A
                // value set by PreloadSound is used once and then reset to -1, so later calls pick
                // at random.
                bgmId = _defaultId == -1 ? UnityEngine.Random.Range(1, 8) : _defaultId;
                _defaultId = -1;
                // If PreloadSound has cached BGM_3, _defaultId is 3 here, the lookup hits and no
                // Resources load happens.
                if (!ac_clips.TryGetValue("BGM_" + bgmId, out var clip))
                {
                    clip = Resources.Load<AudioClip>("Sound/Cilp/" + "BGM_" + bgmId);
                    ac_clips.Add("BGM_" + bgmId, clip);
                }
                return clip;
            }
        }
        /// <summary>
        /// Gate for PlayCilp; it is false while a throttled clip waits on its 0.1 s timer.
        /// </summary>
        bool isPlay;
        /// <summary>
        /// Plays a one-shot named after the enum value on the Fight source. Every fifth call that
        /// gets past the gate resets the count, closes the gate and delays its clip by 0.1 s. Calls
        /// made while the gate is closed return without playing. For example, calls one to four
        /// play at once, call five waits 0.1 s, and the count then starts again from zero.
        /// </summary>
        public async void PlayCilp(SoundType soundType, float volum = 0.5F)
        {
            var volume = volum;
            if (isPlay == false) return;
            AudioClip audioClip = await LoadClip(soundType.ToString());
            PlayCount++;
            if (PlayCount > 4)
            {
                PlayCount = 0;
                isPlay = false;
                TimerController.Instance.AddDelayTimer(this, 0.1f, () =>
                {
                    isPlay = true;
                    FightaudioSource.PlayOneShot(audioClip, volume);
                    TimerController.Instance.Remove(this);
                }, true, true);
            }
            else
            {
                FightaudioSource.PlayOneShot(audioClip, volume);
            }
        }


        /// <summary>
        /// Synchronous variant that uses the same cache and path as LoadClip, but takes no lock and
        /// does no throttling.
        /// </summary>
        public void PlayCilp1(SoundType soundType, float volum = 0.5F)
        {
            string clipName = soundType.ToString();
            if (ac_clips.TryGetValue(clipName, out var ac_clip))
            {
                FightaudioSource.PlayOneShot(ac_clip, volum);
            }
            else
            {
                var audioClip = Resources.Load<AudioClip>("Sound/Cilp/" + clipName);
                ac_clips.Add(clipName, audioClip);
                FightaudioSource.PlayOneShot(audioClip, volum);
            }
        }

        /// <summary>
        /// There is no await inside, so the task is already complete when returned and the lock is
        /// released before the caller continues. A clip missing from Resources comes back as null
        /// and is cached that way.
        /// </summary>
        public async Task<AudioClip> LoadClip(string clipName)
        {
            lock (ac_clips)
            {
                if (!ac_clips.TryGetValue(clipName, out var audioClip))
                {
                    audioClip = Resources.Load<AudioClip>("Sound/Cilp/" + clipName);
                    ac_clips.Add(clipName, audioClip);

                }
                return audioClip;
            }
        }

        public void StopCilp()
        {
            FightaudioSource.Stop();
        }


        /// <summary>
        /// 加载音效
        /// </summary>
        /// <param name="soundName"></param>
        /// <returns></returns>
        private async Task<SoundData> LoadSound(string soundName)
        {
            // Loads Sound/<name> once. Later calls with the same name get the same instance, even
            // after a scene change, because the object is marked DontDestroyOnLoad.
            if (!abSounds.ContainsKey(soundName) || abSounds[soundName] == null)
            {
                var abSound = GameObject.Instantiate(Resources.Load("Sound/" + soundName) as GameObject);
                var component = abSound.GetComponent<SoundData>();
                UnityEngine.Object.DontDestroyOnLoad(component);
                abSounds.Add(soundName, component);
            }
            return (abSounds[soundName]);
        }

        /// <summary>
        /// 播放音乐
        /// </summary>
        /// <param name="clipName"></param>
        /// <param name="soundData"></param>
        private void PlayMusic(string clipName, SoundData asource, Action action)
        {
            // Volume and loop are copied from the SoundData onto its AudioSource before any
            // branch, so a sound that is already playing still picks up the new level.
            if (null == asource) return;
            var forceReplay = asource.isForceReplay;
            var source = asource.GetComponent<AudioSource>();
            source.volume = asource.volume;
            source.loop = asource.isLoop;
            // A forced replay goes through ResumeData whatever the current state, and the action
            // is passed on inside a wrapper.
            if (forceReplay)
            {
                asource.ResumeData(() => { action?.Invoke(); });
                return;
            }

            // A sound that is already playing and not forced is left alone, and its action is
            // dropped.
            if (!asource.IsPlaying)
            {
                if (asource.Sound == SoundLengthType.Sound)
                {
                    // AudioSource.Play(ulong) takes its delay in samples at 44100 Hz, e.g. delay
                    // 44100 is about one second. The action runs when the clip ends.
                    asource.PlayClipData(action == null ? null : new SoundData.AudioCallBack(action));
                }
                else
                {

                    // A paused Music entry continues from its position through Resume, and the
                    // action is not used on this path.
                    if (asource.IsPause)
                    {
                        Resume(clipName);
                    }
                    else
                    {
                        asource.PlayClipData(() =>
                        {
                            action?.Invoke();
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Keeps a track going by replaying it. The action calls PlayBGM again with forced replay
        /// each time the SoundData invokes the callback it received from ResumeData, and loop stays
        /// off.
        /// </summary>
        public void PlayBGM(string clipName)
        {
            PlayBgmMusic(clipName, delay: 0, forceReplay: true, action: () => { PlayBGM(clipName); });
        }
        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="clipName"></param>
        public async void StopBGM(string clipName)
        {
            // LoadSound may instantiate the prefab if it was never loaded. Pause then acts only if
            // the name is registered in m_clips.
            var sounData = await LoadSound(clipName);
            sounData.StopCallBackIEnumerator();
            Pause(clipName);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="clipName"></param>
        public void Stop(string clipName)
        {
            var sourceData = GetAudioSource(clipName);
            if (null != sourceData)
            {
                // The entry is removed from the kind map, the name map and the static cache before
                // Dispose, so a later LoadSound for this name instantiates a fresh copy.
                if (_allClips[sourceData.Sound].ContainsKey(clipName))
                {
                    _allClips[sourceData.Sound].Remove(clipName);
                }
                m_clips.Remove(clipName);
                abSounds.Remove(clipName);
                sourceData.Dispose();
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="clipName"></param>
        public void Pause(string clipName)
        {
            var sourceData = GetAudioSource(clipName);
            if (null != sourceData)
            {
                // IsPause is the flag PlayMusic checks to resume a Music entry instead of
                // restarting it.
                sourceData.IsPause = true;
                var source = sourceData.GetComponent<AudioSource>();
                source.Pause();
            }
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        /// <param name="clipName"></param>
        public void Resume(string clipName)
        {
            var sourceData = GetAudioSource(clipName);
            if (null != sourceData)
            {
                sourceData.IsPause = false;
                var source = sourceData.GetComponent<AudioSource>();
                source.UnPause();
            }
        }

        /// <summary>
        /// 销毁所有音频
        /// </summary>
        public void DisposeAll()
        {
            // The kind maps are cleared first. m_clips is cleared only after its loop, because
            // removing entries during a foreach would throw.
            foreach (var dir in _allClips.Values)
            {
                dir.Clear();
            }
            foreach (System.Collections.Generic.KeyValuePair<string, SoundData> kvp in m_clips)
            {
                kvp.Value.Dispose();
            }
            m_clips.Clear();
        }

        /// <summary>
        /// LoadClip finishes synchronously, so both clips are in ac_clips when this returns even
        /// though the tasks are not awaited. The chosen id is kept for the next ChangeBGM.
        /// </summary>
        public void PreloadSound()
        {
            LoadClip(SoundType.Game_start.ToString());
            _defaultId = UnityEngine.Random.Range(1, 8);
            LoadClip("BGM_" + _defaultId);
        }
        #endregion
    }
}
