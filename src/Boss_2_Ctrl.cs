/*
 * Runs a boss fight in which the boss waits until the player comes within reach, then attacks with
 * a random combo of 3 to 5 moves that the player answers through Command_Ctrl in slow motion.
 * Update handles sinking, hit checks, contact detection, forward position correction and the
 * on-screen timer. Set_Attack, End_Attack, Set_timeScale and Hit_Target are called from outside to
 * step through the combo. The Animator integer "iStep" is the shared state: 0 before contact, 1
 * ready, 2 attacking, and higher values during beaten and death motions. When HP is gone and the
 * player's finishing hit lands, the reward is saved, the next stage starts, and the body sinks and
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class Boss_2_Ctrl : MonoBehaviour
{
    /// <summary>
    /// Motion blur on the player's first child; it is on only while a combo runs in slow motion.
    /// </summary>
    MotionBlur m_csMotionBlur;
    Player_Ctrl m_csPlayer;
    Command_Ctrl m_csCommand;

    public GameObject m_objBlood;
    public GameObject m_objBloodFloor;

    Transform m_Transform;
    Transform m_tfTarget;
    Transform m_tfLifeBox;
    Transform m_tfTimer;
    Animator m_Animator;
    AudioSource m_AudioSource;
    Image m_imgTimer;

    /// <summary>
    /// Forward distance still to be applied; Revision adds to it and Update_Revision drains it.
    /// </summary>
    float m_fRevision;
    /// <summary>
    /// Move codes 0 to 3 for the current combo, one per move, with length m_iConComboIdx.
    /// </summary>
    int[] m_iComboBox;
    /// <summary>
    /// Combo length for this stage.
    /// </summary>
    int m_iConComboIdx;
    /// <summary>
    /// Index of the next move to play; it equals m_iConComboIdx once the whole combo has played.
    /// </summary>
    int m_iComboIdx;
    /// <summary>
    /// Starting HP, paid out as score and gold on death.
    /// </summary>
    int m_iGold;
    /// <summary>
    /// Sink velocity, zero until DestroyStep sets it.
    /// </summary>
    Vector3 m_vDown = Vector3.zero;

    public int m_iHP = 1;
    public int m_iBossNumber;
    bool m_bDie;

    // Use this for initialization
    void Start()
    {
        m_Transform = transform;
        m_Animator = GetComponent<Animator>();
        m_AudioSource = GetComponent<AudioSource>();

        m_tfTarget = GameObject.Find("Player").transform;
        m_csPlayer = m_tfTarget.GetComponent<Player_Ctrl>();
        m_csCommand = GameObject.Find("Command").GetComponent<Command_Ctrl>();
        m_csMotionBlur = m_tfTarget.GetChild(0).GetComponent<MotionBlur>();

        m_tfLifeBox = GameObject.Find("Enemy_LifeBox").transform;
        m_iGold = m_iHP;
        // The combo length cycles with the stage: stage 0 gives 3, stage 4 gives 4 and stage 5
        // gives 5.
        m_iConComboIdx = 3 + Data_Base.m_Inst.m_Info_1_0.iCurStage % 3;
        m_iComboBox = new int[m_iConComboIdx];
        // The timer image is the second child of the command object.
        m_imgTimer = m_csCommand.transform.GetChild(1).GetComponent<Image>();

        m_tfTimer = m_Transform.GetChild(0);
    }

    // Update is called once per frame
    void Update()
    {
        // This runs before the death check, so the body keeps sinking after m_bDie is set.
        m_Transform.position += m_vDown * Time.deltaTime;

        if (m_bDie)
        {
            return;
        }

        Check_Beaten();

        Update_Detect();

        Update_Revision();
        Update_Timer();
    }

    public void Set_Attack()
    {
        // If the player is dead or the boss has no HP left, the boss stays idle and starts no
        // combo.
        if (m_csPlayer.Get_bDie() ||
            0.Equals(m_iHP))
        {
            m_Animator.SetInteger("iStep", 1);
            return;
        }
        // An iStep above 2 means a beaten or death motion is playing, so no attack starts.
        if (2 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // Random.Range with ints excludes the upper bound, so each entry is 0 to 3.
        for (int i = 0; i < m_iConComboIdx; i++)
        {
            m_iComboBox[i] = Random.Range(0, 4);
        }

        m_iComboIdx = 0;
        // Plays move 0, arms the player's timer with a reset, and advances m_iComboIdx to 1.
        Attack(true);

        // The slow-motion scale depends on the opening move, and every choice lies inside the 0.01
        // to 0.2 range that Update_Timer tests.
        switch (m_iComboBox[0])
        {
            case 0: Time.timeScale = 0.064f; break;
            case 1: Time.timeScale = 0.0912f; break;
            case 2: Time.timeScale = 0.036f; break;
            case 3: Time.timeScale = 0.0816f; break;
        }
        m_csMotionBlur.enabled = true;
        m_Animator.speed = 1.0f;

        // Command_Ctrl receives the same array so it can check the player's inputs against these
        // moves.
        m_csCommand.Set_ComboBox(m_iComboBox);
        m_csCommand.Activate();

        m_csPlayer.Set_bIsStillMoving(true);

        if (Data_Base.m_Inst.m_Info_1_0.bSound)
        {
            m_AudioSource.enabled = true;
        }
    }
    public void Set_timeScale(float _fScale)
    {
        // Ends slow motion and restores time. A successful command input makes the remaining moves
        // play at 1.5 times animator speed.
        m_csMotionBlur.enabled = false;
        Time.timeScale = _fScale;

        if (m_csCommand.Get_bIsSuccess())
        {
            m_Animator.speed = 1.5f;
        }
        else
        {
            m_Animator.speed = 1.0f;
        }

        m_csPlayer.Is_Defense();
        m_csCommand.End_Time();

        m_AudioSource.enabled = false;
    }
    public void End_Attack()
    {
        if (m_csPlayer.Get_bDie())
        {
            m_Animator.SetInteger("iStep", 1);
            return;
        }
        if (2 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // After the last move, m_iComboIdx equals the combo length and the boss returns to idle.
        // With 3 moves, the calls after moves 1 and 2 play moves 2 and 3, and the call after move
        // 3 plays B_Idle.
        if (m_iComboIdx < m_iConComboIdx)
        {
            Attack(false);
        }
        else
        {
            m_Animator.speed = 1.0f;
            m_Animator.PlayInFixedTime("B_Idle");
        }
    }

    /// <summary>
    /// Arms the player's timer for the current move without resetting input (except on the first
    /// move), plays its animation, advances the index and marks iStep 2.
    /// </summary>
    void Attack(bool _bResetPress)
    {
        // Player Timer 설정
        m_csPlayer.Activate_Timer(m_iComboBox[m_iComboIdx], _bResetPress);

        // 콤보 애니메이션 재생
        switch (m_iComboBox[m_iComboIdx])
        {
            case 0: m_Animator.PlayInFixedTime("B_Elbow_High_L"); break;
            case 1: m_Animator.PlayInFixedTime("B_Hook_Mid_L"); break;
            case 2: m_Animator.PlayInFixedTime("B_Elbow_High_R"); break;
            case 3: m_Animator.PlayInFixedTime("B_Hook_Mid_R"); break;
        }
        m_iComboIdx++;
        m_Animator.SetInteger("iStep", 2);
    }

    void Check_Beaten()
    {
        // A hit counts only while the boss is no more than 1.5 units ahead of the player on z.
        if (1.5f < m_Transform.position.z - m_tfTarget.position.z)
        {
            return;
        }

        if (m_csPlayer.Get_bHit())
        {
            Beaten();
        }
    }
    void Update_Detect()
    {
        // This runs only while iStep is 0, so contact is handled once.
        if (0 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // On contact the player stops, the command component is enabled and one life icon is shown
        // per HP.
        if (m_Transform.position.z - m_tfTarget.position.z <= 0.7f)
        {
            m_Animator.SetInteger("iStep", 1);
            m_csPlayer.Set_vMoveDir(Vector3.zero);
            m_csCommand.enabled = true;

            for (int i = 0; i < m_iHP; i++)
            {
                m_tfLifeBox.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
    void Update_Revision()
    {
        // Each frame the boss moves forward by 0.5 times deltaTime and drains the same amount, so
        // one Revision call moves it about 0.0695 units. When the amount is used up, the boss
        // snaps to 0.7 units ahead of the player, the contact distance.
        if (0.0f < m_fRevision)
        {
            m_fRevision -= Time.deltaTime * 0.5f;

            if (m_fRevision < 0.0f)
            {
                m_fRevision = 0.0f;

                m_Transform.position = new Vector3(m_Transform.position.x,
                    m_Transform.position.y, m_tfTarget.position.z + 0.7f);
            }
            else
            {
                m_Transform.position += Vector3.forward * Time.deltaTime * 0.5f;
            }
        }
    }
    void Update_Timer()
    {
        // Only during slow motion does the timer fill follow the local x of the boss's first
        // child.
        if (0.01f < Time.timeScale &&
            Time.timeScale < 0.2f)
        {
            m_imgTimer.fillAmount = m_tfTimer.localPosition.x;
        }
    }

    void Inst_Blood(Vector3 _vPos, float _fAngle)
    {
        // The blood effect is turned about the vertical axis only.
        Quaternion rot = Quaternion.Euler(new Vector3(0, _fAngle, 0));
        Instantiate(m_objBlood, _vPos, rot);

        Audio_Base.m_Inst.Play_Effect("Blood", 1f);
    }

    public void Inst_Blood_Floor()
    {
        // Sends the player forward again once the body is down.
        m_csPlayer.Set_vMoveDir(Vector3.forward);

        // 바닥 혈흔 인스턴트
        Vector3 vPos = m_Transform.position;
        // Lifts the floor decal slightly above ground level.
        vPos.y = 0.05f;
        Instantiate(m_objBloodFloor, vPos, Quaternion.identity);
        
        StartCoroutine(DestroyStep());
    }
    IEnumerator InstBloodLate()
    {
        // WaitForSeconds uses scaled time, so this delay stretches under slow motion.
        yield return new WaitForSeconds(0.2f);
        Inst_Blood(new Vector3(m_Transform.position.x, 1.024f, m_Transform.position.z + 0.5f), 180.0f);
    }
    void Beaten()
    {
        m_Animator.speed = 1.0f;
        // Uses m_iHP as it stands after Hit_Target has lowered it; going from 2 to 1 hides icon 1.
        m_tfLifeBox.GetChild(m_iHP).gameObject.SetActive(false);

        if (m_iHP <= 0) // 보스 처치
        {
            // The player's finishing swings count the last hit down from the combo length; the
            // beaten motion plays until it is below 2, at the mid kick, which plays the death.
            if (m_csPlayer.Get_iLastHit() < 2)   // Die
            {
                Start_Die_Motion();
            }
            else
            {
                Start_Beaten_Motion();
            }
        }
        else // 그냥 맞음
        {
            Start_Beaten_Motion();
        }
    }
    void Start_Die_Motion()
    {
        // With m_iBossNumber 2 this plays "B02_Die".
        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Die", 2.0f);

        // The player's finishing move picks the death animation and the blood placement. Both mid
        // hooks share iStep 5, and Critical_Mid uses iStep 10 with blood delayed by 0.2 seconds.
        switch (m_csPlayer.Get_eState())
        {
            case Player_Ctrl.STATE.Hook_High_L:
                m_Animator.SetInteger("iStep", 3);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.55f, m_Transform.position.z), 45.0f);
                break;
            case Player_Ctrl.STATE.Hook_High_R:
                m_Animator.SetInteger("iStep", 4);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.55f, m_Transform.position.z), -45.0f);
                break;
            case Player_Ctrl.STATE.Hook_Mid_L:
                m_Animator.SetInteger("iStep", 5);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.024f, m_Transform.position.z), -110.0f);
                break;
            case Player_Ctrl.STATE.Hook_Mid_R:
                m_Animator.SetInteger("iStep", 5);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.024f, m_Transform.position.z), 110.0f);
                break;
            case Player_Ctrl.STATE.Critical_Mid:
                m_Animator.SetInteger("iStep", 10);
                StartCoroutine(InstBloodLate());
                break;
        }
        // Clearing the player's hit flag stops Check_Beaten from firing again for the same hit.
        m_csPlayer.Set_bHit(false);

        // From now on Update only applies sinking.
        m_bDie = true;

        // The reward equals the starting HP and is saved at once.
        Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
        Data_Base.m_Inst.m_Info_1_0.iGold += m_iGold;
        Data_Base.m_Inst.Save();

        m_csPlayer.Renewal_Gold_Text_DieIdx(true);

        // 다음 스테이지
        m_csCommand.Next_Stage();
    }
    void Start_Beaten_Motion()
    {
        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Beaten", 2.0f);

        // Beaten motions use iStep 6 to 9, which keeps Set_Attack and End_Attack blocked while
        // they play.
        switch (m_csPlayer.Get_eState())
        {
            case Player_Ctrl.STATE.Hook_High_L:
                m_Animator.SetInteger("iStep", 6);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.55f, m_Transform.position.z), 45.0f);
                break;
            case Player_Ctrl.STATE.Hook_High_R:
                m_Animator.SetInteger("iStep", 7);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.55f, m_Transform.position.z), -45.0f);
                break;
            case Player_Ctrl.STATE.Hook_Mid_L:
                m_Animator.SetInteger("iStep", 8);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.024f, m_Transform.position.z), -110.0f);
                break;
            case Player_Ctrl.STATE.Hook_Mid_R:
                m_Animator.SetInteger("iStep", 9);
                Inst_Blood(new Vector3(m_Transform.position.x, 1.024f, m_Transform.position.z), 110.0f);
                break;
        }
        m_csPlayer.Set_bHit(false);
    }
    IEnumerator DestroyStep()
    {
        // After 6 scaled seconds the body sinks at 0.2 units per second for 4 more, 0.8 units in
        // all, and is then destroyed.
        yield return new WaitForSeconds(6);

        m_vDown.y = -0.2f;
        yield return new WaitForSeconds(4);

        // Destroy
        Destroy(this.gameObject);
    }


    public void Revision()
    {
        // Each call queues about 0.0695 units of forward movement for Update_Revision.
        m_fRevision += 0.069535f;
    }
    public void Hit_Target()
    {
        // 콤보 타격 성공시
        if (m_iConComboIdx <= m_iComboIdx)
        {
            if (m_csCommand.Get_bIsSuccess())
            {
                m_iHP--;
                if (0.Equals(m_iHP))
                {
                    // Records the combo length in the player when this hit empties HP.
                    m_csPlayer.Set_iLastHit(m_iConComboIdx);
                }

                m_csPlayer.Set_bIsStillMoving(false);
            }
        }
        
        // The hit sound and the player's Beaten call run on every call, whether or not damage was
        // done.
        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Hit");
        m_csPlayer.Beaten();
    }
    public void Active_Block_Effect()
    {
        m_csPlayer.Active_Block_Effect();
    }
    public void Set_Idle()
    {
        m_Animator.SetInteger("iStep", 1);
    }
    public void Audio_Down(int _iIndex)
    {
        // Index 1 plays "Down_01".
        Audio_Base.m_Inst.Play_Effect("Down_0" + _iIndex.ToString());
    }
}
