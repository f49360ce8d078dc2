/*
 * Controls an enemy with HP set per instance that approaches, attacks from one of four random
 * directions in slow motion and takes damage from player hits. Update applies sinking, checks for
 * hits once the attack has started, detects contact and corrects position. Outside callers drive
 * the attack, effects and idle state through the public methods. A Critical_High hit kills
 * outright. Other hits remove one HP and play a beaten motion until HP reaches 0, when the reward
 * is saved and the body sinks and is deactivated.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class Enemy_2_Ctrl : MonoBehaviour
{
    MotionBlur m_csMotionBlur;
    Player_Ctrl m_csPlayer;

    public GameObject m_objBlood;
    public GameObject m_objBloodFloor;

    Transform m_Transform;
    Transform m_tfTarget;
    Transform m_tfLifeBox;
    Animator m_Animator;
    AudioSource m_AudioSource;

    float m_fRevision;
    /// <summary>
    /// Starting HP, used both as the reward and as the number of icons a critical hit clears.
    /// </summary>
    int m_iGold;
    /// <summary>
    /// Sink velocity, zero until DestroyStep sets it.
    /// </summary>
    Vector3 m_vDown = Vector3.zero;

    public int m_iHP = 1;
    bool m_bDie;

    // Use this for initialization
    void Start()
    {
        m_Transform = transform;
        m_Animator = GetComponent<Animator>();
        m_AudioSource = GetComponent<AudioSource>();

        m_tfTarget = GameObject.Find("Player").transform;
        m_csPlayer = m_tfTarget.GetComponent<Player_Ctrl>();
        m_csMotionBlur = m_tfTarget.GetChild(0).GetComponent<MotionBlur>();

        m_tfLifeBox = GameObject.Find("Enemy_LifeBox").transform;
        m_iGold = m_iHP;
    }

    // Update is called once per frame
    void Update()
    {
        // This runs before the death check, so the body keeps sinking after death.
        m_Transform.position += m_vDown * Time.deltaTime;

        if (m_bDie)
        {
            return;
        }

        Check_Beaten();

        Update_Detect();

        Update_Revision();
    }

    public void Set_Attack()
    {
        if (m_csPlayer.Get_bDie())
        {
            m_Animator.SetInteger("iStep", 1);
            return;
        }
        // An iStep above 2 means a beaten or death motion is playing, so no new attack starts.
        if (2 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // 공격 방향 결정
        int iIdx = Random.Range(0, 4);

        // Random.Range(0, 4) yields 0 to 3, covering all four hooks; the same code arms the
        // player's timer.
        switch (iIdx)
        {
            case 0: m_Animator.PlayInFixedTime("E_Hook_High_L"); break;
            case 1: m_Animator.PlayInFixedTime("E_Hook_Mid_L"); break;
            case 2: m_Animator.PlayInFixedTime("E_Hook_High_R"); break;
            case 3: m_Animator.PlayInFixedTime("E_Hook_Mid_R"); break;
        }
        m_Animator.SetInteger("iStep", 2);

        // 슬로우 모션
        m_csMotionBlur.enabled = true;
        // Fixed slow motion while the player responds.
        Time.timeScale = 0.2f;
        
        m_csPlayer.Activate_Timer(iIdx, true);

        if (Data_Base.m_Inst.m_Info_1_0.bSound)
        {
            m_AudioSource.enabled = true;
        }
    }
    public void Set_timeScale(float _fScale)
    {
        // Ends slow motion, restores time and lets the player resolve its defense.
        m_csMotionBlur.enabled = false;
        Time.timeScale = _fScale;

        m_csPlayer.Is_Defense();

        m_AudioSource.enabled = false;
    }

    void Check_Beaten()
    {
        // Hits count only once iStep is 2 or more.
        if (m_Animator.GetInteger("iStep") < 2)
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
        if (0 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // Contact at 0.8 units shows one life icon per HP.
        if (m_Transform.position.z - m_tfTarget.position.z <= 0.8f)
        {
            m_Animator.SetInteger("iStep", 1);
            m_csPlayer.Set_vMoveDir(Vector3.zero);

            for (int i = 0; i < m_iHP; i++)
            {
                m_tfLifeBox.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
    void Update_Revision()
    {
        if (0.0f < m_fRevision)
        {
            // Drains queued distance while moving forward by the same amount, then snaps to 0.7
            // units ahead of the player.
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

    void Inst_Blood(Vector3 _vPos, float _fAngle)
    {
        Quaternion rot = Quaternion.Euler(new Vector3(0, _fAngle, 0));
        Instantiate(m_objBlood, _vPos, rot);

        Audio_Base.m_Inst.Play_Effect("Blood", 1f);
    }

    public void Inst_Blood_Floor()
    {
        // Sends the player forward again and starts the sink and deactivate sequence.
        m_csPlayer.Set_vMoveDir(Vector3.forward);

        // 바닥 혈흔 인스턴트
        Vector3 vPos = m_Transform.position;
        vPos.y = 0.05f;
        Instantiate(m_objBloodFloor, vPos, Quaternion.identity);

        StartCoroutine(DestroyStep());
    }
    void Beaten()
    {
        // Critical 적중시
        if (Player_Ctrl.STATE.Critical_High.Equals(m_csPlayer.Get_eState()))
        {
            // A critical hit empties HP and hides every icon up to the starting count, whatever
            // damage was taken before.
            m_iHP = 0;

            for (int i = 0; i < m_iGold; i++ )
            {
                m_tfLifeBox.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            // A normal hit removes one HP and hides the icon at the new index; going from 3 to 2
            // hides icon 2.
            m_iHP--;
            m_tfLifeBox.GetChild(m_iHP).gameObject.SetActive(false);
        }

        if (0.Equals(m_iHP)) // 몬스터 처치
        {
            Audio_Base.m_Inst.Play_Effect("E02_Die", 2.0f);

            // Both mid hooks share the death iStep 5, and Critical_High reuses the high-left
            // death.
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
                case Player_Ctrl.STATE.Critical_High:
                    m_Animator.SetInteger("iStep", 3);
                    Inst_Blood(new Vector3(m_Transform.position.x, 1.55f, m_Transform.position.z), 45.0f);
                    break;
            }
            // Clears the player's hit flag so Check_Beaten does not repeat this hit.
            m_csPlayer.Set_bHit(false);

            m_bDie = true;

            // The reward equals the starting HP and is saved at once.
            Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
            Data_Base.m_Inst.m_Info_1_0.iGold += m_iGold;
            Data_Base.m_Inst.Save();

            m_csPlayer.Renewal_Gold_Text_DieIdx(true);
        }
        else // 그냥 맞음
        {
            Audio_Base.m_Inst.Play_Effect("E02_Beaten", 2.0f);

            // Each hook has its own beaten motion, iStep 6 to 9. A Critical_High hit never reaches
            // this branch because it always empties HP.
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
            // Clears the hit flag so the next hit can register.
            m_csPlayer.Set_bHit(false);
        }
    }
    IEnumerator DestroyStep()
    {
        // After 6 scaled seconds the body sinks 0.8 units over 4 seconds and is then deactivated.
        yield return new WaitForSeconds(6);

        m_vDown.y = -0.2f;
        yield return new WaitForSeconds(4);

        // Destroy
        gameObject.SetActive(false);
    }


    public void Revision()
    {
        // Queues about 0.0695 units of forward movement.
        m_fRevision += 0.069535f;
    }
    public void Hit_Target()
    {
        // Each landed enemy attack calls the player's Beaten and plays the hit sound.
        m_csPlayer.Beaten();
        Audio_Base.m_Inst.Play_Effect("E02_Hit");
    }
    public void Active_Block_Effect()
    {
        m_csPlayer.Active_Block_Effect();
    }
    public void Active_Critical_Chance()
    {
        // Sets the player's critical chance to 1.
        m_csPlayer.Set_iActiveCritical(1);
    }
    public void Set_Idle()
    {
        // Unlike End_Attack, this also resets iStep to 1 so Set_Attack can run again.
        m_Animator.SetInteger("iStep", 1);
        m_Animator.PlayInFixedTime("E_Idle");
    }
    public void End_Attack()
    {
        // 공격 애니메이션 마무리
        m_Animator.PlayInFixedTime("E_Idle");
    }
    public void Audio_Down(int _iIndex)
    {
        // Index 3 plays "Down_03" at volume argument 1.5.
        Audio_Base.m_Inst.Play_Effect("Down_0" + _iIndex.ToString(), 1.5f);
    }
}
