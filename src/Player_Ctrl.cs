/*
 * Drives the player fighter through a stage: it walks in, opens a defence window when
 * Activate_Timer receives the opponent's strike index, records one hand-button press in
 * Set_iSelIndex, and judges that press in Is_Defense. The public callbacks End_Defense,
 * End_Attack, Activate_Hit_Effect, Hit, Active_Block_Effect and Beaten share m_eState,
 * m_bSucessDef and m_iCriticalIdx to decide whether the player blocks, counters or loses a life.
 * Hit points, gold and the stage number are read from and written to the shared Data_Base record.
 * A full-screen image fades out at start and back in on death or a scene choice, after which an
 * interstitial ad may show before the next scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class Player_Ctrl : MonoBehaviour
{
    /*
     *변수 초기화
     */
    // 데이터베이스
    private Data_Base m_Database;
    // 카메라 객체
    public Camera_Ctrl m_CameraCtrl;
    // 스테이지 객체
    public Stage_Ctrl m_csStage;
    public GameObject m_objBlood;
    public GameObject m_objBloodFloor;
    public GameObject m_objBlockEffect;
    public GameObject m_objCriHighEffect;
    public GameObject m_objCriMidEffect;
    public GameObject m_objHitEffect;
    public GameObject m_objHandEffect;
    // 자신의 캐쉬 필요함으로 캐쉬 처리
    private Transform m_Transform;
    private Transform m_tfBlockEffect;
    public Transform m_tfCriHighEffect;
    private Transform m_tfHitEffect;
    public Transform m_tfLifeBox;
    // 자신의 Animator
    private Animator m_Animator;
    // 게임 시작 시 검정화면용 이미지
    public Image m_Ending;

    /// <summary>
    /// Sprite swapped onto a life icon once that life is lost.
    /// </summary>
    public Sprite m_stDeadLife;
    public Text m_txtGold;
    // 스테이지 텍스트
    public Text m_txtStage;
    // 자신의 상태
    public enum STATE
    {
        /// <summary>
        /// Hooks and criticals are ordered so that state minus 4 equals the animator's iAttack
        /// value: Hook_High_L 5 to 1, through Hook_Mid_R 8 to 4, Critical_High 9 to 5 and
        /// Critical_Mid 10 to 6.
        /// </summary>
        Idle = 0, Walk,
        Block_High, Block_Mid_L, Block_Mid_R,
        Hook_High_L, Hook_High_R, Hook_Mid_L, Hook_Mid_R,
        Critical_High, Critical_Mid,
        Hit_High_L, Hit_High_R, Hit_Mid_L, Hit_Mid_R,
        Block_High_L, Block_High_R,
        END
    };
    public enum STEP
    {
        NONE, ONE, END
    };
    // 상태
    private STATE m_eState = STATE.END;

    // Ending 이미지의 방향성
    private float m_fEndingDir;
    // Ending 이미지의 백그라운드 색
    private Color m_clrEnding = Color.black;
    // 스테이지 텍스트의 백그라운드 색
    private Color m_clrStageTxt = new Color(0.7843f, 0.7843f, 0.7843f, 1);
    // 한 손 즉사 피격 대응
    private float m_fRevisionZ;
    // 양 손 즉사 피격 대응
    private float m_fRevisionX;
    // 튜토리얼
    public GameObject[] m_objTutorial = new GameObject[3];
    /// <summary>
    /// Four hand buttons indexed like the strike index 0 to 3; Start hides indices 0 and 2 below
    /// stage 3.
    /// </summary>
    public Image[] m_imgHands = new Image[4];
    /// <summary>
    /// Time scale saved when the tutorial pauses the game, and put back on the first accepted
    /// press.
    /// </summary>
    private float m_fTutoTimeScale;
    // 연계기 정보
    private int[] m_iComboBox;
    /// <summary>
    /// Read position in m_iComboBox, wrapping at 3 + stage % 3 entries.
    /// </summary>
    private int m_iComboIdx;
    // 이동 방향
    private Vector3 m_vMoveDir = Vector3.zero;
    // 오른쪽에서 왼쪽으로 이동해오는 타격의 현재 값
    private int m_iCurIndex;
    // 몬스터가 공격하려하는 인덱스
    private int m_iSelIndex;
    // 크리티컬이 발동될 수 있는 횟수
    private int m_iLastHit;
    // 미들킥은 애니메이터하에서 체크
    private int m_iCriticalIdx;
    // 방어성공여부
    private bool m_bSucessDef;
    // 3초 안에 타격
    private bool m_bHit;
    // 죽음 처리
    private bool m_bDie;
    // 밀리는 Stage처리
    private bool m_bIsStillMoving;
    // 활성화된 연계기
    private bool m_bActiveCommand;
    // 손을 누르던 것을 체크
    private bool m_bAblePress;
    // 광고 객체
    private InterstitialAd m_Interstitial;
    // 장면변경 선택지
    private int m_iScene = 1;

    void Start ()
    {
        string adIDStr = "ca-app-pub-0000000000000000/0000000000";
        m_Interstitial = new InterstitialAd(adIDStr);
        // 테스트 디바이스 등록
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)                       // Simulator
            .AddTestDevice(SystemInfo.deviceUniqueIdentifier)  // Test Device 1
            .Build();
        m_Interstitial.LoadAd(request);
        // Closing a shown ad moves on through Next_Scene, since Show_Ads does not load the scene
        // itself after Show.
        m_Interstitial.OnAdClosed += AdClose;

        m_Database = Data_Base.m_Inst;
        if(null == m_Database)
        {
            // Without the shared data instance, setup stops here.
            return;
        }

        m_Transform = transform;
        m_Animator = GetComponent<Animator>();
        m_tfBlockEffect = m_objBlockEffect.transform;
        m_tfCriHighEffect = m_objCriHighEffect.transform;
        m_tfHitEffect = m_objHitEffect.transform;

        m_Animator.PlayInFixedTime("Walk");
        // Walks forward at one unit per second because Update_Move translates by m_vMoveDir each
        // frame; Set_iSelIndex refuses presses while z is above 0.5.
        m_vMoveDir.z = 1.0f;

        m_iComboIdx = 0;
        // For example, stage index 4 gives 3 + 1 = 4 combo entries; Is_Defense wraps m_iComboIdx
        // with the same formula.
        m_iComboBox = new int[3 + Data_Base.m_Inst.m_Info_1_0.iCurStage % 3];

        // The stage index is zero-based, so index 0 is shown as 1.
        m_txtStage.text = ( 1 + Data_Base.m_Inst.m_Info_1_0.iCurStage).ToString();

        Init_Life();
        // Passing false refreshes the gold text without advancing the stage's DieIdx.
        Renewal_Gold_Text_DieIdx(false);

        // Stages 0 to 2 use only hands 1 and 3, matching the two-way judgement in Is_Defense.
        if(m_Database.m_Info_1_0.iCurStage < 3)
        {
            m_imgHands[0].gameObject.SetActive(false);
            m_imgHands[2].gameObject.SetActive(false);
        }
	}

    private void Update()
    {
        Update_Ending();
        Update_Move();
        Update_Revision();
    }

    // 타격관련
    public bool  Get_bHit()                         {   return m_bHit;      }
    // 자신의 상태값
    public STATE Get_eState()                       {   return m_eState;    }
    // 자신이 죽었는지
    public bool  Get_bDie()                         {   return m_bDie;      }
    // 손을 눌러서 막기로 선택한 것
    public bool Get_bSucessDef()                    {   return m_bSucessDef;   }
    public int Get_iLastHit()                       {   return m_iLastHit;  }
    public int Get_iCriticalIdx()                   {   return m_iCriticalIdx;  }

    // Timer 시작함수
    public void Activate_Timer(int _iCurIndex, bool _bResetPress = true)
    {
        // Each call opens a new defence window: no pending critical, one press allowed, earlier
        // success cleared and no selection (-1).
        m_iCriticalIdx = 0;
        m_bAblePress = true;
        m_bSucessDef = false;
        m_iCurIndex = _iCurIndex;
        m_iSelIndex = -1;

        // 크리티컬일 때 판정이 꼬이는 문제가 있어서 초기화는 나중에
        // 처리할 수 있도록 선택함
        if(_bResetPress)
        {
            m_imgHands[1].color = m_imgHands[3].color = Color.white;
            if(2 < m_Database.m_Info_1_0.iCurStage)
            {
                m_imgHands[ 0].color = m_imgHands[2].color = Color.white;
            }
        }

        // The tutorial runs only on stage 0 while the stage's DieIdx is below 5.
        if(m_csStage.Get_DieIdx() < 5)
        {
            if(0 == Data_Base.m_Inst.m_Info_1_0.iCurStage)
            {
                StartCoroutine("Tutorial");
            }
        }
    }

    IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(0.05f);
        // Strike indices 0 and 1 show the first panel, and 2 and 3 show the second.
        if(m_iCurIndex < 2)
        {
            m_objTutorial[0].SetActive(true);
        }
        else
        {
            m_objTutorial[1].SetActive(true);
        }
        // The current scale is stored so Set_iSelIndex can restore it when the player answers.
        m_fTutoTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }
    // 타격여부 설정함수
    public void Set_bHit(bool _bValue)          {   m_bHit = _bValue;   }
    // 손을 눌러서 막기로 한 키값
    public void Set_iSelIndex(int _iSelIndex)
    {
        // During the stage-0 tutorial, a press counts only while the game is paused. Panel 0
        // refuses hand 3 and panel 1 refuses hand 1, so with only hands 1 and 3 visible, the one
        // accepted press is the hand Is_Defense will judge as a block.
        if(m_csStage.Get_DieIdx() < 5)
        {
            if(0 == Data_Base.m_Inst.m_Info_1_0.iCurStage)
            {
                if(0.0f < Time.timeScale)
                {
                    return;
                }
                if(m_objTutorial[0].activeSelf)
                {
                    if(3 == _iSelIndex)
                    {
                        return;
                    }
                }
                if(m_objTutorial[1].activeSelf)
                {
                    if(1 == _iSelIndex)
                    {
                        return;
                    }
                }
                // An accepted tutorial press resumes time, saves the data and hides both panels.
                Time.timeScale = m_fTutoTimeScale;
                m_fTutoTimeScale = 0;
                m_Database.Save();

                for( int i = 0; i < 2; i++ )
                {
                    if(m_objTutorial[i].activeSelf)
                    {
                        m_objTutorial[i].SetActive(false);
                    }
                }
            }
        }

        // Presses are refused while walking in, after one press in this window, and while a combo
        // supplies the selection.
        if(0.5f < m_vMoveDir.z)
        {
            return;
        }
        if(false == m_bAblePress)
        {
            return;
        }
        if(m_bActiveCommand)
        {
            return;
        }
        // Pressing while a critical is pending (1) raises it to 2, which End_Defense, Is_Defense
        // and Active_Block_Effect treat as a critical block.
        if(1 == m_iCriticalIdx)
        {
            m_iCriticalIdx = 2;
        }

        m_iSelIndex = _iSelIndex;
        m_bAblePress = false;
        // Dims the chosen hand to half brightness to show that the press was taken.
        m_imgHands[m_iSelIndex].color = Color.white * 0.5f;
    }

    public void Set_vMoveDir(Vector3 _vDir)
    {
        m_vMoveDir = _vDir;

        // bMove 1 for forward motion, and 2 for a zero or backward z.
        if(0.0f < _vDir.z)
        {
            m_Animator.SetInteger("bMove", 1);
        }
        else
        {
            m_Animator.SetInteger("bMove", 2);
        }
    }

    // 장면 변경
    public void Goto_Scene(int _iSceneIndex)
    {
        // Case 1 targets build index 1 with HP refilled, and case 2 targets index 3; any other
        // value keeps the previous m_iScene.
        switch(_iSceneIndex)
        {
            case 1: // 로비
                {
                    m_iScene = 1;
                    m_Database.m_Info_1_0.iCurHP = m_Database.m_Info_1_0.iMaxHP;
                }
                break;
            case 2: // 상점
                {
                    m_iScene = 3;
                }
                break;
        }

        // Setting the death flag blocks Beaten and hands the scene change to Update_Ending, which
        // fades to black in about a second from a clear screen.
        m_bDie = true;
        // 엔딩으로 페이드인
        m_fEndingDir = 1.0f;
    }
    // 밀리는 여파
    public void Set_bIsStillMoving(bool _bIsStillMoving)        {   m_bIsStillMoving = _bIsStillMoving; }
    // 연계기 설정
    public void Set_iComboBox(int[] _iBox)                      {   m_iComboBox = _iBox;    }
    // 연계기 활성화 설정
    public void Set_bActiveCommand(bool _bActiveCommand)        {   m_bActiveCommand = _bActiveCommand; }
    // 크리 활성화 횟수
    public void Set_iLastHit(int _iLastHit)                     {   m_iLastHit = _iLastHit; }
    // 크리티컬 대기 체크
    public void Set_iActiveCritical(int _iCriticalIdx)          {   m_iCriticalIdx = _iCriticalIdx; }

    // 이동
    private void Update_Move()                      {   m_Transform.Translate(m_vMoveDir * Time.deltaTime);     }
    // 한 손 타격, 양 손 타격 후 원점보정 처리 함수
    private void Update_Revision()
    {
        // Both offsets drain at 0.5 per second while the body moves at the same rate, so the total
        // drift equals what Revision added. For example, Revision(1) adds 0.069, which moves about
        // 0.069 units backwards over 0.138 s.
        if(0 < m_fRevisionZ)
        {
            m_fRevisionZ -= Time.deltaTime * 0.5f;
            if(m_fRevisionZ < 0)
            {
                m_fRevisionZ = 0;
            }
            m_Transform.position += Vector3.back * Time.deltaTime * 0.5f;
        }
        if(0 < m_fRevisionX)
        {
            m_fRevisionX -= Time.deltaTime * 0.5f;
            m_Transform.position += Vector3.right * Time.deltaTime * 0.5f;
            // When the X correction runs out, x is snapped to exactly 0, removing any remainder
            // left by the frame steps.
            if(m_fRevisionX < 0)
            {
                m_fRevisionX = 0;
                m_Transform.position = new Vector3(0, 0, m_Transform.position.z);
            }
        }
    }
    // 게임 시작 시 어둡고 흐린상태에서 밝아지고
    // 죽으면 m_fEndingDir가 1이 되 밝은 화면에서 어두운 화면이 되고 장면이 변경됨
    private void Update_Ending()
    {
        // At start, m_fEndingDir is 0, so the black image stays opaque until the stage text has
        // darkened.
        m_clrEnding.a += Time.deltaTime * m_fEndingDir;
        if (m_bDie)
        {
            m_Ending.color = m_clrEnding;
            // 어둡게 화면 전환되었을 때
            if (1 < m_clrEnding.a)
            {
                // Clamping to exactly 1 makes the strict check false on later frames, so the save
                // and the scene change run once.
                m_clrEnding.a = 1.0f;
                m_fEndingDir = 0;
                // HP is refilled before saving so an empty life bar is not stored.
                if(0 == m_Database.m_Info_1_0.iCurHP)
                {
                    m_Database.m_Info_1_0.iCurHP = m_Database.m_Info_1_0.iMaxHP;
                }
                m_Database.Save();
                // Only the lobby route passes through Show_Ads.
                if(1 == m_iScene)
                {
                    Show_Ads();
                }
                else
                {
                    Next_Scene();
                }
            }
        }
        else
        {
            // The text grey drops from 0.7843 at 0.5 per second, reaching 0 after about 1.57 s.
            // The image then fades at 0.2 per second, clearing in about 5 s.
            m_clrStageTxt.r -= Time.deltaTime * 0.5f;
            m_clrStageTxt.g = m_clrStageTxt.b = m_clrStageTxt.r;
            m_txtStage.color = m_clrStageTxt;
            m_Ending.color = m_clrEnding;
            if(m_clrStageTxt.r <= 0)
            {
                m_fEndingDir = -0.2f;
                m_txtStage.enabled = false;
            }
            if(m_clrEnding.a <= 0)
            {
                m_clrEnding.a = 0;
                m_fEndingDir = 0;
            }
        }
    }

    private void Inst_Blood()
    {
        Vector3 vPos = m_Transform.position;
        float fAngleY = 0;
        // Height and yaw depend on the strike index; any other index spawns the blood at the
        // player's own height with no yaw.
        switch (m_iCurIndex)
        {
            // 상
            case 0:
                {
                    vPos.y = 1.55f;
                    fAngleY = -45;
                }
                break;
            // 좌상
            case 1:
                {
                    vPos.y = 0.936f;
                    fAngleY = 90;
                }
                break;
            // 우상
            case 2:
                {
                    vPos.y = 1.55f;
                    fAngleY = 45;
                }
                break;
            // 좌하
            case 3:
                {
                    vPos.y = 0.936f;
                    fAngleY = -90;
                }
                break;
        }

        Quaternion qRotation = Quaternion.Euler(new Vector3(0, fAngleY, 0));
        Instantiate(m_objBlood, vPos, qRotation);
        // 일단 쳐맞았을 때 사운드, 이펙트 -> 혈흔이 퍼지는 사운드, 이팩트로
        Audio_Base.m_Inst.Play_Effect("Blood", 1.0f);
    }

    // 카메라 줌 함수
    public void Zoom(float _fSpeed)     {    m_CameraCtrl.Zoom(_fSpeed);   }
    // 카메라 Y축 회전 함수
    public void RotateY(float _fY)      {    m_CameraCtrl.RotateY(_fY);    }
    // 올바른 시점으로 전이하기 함수
    public void Init_Rotation()         {    m_CameraCtrl.Init_Rotation(); }

    /*
     * 애니메이션 실행되다가 이 앞에서 걸리게끔 처리
     */
    // 기본 블로킹 끝남
    public void End_Defense()
    {
        // m_eState starts as END, so this does nothing until Is_Defense, End_Attack or Beaten has
        // set a state.
        if(STATE.END.Equals(m_eState))
        {
            return;
        }
        // Converts hooks to iAttack 1 to 4; for example, Hook_Mid_L (7) gives 3.
        int iAniNum = (int)m_eState - 4;
        // 크리티컬, 스텝인 여부에 따라 공격 행동 분리함
        if (m_bIsStillMoving)
        {
            // While the stage is still being pushed, iAttack 7 takes priority, and a pending
            // critical keeps its value of 2.
            m_Animator.SetInteger("iAttack", 7);
        }
        else
        {
            // A critical press is consumed here and becomes iAttack 5.
            if(2 == m_iCriticalIdx)
            {
                m_iCriticalIdx = 0;
                m_Animator.SetInteger("iAttack", 5);
            }
            else
            {
                m_Animator.SetInteger("iAttack", iAniNum);
            }
        }
    }
    // 공격 끝남
    public void End_Attack()
    {
        // 몬스터의 마지막 칼질 딜레이 셋팅되는 것
        int iAniNum = m_Animator.GetInteger("iAttack");

        // 마지막 칼질이 아님
        if (m_iLastHit < 2)
        {
            m_Animator.SetInteger("iAttack", 0);
        }
        else
        {
            --m_iLastHit;
            // Chained attacks count as a successful defence, so Hit and Active_Block_Effect react
            // to them.
            m_bSucessDef = true;
            // 크리파일 떄 칼질할 때 효과음 실행
            if (m_iLastHit < 2)
            {
                m_objCriMidEffect.SetActive(true);
                m_objHandEffect.SetActive(true);
                Audio_Base.m_Inst.Play_Effect("Critical_Mid", 1.0f);
                iAniNum = 6;// 미드킥 크리티컬
            }
            else
            {
                // Random.Range with int bounds excludes 5, so the loop draws hooks 1 to 4 until
                // one differs from the current iAttack.
                while(iAniNum == m_Animator.GetInteger("iAttack"))
                {
                    iAniNum = UnityEngine.Random.Range(1, 5);
                }
            }
            // Adding 4 reverses End_Defense's mapping, turning 6 into Critical_Mid.
            m_eState = (STATE)iAniNum + 4;
            m_Animator.SetInteger("iAttack", iAniNum);
        }
    }

    // 타격 여부 체크해서 이펙트 액티브
    public void Activate_Hit_Effect()
    {
        m_objHitEffect.SetActive(true);
        // Only hook and critical states move the effect and play sounds; other states leave it at
        // its previous position.
        switch (m_eState)
        {
            case STATE.Hook_High_L: // 상체, 좌
                {
                    m_tfHitEffect.localPosition = new Vector3(0, 1.594f, 0.834f);
                    Audio_Base.m_Inst.Play_Effect("High", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Hit_High", 1.5f);
                }
                break;
            case STATE.Hook_High_R: // 상체, 우
                {
                    m_tfHitEffect.localPosition = new Vector3(0, 1.594f, 0.834f);
                    Audio_Base.m_Inst.Play_Effect("High", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Hit_High", 1.5f);
                }
                break;
            case STATE.Hook_Mid_L: // 중체, 좌
                {
                    m_tfHitEffect.localPosition = new Vector3(-0.158f, 1.019f, 0.786f);
                    Audio_Base.m_Inst.Play_Effect("Mid", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Hit_Mid", 1.5f);
                }
                break;
            case STATE.Hook_Mid_R: // 중체, 우
                {
                    m_tfHitEffect.localPosition = new Vector3(0.158f, 1.019f, 0.786f);
                    Audio_Base.m_Inst.Play_Effect("Mid", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Hit_Mid", 1.5f);
                }
                break;
            case STATE.Critical_Mid: // 중체 킥
                {
                    // Critical_Effect
                    m_tfHitEffect.localPosition = new Vector3(0, 1.019f, 0.463f);
                    Audio_Base.m_Inst.Play_Effect("Mid", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Hit_Mid", 1.5f);
                }
                break;
            case STATE.Critical_High: // 상체
                {
                    m_tfHitEffect.localPosition = new Vector3(-0.07f, 1.594f, 0.265f);
                    Audio_Base.m_Inst.Play_Effect("High", 1.0f);
                    Audio_Base.m_Inst.Play_Effect("Critical_High", 1.5f);
                }
                break;
        }
    }

    // 피격 끝남
    public void Hit(STATE _eState)
    {
        if(false == m_bSucessDef)
        {
            return;
        }
        // The flag is consumed so that one defence produces one hit; m_bHit stays set for
        // Get_bHit.
        m_bSucessDef = false;
        m_bHit = true;
        switch (_eState)
        {
            case STATE.Hook_High_L: // 상체, 좌
                {
                    // The second argument has the opposite sign for left and right hooks.
                    m_CameraCtrl.Shake(0.1f, 50.0f, 0.5f, 0);
                }
                break;
            case STATE.Hook_High_R: // 상체, 우
                {
                    m_CameraCtrl.Shake(0.1f, -50.0f, 0.5f, 0);
                }
                break;
            case STATE.Hook_Mid_L: // 중체, 좌
                {
                    m_CameraCtrl.Shake(0.1f, 50.0f, 0.5f, 0);
                }
                break;
            case STATE.Hook_Mid_R: // 중체, 우
                {
                    m_CameraCtrl.Shake(0.1f, -50.0f, 0.5f, 0);
                }
                break;
            case STATE.Critical_High: // 상체
                {
                    m_CameraCtrl.Shake(0.2f, 50.0f, 0.5f, 0);
                }
                break;
            case STATE.Critical_Mid: // 중체 킥
                {
                    m_CameraCtrl.Shake(0.1f, 50.0f, 0, 0.5f);
                }
                break;
        }
        // Recentres x after the hit.
        m_Transform.position = new Vector3(0, m_Transform.position.y, m_Transform.position.z);
    }

    // 방어 키 눌러서 방어 성공 체크
    public void Is_Defense()
    {
        // Dims every hand when judging starts, so the window reads as closed.
        m_imgHands[1].color = m_imgHands[3].color = Color.white * 0.5f;
        if(2 < m_Database.m_Info_1_0.iCurStage)
        {
            m_imgHands[0].color = m_imgHands[2].color = Color.white * 0.5f;
        }
        int iNotSelectIndex = 0;
        // 연계기가 활성화되었으면
        if(m_bActiveCommand)
        {
            // In a combo, the selection comes from the combo box instead of any press and must
            // equal the strike index.
            m_iSelIndex = m_iComboBox[m_iComboIdx];
            ++m_iComboIdx;

            if(3 + Data_Base.m_Inst.m_Info_1_0.iCurStage % 3 <= m_iComboIdx)
            {
                m_iComboIdx = 0;
            }
            iNotSelectIndex = m_iCurIndex;
        }
        // 첫 스테이지는 발이 3개이므로 이에 대한 방어 처리
        else if (m_Database.m_Info_1_0.iCurStage < 3)
        {
            // On two-hand stages, strike 0 or 1 needs hand 1, and strike 2 or 3 needs hand 3.
            if (1 < m_iCurIndex)
            {
                iNotSelectIndex = 3;
            }
            else
            {
                iNotSelectIndex = 1;
            }
        }
        else
        {
            // From stage 3 onwards, the pressed hand must equal the strike index.
            iNotSelectIndex = m_iCurIndex;
        }

        // 안 누른 다른 쪽으로 가면 방어
        if(iNotSelectIndex.Equals(m_iSelIndex))
        {
            // A window with no press leaves m_iSelIndex at -1, which never matches, so it counts
            // as a failed defence.
            m_bSucessDef = true;
            switch (m_iCurIndex)
            {
                case 0:
                    m_Animator.PlayInFixedTime(STATE.Block_High.ToString());
                    m_eState = STATE.Hook_High_L; // 상체, 좌
                    Audio_Base.m_Inst.Play_Effect("Block_High", 2.0f);
                    break;
                case 1:
                    m_Animator.PlayInFixedTime(STATE.Block_Mid_R.ToString());
                    m_eState = STATE.Hook_Mid_L; // 중체, 좌
                    Audio_Base.m_Inst.Play_Effect("Block_Mid", 1.5f);
                    break;
                case 2:
                    m_Animator.PlayInFixedTime(STATE.Block_High.ToString());
                    m_eState = STATE.Hook_High_R; // 상체, 우
                    Audio_Base.m_Inst.Play_Effect("Block_High", 2.0f);
                    break;
                case 3:
                    m_Animator.PlayInFixedTime(STATE.Block_Mid_L.ToString());
                    m_eState = STATE.Hook_Mid_R; // 중체, 우
                    Audio_Base.m_Inst.Play_Effect("Block_Mid", 1.5f);
                    break;
            }
        }

        // A critical still at 1 (no press) is discarded; at 2, the state becomes Critical_High
        // whether or not the block matched.
        switch (m_iCriticalIdx)
        {
            case 1:
                {
                    m_iCriticalIdx = 0;
                }
                break;
            case 2:
                {
                    m_eState = STATE.Critical_High;
                }
                break;
        }
    }
    public void Active_Block_Effect()
    {
        // Reads the result that Is_Defense or End_Attack stored.
        if (m_bSucessDef)
        {
            Audio_Base.m_Inst.Play_Effect("Block", 1.0f);
            // 크리 였다면
            if (2 == m_iCriticalIdx)
            {
                Audio_Base.m_Inst.Play_Effect("Critical_Block", 1.0f);
                m_objCriHighEffect.SetActive(true);
                switch (m_iCurIndex)
                {
                    // 상체, 좌
                    case 0:
                        m_tfCriHighEffect.localPosition = new Vector3(0.1f, 1.392f, 0.132f);
                        break;
                    // 상체, 우
                    case 1:
                        m_tfCriHighEffect.localPosition = new Vector3(0.193f, 1.381f, -0.218f);
                        break;
                    // 중체, 좌
                    case 2:
                        m_tfCriHighEffect.localPosition = new Vector3(-0.023f, 1.5195f, -0.0238f);
                        break;
                    // 중체, 우
                    case 3:
                        m_tfCriHighEffect.localPosition = new Vector3(-0.207f, 1.281f, -0.125f);
                        break;
                }
            }
            // 그렇지 않으면
            else
            {
                // Both effects use the same four local offsets per strike index.
                m_objBlockEffect.SetActive(true);
                switch (m_iCurIndex)
                {
                    // 상체, 좌
                    case 0:
                        m_tfBlockEffect.localPosition = new Vector3(0.1f, 1.392f, 0.132f);
                        break;
                    // 상체, 우
                    case 1:
                        m_tfBlockEffect.localPosition = new Vector3(0.193f, 1.381f, -0.218f);
                        break;
                    // 중체, 좌
                    case 2:
                        m_tfBlockEffect.localPosition = new Vector3(-0.023f, 1.5195f, -0.0238f);
                        break;
                    // 중체, 우
                    case 3:
                        m_tfBlockEffect.localPosition = new Vector3(-0.207f, 1.281f, -0.125f);
                        break;
                }
            }
        }
        else
        {
            // A failed defence plays only the Beaten sound and shows no effect.
            Audio_Base.m_Inst.Play_Effect("Beaten", 1.0f);
        }
    }

    // 피격된 경우
    public void Beaten()
    {
        if (m_bDie)
        {
            return;
        }
        // A successful defence takes no damage.
        if(m_bSucessDef)
        {
            return;
        }
        Inst_Blood();
        // 체력 감소
        --m_Database.m_Info_1_0.iCurHP;
        // After the decrement, HP equals the lost icon's child index: going from 3 to 2 greys the
        // third icon.
        m_tfLifeBox.GetChild(m_Database.m_Info_1_0.iCurHP).GetComponent<Image>().sprite = m_stDeadLife;
        // 체력이 없으면
        if (0 == m_Database.m_Info_1_0.iCurHP)
        {
            // At zero HP, Die runs and no hit animation plays.
            Die();
        }
        else
        {
            switch(m_iCurIndex)
            {
                // 상체, 좌
                case 0:
                    m_Animator.PlayInFixedTime(STATE.Hit_High_R.ToString());
                    Audio_Base.m_Inst.Play_Effect("Beaten_High", 1.0f);
                    m_eState = STATE.Hit_Mid_L;
                    break;
                // 상체, 우
                case 1:
                    m_Animator.PlayInFixedTime(STATE.Hit_Mid_R.ToString());
                    Audio_Base.m_Inst.Play_Effect("Beaten_Mid", 0.7f);
                    m_eState = STATE.Hit_Mid_R;
                    break;
                // 중체, 좌
                case 2:
                    m_Animator.PlayInFixedTime(STATE.Hit_High_L.ToString());
                    Audio_Base.m_Inst.Play_Effect("Beaten_High", 1.0f);
                    m_eState = STATE.Hit_Mid_R;
                    break;
                // 중체, 우
                case 3:
                    m_Animator.PlayInFixedTime(STATE.Hit_Mid_L.ToString());
                    Audio_Base.m_Inst.Play_Effect("Beaten_Mid", 0.7f);
                    m_eState = STATE.Hit_Mid_L;
                    break;
            }

        }
    }

    // 한 손, 양 손 관련
    public void Revision(int _iIsZ)
    {
        // Any value other than 1 adds to the X correction.
        if(1 == _iIsZ)
        {
            m_fRevisionZ += 0.069f;
        }
        else
        {
            m_fRevisionX += 0.2529452f;
        }
    }

    // 체력 오브젝트 초기화
    private void Init_Life()
    {
        // More than five lives moves the box to world y 0.
        if(5 < m_Database.m_Info_1_0.iMaxHP)
        {
            Vector3 vPos = m_tfLifeBox.position;
            vPos.y = 0;
            m_tfLifeBox.position = vPos;
        }
        // Handles at most ten icons. For example, with a maximum of 7 and 4 current, children 0 to
        // 6 are shown and 4 to 6 are greyed; children past the maximum keep their current active
        // state.
        for(int i = 0; i < 10; ++i)
        {
            if(i < m_Database.m_Info_1_0.iMaxHP)
            {
                m_tfLifeBox.GetChild(i).gameObject.SetActive(true);
                if(m_Database.m_Info_1_0.iCurHP <= i)
                {
                    m_tfLifeBox.GetChild(i).GetComponent<Image>().sprite = m_stDeadLife;
                }
            }
        }
    }

    // 죽음 처리
    private void Die()
    {
        Audio_Base.m_Inst.Play_Effect("Die", 2.0f);
        // 게임이 종료되면 게임 기록 저장
        m_Database.Save();
        m_bDie = true;
        // 죽는 장면 액티브
        // 양발 벌리고 죽는 처리
        if( 0 < m_iCurIndex % 2)
        {
            m_Animator.SetInteger("bMove", 4);
        }
        // 앞뒤로 벌려서 죽는 처리
        else
        {
            m_Animator.SetInteger("bMove", 3);
        }
        // Starts the timed sequence that places floor blood and then fades to black.
        StartCoroutine("DestroyStep");
    }

    // 죽으면 죽은 다음 실행시킬 것들 여기다가
    IEnumerator DestroyStep()
    {
        // 2초 기다린 후
        yield return new WaitForSeconds(2.0f);
        // 기절하면 혈흔 생성시킴 (혈흔 프리팹 할당)
        Vector3 vPos = m_Transform.position;
        // Floor blood appears two seconds after death, just above ground level; the fade starts
        // two seconds after that.
        vPos.y = 0.05f;
        Instantiate(m_objBloodFloor, vPos, Quaternion.identity);
        // 다시 2초 기다린 후
        yield return new WaitForSeconds(2.0f);
        // 엔딩으로 이미지로 페이드인
        m_fEndingDir = 1.0f;
    }

    public void Renewal_Gold_Text_DieIdx(bool _bValue = true)
    {
        m_txtGold.text = m_Database.m_Info_1_0.iGold.ToString();
        // Start passes false, so only the text is refreshed there.
        if(_bValue)
            m_csStage.Add_DieIdx();
    }

    // 광고삽입
    private void Show_Ads()
    {
        // Fades the music out at speed 2, taking about half a second.
        Audio_Base.m_Inst.Fade_Audio(false, 2);

        // 광고 가져오기 + 최초 필수
        if(m_Interstitial.IsLoaded())
        {
            // 인터넷이 연결되어 있지 않다면
            if(NetworkReachability.NotReachable.Equals(Application.internetReachability))
            {
                Next_Scene();
            }
            else
            {
                // iAdCount counts down on each online lobby return. From 2, the first return drops
                // it to 1 and skips the ad; the next drops it to 0, shows the ad and resets the
                // count to 2. Values of 10 or more are never decremented, so no ad shows.
                if (m_Database.m_Info_1_0.iAdCount < 10)
                {
                    --m_Database.m_Info_1_0.iAdCount;
                }
                if (m_Database.m_Info_1_0.iAdCount < 1)
                {
                    // After Show, the scene change waits for AdClose.
                    m_Interstitial.Show();
                    m_Database.m_Info_1_0.iAdCount = 2;
                    m_Database.Save();
                }
                else
                {
                    Next_Scene();
                }
            }
        }
        else
        {
            Next_Scene();
        }
    }

    void AdClose(object _obj, EventArgs _args)
    {
        Next_Scene();
    }

    private void Next_Scene()
    {
        // 쓰레기 수집
        System.GC.Collect();
        // 리더보드 정보 셋팅 + 로비로 넘어감
        Gamecenter_Ctrl.m_Inst.Set_LeaderBoard_Info();
        // Loads by build index: 1 or 3 as chosen in Goto_Scene, with 1 when Goto_Scene was not
        // called.
        SceneManager.LoadScene(m_iScene);
    }

    // 스텝 사운드 호출함수
    public void Step_Sound(int _iStep)
    {
        // Stays silent while the screen is more than half dark, as during the opening black and
        // the final fade.
        if(0.5f < m_clrEnding.a)
        {
            return;
        }
        if(0 == _iStep)
        {
            Audio_Base.m_Inst.Play_Effect("OneStep", 1.5f);
        }
        else
        {
            Audio_Base.m_Inst.Play_Effect("TwoStep", 1.5f);
        }
    }
    // 다운사운드 호출함수
    public void Audio_Down(int _iIndex)
    {
        // For example, index 2 plays the effect named "Down_02".
        Audio_Base.m_Inst.Play_Effect("Down_0" + _iIndex.ToString(), 1.5f);
    }
}
