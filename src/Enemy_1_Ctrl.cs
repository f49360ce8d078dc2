/*
 * Controls a one-hit enemy that walks into contact range, then swings a single high hook in slow
 * motion while the player's response timer runs. Update applies sinking, checks for a hit, detects
 * contact and applies forward position correction. Set_Attack, Set_timeScale, End_Attack and the
 * other public methods are called from outside to play the attack and its effects. The Animator
 * integer "iStep" holds the state. A player hit while iStep is 2 or more kills the enemy and saves
 * the reward, and the body later sinks and is deactivated.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class Enemy_1_Ctrl : MonoBehaviour
{
    /// <summary>
    /// Motion blur on the player's first child, switched on for the slow-motion attack.
    /// </summary>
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
    int m_iGold;
    /// <summary>
    /// Starts at 1 and changes only in Beaten, so the first hit is always fatal.
    /// </summary>
    int m_iHP = 1;
    /// <summary>
    /// Sink velocity, zero until DestroyStep sets it.
    /// </summary>
    Vector3 m_vDown = Vector3.zero;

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
        // If the player is dead the enemy goes idle and does not attack.
        if (m_csPlayer.Get_bDie())
        {
            m_Animator.SetInteger("iStep", 1);
            return;
        }
        // An iStep above 2 means a death motion is playing.
        if (2 < m_Animator.GetInteger("iStep"))
        {
            return;
        }

        // 공격 방향 결정 (0, 2)
        int iIdx = Random.Range(0, 2) * 2;

        // iIdx is 0 or 2, so only the two high hooks are played, and the same code is passed to
        // the player's timer.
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
        // Slow motion at a fixed 0.2 gives the player time to react.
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
        // Hits count only after the attack has started, when iStep is 2 or more.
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

        // Contact happens at 0.8 units; position correction later settles the enemy at 0.7.
        if (m_Transform.position.z - m_tfTarget.position.z <= 0.8f)
        {
            m_Animator.SetInteger("iStep", 1);
            m_csPlayer.Set_vMoveDir(Vector3.zero);

            // With m_iHP at 1, this shows a single life icon.
            for (int i = 0; i < m_iHP; i++)
            {
                m_tfLifeBox.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
    void Update_Revision()
    {
        // One Revision call moves the enemy about 0.0695 units forward at 0.5 units per scaled
        // second, then snaps it to 0.7 units ahead of the player.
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
        // The death sound plays before HP is checked, on every call.
        Audio_Base.m_Inst.Play_Effect("E01_Die");

        m_iHP--;
        // HP goes from 1 to 0, which hides icon 0.
        m_tfLifeBox.GetChild(m_iHP).gameObject.SetActive(false);

        if (0.Equals(m_iHP)) // 몬스터 처치
        {
            // Both mid hooks share iStep 5, and Critical_High reuses the high-left death and
            // blood.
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
            // Clears the player's hit flag so the same hit is not processed twice.
            m_csPlayer.Set_bHit(false);

            m_bDie = true;

            // The reward equals the starting HP, 1, and is saved at once.
            Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
            Data_Base.m_Inst.m_Info_1_0.iGold += m_iGold;
            Data_Base.m_Inst.Save();

            m_csPlayer.Renewal_Gold_Text_DieIdx(true);
        }
    }
    IEnumerator DestroyStep()
    {
        // After 6 scaled seconds the body sinks 0.8 units over 4 seconds and is then deactivated
        // rather than destroyed.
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
        // The player's Beaten call runs on every landed enemy attack, along with the hit sound.
        m_csPlayer.Beaten();
        Audio_Base.m_Inst.Play_Effect("E01_Hit");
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
    /// <summary>
    /// Returns the enemy to idle without changing iStep.
    /// </summary>
    public void End_Attack()
    {
        // 공격 애니메이션 마무리
        m_Animator.PlayInFixedTime("E_Idle");
    }
    public void Audio_Down(int _iIndex)
    {
        // Index 2 plays "Down_02" at volume argument 0.5.
        Audio_Base.m_Inst.Play_Effect("Down_0" + _iIndex.ToString(), 0.5f);
    }
}
