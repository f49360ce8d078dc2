/*
 * Keeps one AudioSource object alive across scenes and loads every AudioClip under the
 * Audio/Effect and Audio/BGM resource folders into two dictionaries keyed by clip name. Background
 * music and one-shot effects, optionally delayed by a coroutine, play through that single source,
 * and play calls return early while the saved sound flag is off. Fade_Audio only sets a direction
 * and a speed; Update applies them each frame and puts volume and pitch back to 1 once either
 * bound is reached, stopping playback after a fade-out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Audio_Base : MonoBehaviour
{
    /*
     *변수 초기화
     */
    // 싱글톤
    public static Audio_Base m_Inst = null;
    // Audio Source
    public AudioSource m_AudioSource;
    // 사운드 Dictionary
    private Dictionary<string, AudioClip> m_dicBGM = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioClip> m_dicEffect = new Dictionary<string, AudioClip>();
    // 페이드 방향과 속도
    private int m_iDir;
    private float m_fSpeed = 1;
	
    void Awake ()
    {
        // 싱글톤 처리
        if (null == m_Inst)
        {
            m_Inst = this;
        }
        else
        {
            // A second copy, such as one in a reloaded scene, destroys itself before loading
            // anything, so the dictionaries are filled only once.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // 사운드가 꺼져 있으면 정지
        if (false == Data_Base.m_Inst.m_Info_1_0.bSound)
        {
            Stop_Audio();
        }

        // Dictionary에 사운드 불러오기
        // 여러 .wav가 들어있으므로 여러 파일 불러오기
        AudioClip[] Clips = Resources.LoadAll<AudioClip>("Audio/Effect/");
        for (int i = 0; i < Clips.Length; ++i)
        {
            // Dictionary.Add throws on a repeated key, so clip names within each folder must be
            // unique.
            m_dicEffect.Add(Clips[i].name, Clips[i]);
        }

        // Dictionary에 사운드 불러오기
        // 여러 .wav가 들어있으므로 여러 파일 불러오기
        Clips = Resources.LoadAll<AudioClip>("Audio/BGM/");
        for (int i = 0; i < Clips.Length; ++i)
        {
            m_dicBGM.Add(Clips[i].name, Clips[i]);
        }
    }

    private void Update()
    {
        if( 0 != m_iDir )
        {
            m_AudioSource.volume += Time.deltaTime * m_iDir * m_fSpeed;
        }

        // This check runs every frame, fading or not: any volume at or below 0 stops the source
        // and restores volume 1. For example, a fade-out at speed 2 from volume 1 stops playback
        // after 0.5 s.
        if (m_AudioSource.volume <= 0)
        {
            m_AudioSource.Stop();
            m_AudioSource.volume = 1;
            m_AudioSource.pitch = 1;
            m_iDir = 0;
        }
        else if(1 <= m_AudioSource.volume)
        {
            m_AudioSource.volume = 1;
            m_AudioSource.pitch = 1;
            m_iDir = 0;
        }
    }

    // 페이드 인, 아웃
    public void Fade_Audio(bool _bIsIn, float _fSpeed = 1)
    {
        if(_bIsIn)
        {
            m_AudioSource.volume = 0;
            m_iDir = 1;
        }
        else
        {
            m_iDir = -1;
        }
        m_fSpeed = _fSpeed;
    }

    // BGM 재생
    public void Play_BGM(string _strName, float _fVolume = 1)
    {
        if(false == Data_Base.m_Inst.m_Info_1_0.bSound)
        {
            return ;
        }
        // An unknown name throws KeyNotFoundException.
        m_AudioSource.clip = m_dicBGM[_strName];
        m_AudioSource.volume = _fVolume;
        m_AudioSource.Play();
    }
    // 사운드 재생
    public void Play_Effect(string _strName, float _fVolume = 1, float _fTime = 0)
    {
        if (false == Data_Base.m_Inst.m_Info_1_0.bSound)
        {
            return;
        }
        if(0 < _fTime)
        {
            StartCoroutine(Play_Effect_Delay(_strName, _fVolume, _fTime));
        }
        else
        {
            // An effect name missing from the dictionary throws KeyNotFoundException.
            m_AudioSource.PlayOneShot(m_dicEffect[_strName], _fVolume);
        }
    }
    IEnumerator Play_Effect_Delay(string _strName, float _fVolume, float _fTime)
    {
        yield return new WaitForSeconds(_fTime);
        m_AudioSource.PlayOneShot(m_dicEffect[_strName], _fVolume);
    }

    // 볼륨 설정
    public void Set_Volume(float _fVolume)              {   m_AudioSource.volume = _fVolume;    }
    public void Stop_Audio()                            {   m_AudioSource.Stop();    }
}
