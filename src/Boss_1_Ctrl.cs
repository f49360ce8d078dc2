/*
 * Drives a boss enemy that closes in on the player, then attacks with random punch combos in slow
 * motion that the player must answer through the command object, and takes damage, dies or sinks
 * away depending on the outcome. Update applies the drift and, while the boss is alive, checks for
 * hits, distance, push-back and the timer gauge. The public methods are called from outside this
 * class. They share the animator's integer "iStep" as the phase marker: 0 while approaching, 1
 * idle, 2 attacking, and values above 2 for beaten or dying poses, which block new attacks. Dying
 * pays out the starting HP as score and gold, saves, and schedules removal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Boss_1_Ctrl : MonoBehaviour
{
    private MotionBlur m_csMotionBlur;
    private Player_Ctrl m_csPlayer;
    private Command_Ctrl m_csCommand;

    private Transform m_Transform;
    private Transform m_tfTarget;
    private Transform m_tfLifeBox;
    private Transform m_tfTimer;

    private Animator m_Animator;
    private AudioSource m_AudioSource;

    private Image m_imgTimer;

    /// <summary>
    /// Movement per second applied every frame, even after death; it stays zero until DestroyStep
    /// makes the corpse sink.
    /// </summary>
    private Vector3 m_vDown = Vector3.zero;

    /// <summary>
    /// Pending push-back distance; Revision adds to it and Update_Revision uses it up.
    /// </summary>
    private float m_fRevision;

    /// <summary>
    /// Moves of the current combo, each 0 to 3 picking one of four hooks; the length m_iConComboIdx
    /// is fixed in Start.
    /// </summary>
    private int[]  m_iComboBox;
    private int m_iConComboIdx;
    /// <summary>
    /// Index of the next move to play; once it reaches m_iConComboIdx the combo is over.
    /// </summary>
    private int m_iComboIdx;
    private int m_iGold;

    public int m_iHP = 1;

    public int m_iBossNumber;
    private bool m_bDie;

    public GameObject m_objBlood;
    public GameObject m_objBloodFloor;


    void Start ()
    {
        m_Transform   = transform;
        m_Animator    = GetComponent<Animator>();
        m_AudioSource = GetComponent<AudioSource>();

        m_tfTarget    = GameObject.Find( "Player" ).transform;
        m_csPlayer    = m_tfTarget.GetComponent<Player_Ctrl>();
        m_csCommand   = GameObject.Find( "Command" ).GetComponent<Command_Ctrl>();

        m_csMotionBlur = m_tfTarget.GetChild( 0 ).GetComponent<MotionBlur>();
        m_tfLifeBox    = GameObject.Find( "Enemy_LifeBox" ).transform;

        // The reward equals the starting HP, read before any damage lowers it.
        m_iGold        = m_iHP;
        // Combo length cycles through 3, 4 and 5 with the stage; for example, stage 4 gives 3 + 1
        // = 4 moves.
        m_iConComboIdx = 3 + Data_Base.m_Inst.m_Info_1_0.iCurStage % 3;
        m_iComboBox    = new int[ m_iConComboIdx ];

        m_imgTimer = m_csCommand.transform.GetChild( 1 ).GetComponent<Image>();

        m_tfTimer = m_Transform.GetChild( 0 );
    }

    void Update()
    {
        // This runs before the death check so a dead boss can still sink.
        m_Transform.position += m_vDown * Time.deltaTime;

        if ( m_bDie )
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
	    // If the player is dead or the boss has no HP left, the boss falls back to idle instead of
	    // starting a combo.
	    if ( m_csPlayer.Get_bDie() || 0.Equals( m_iHP ) )
	    {
		    m_Animator.SetInteger( "iStep", 1 );

		    return;
	    }

        // An iStep above 2 means a beaten or dying pose is playing, and a new combo must not
        // interrupt it.
        if ( 2 < m_Animator.GetInteger( "iStep" ) )
        {
            return;
        }

	    for ( int i = 0; i < m_iConComboIdx; ++i )
	    {
		    // Random.Range with ints excludes the upper bound, so each move is 0 to 3.
		    m_iComboBox[ i ] = Random.Range( 0, 4 );
	    }

	    m_iComboIdx = 0;

	    Attack( true );

	    // The first move puts the game into slow motion; every value here is below 0.2, so
	    // Update_Timer starts driving the gauge.
	    switch ( m_iComboBox[ 0 ] )
	    {
		    case 0: Time.timeScale = 0.045f;  break;
		    case 1: Time.timeScale = 0.064125f; break;
		    case 2: Time.timeScale = 0.045f;  break;
		    case 3: Time.timeScale = 0.057375f; break;
	    }

	    m_csMotionBlur.enabled = true;
	    m_Animator.speed       = 1.0f;

	    m_csCommand.Set_ComboBox( m_iComboBox );
	    m_csCommand.Activate();

	    m_csPlayer.Set_bIsStillMoving( true );

	    if ( Data_Base.m_Inst.m_Info_1_0.bSound )
	    {
		    m_AudioSource.enabled = true;
	    }
    }

    /// <summary>
    /// Ends the slow-motion window: restores the given scale, clears the gauge and blur, and speeds
    /// the boss animation up to 1.5 when the command was entered successfully.
    /// </summary>
    public void Set_timeScale( float _fScale )
    {
	    m_imgTimer.fillAmount = 0.0f;

	    m_csMotionBlur.enabled = false;
	    Time.timeScale         = _fScale;

	    if ( m_csCommand.Get_bIsSuccess() )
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

    /// <summary>
    /// Plays the next move until all m_iConComboIdx moves are used, then returns to idle; the same
    /// death and iStep guards as in Set_Attack apply.
    /// </summary>
    public void End_Attack()
    {
        if ( m_csPlayer.Get_bDie() )
        {
            m_Animator.SetInteger( "iStep", 1 );
	        
            return;
        }

        if ( 2 < m_Animator.GetInteger( "iStep" ) )
        {
            return;
        }

	    if ( m_iComboIdx < m_iConComboIdx )
	    {
		    Attack( false );
	    }
	    else
	    {
		    m_Animator.speed = 1.0f;
            m_Animator.PlayInFixedTime( "B_Idle" );
	    }
    }

    /// <summary>
    /// Starts the current move on both sides: the player's timer gets the move index and the boss
    /// plays the matching hook, then the index advances and iStep becomes 2. Set_Attack passes true
    /// for the first move, and End_Attack passes false for the rest.
    /// </summary>
    void Attack( bool _bResetPress )
    {
	    m_csPlayer.Activate_Timer( m_iComboBox[ m_iComboIdx ], _bResetPress );

	    switch ( m_iComboBox[ m_iComboIdx ] )
	    {
		    case 0: m_Animator.PlayInFixedTime( "B_Hook_High_L" ); break;
		    case 1: m_Animator.PlayInFixedTime( "B_Hook_Mid_L"  ); break;
		    case 2: m_Animator.PlayInFixedTime( "B_Hook_High_R" ); break;
		    case 3: m_Animator.PlayInFixedTime( "B_Hook_Mid_R"  ); break;
	    }

	    ++m_iComboIdx;
	    m_Animator.SetInteger( "iStep", 2 );
    }

    void Check_Beaten()
    {
        // Hits count only while the boss is within 1.5 units ahead of the player on z.
        if ( m_Transform.position.z - m_tfTarget.position.z > 1.5f )
        {
            return;
        }

        if ( m_csPlayer.Get_bHit() )
        {
            Beaten();
        }
    }

    void Update_Detect()
    {
        // Distance is checked only in the approach phase, iStep 0.
        if ( 0 < m_Animator.GetInteger( "iStep" ) )
        {
            return;
        }

        // At 0.7 units the boss and the player both stop, command input is enabled, and one life
        // box per HP point is shown, children 0 to m_iHP − 1.
        if ( m_Transform.position.z - m_tfTarget.position.z <= 0.7f )
        {
            m_Animator.SetInteger( "iStep", 1 );
            m_csPlayer.Set_vMoveDir( Vector3.zero );

            m_csCommand.enabled = true;

            for ( int i = 0; i < m_iHP; ++i )
            {
                m_tfLifeBox.GetChild( i ).gameObject.SetActive( true );
            }
        }
    }

    void Update_Revision()
    {
        // Push-back uses m_fRevision at 0.5 per second while moving the boss forward at the same
        // rate, so the boss travels about the pending amount; one Revision of 0.069 lasts about
        // 0.14 s.
        if ( 0.0f < m_fRevision )
        {
	        m_fRevision -= Time.deltaTime * 0.5f;

            if ( m_fRevision < 0.0f )
            {
                // When the push-back runs out, the boss snaps to exactly 0.7 ahead of the player,
                // the distance Update_Detect uses.
                m_fRevision = 0.0f;
                m_Transform.position = new Vector3( m_Transform.position.x,
                                                    m_Transform.position.y,
                                                    m_tfTarget.position.z + 0.7f );
                return;
            }

            m_Transform.position += Vector3.forward * Time.deltaTime * 0.5f;
        }
    }

    void Update_Timer()
    {
        // The gauge follows the x of the boss's first child only inside the slow-motion range set
        // by Set_Attack; at normal speed it stays as Set_timeScale cleared it.
        if ( ( 0.01f < Time.timeScale ) && Time.timeScale < 0.2f )
        {
            m_imgTimer.fillAmount = m_tfTimer.localPosition.x;
        }
    }

    /// <summary>
    /// Spawns a blood effect turned about the vertical axis by the given angle and plays its sound.
    /// </summary>
    void Inst_Blood( Vector3 _vPos, float _fAngle )
    {
	    Quaternion Rotation = Quaternion.Euler( new Vector3( 0.0f, _fAngle, 0.0f ) );

	    Instantiate( m_objBlood, _vPos, Rotation );

        Audio_Base.m_Inst.Play_Effect("Blood", 1.0f, 0.0f );
    }

    /// <summary>
    /// Pushes the player forward again, leaves a floor stain just above the ground under the boss,
    /// and starts the removal countdown.
    /// </summary>
    public void Inst_Blood_Floor()
    {
        m_csPlayer.Set_vMoveDir( Vector3.forward );

        Vector3 vPos = m_Transform.position;
        vPos.y = 0.05f;

        Instantiate( m_objBloodFloor, vPos, Quaternion.identity );

        StartCoroutine( DestroyStep() );
    }

    /// <summary>
    /// Used for the Critical_Mid death, where the blood appears 0.2 s later, half a unit ahead of
    /// the boss.
    /// </summary>
    IEnumerator InstBloodLate()
    {
        yield return new WaitForSeconds( 0.2f );

        Inst_Blood( new Vector3( m_Transform.position.x,
                                 1.024f,
                                 m_Transform.position.z + 0.5f ), 180.0f );

    }

    void Beaten()
    {
        m_Animator.speed = 1.0f;

        // Hit_Target has already lowered m_iHP, so this index is the box just lost; with 3 HP,
        // boxes 0 to 2 show, and at 2 HP box 2 is hidden.
        m_tfLifeBox.GetChild( m_iHP ).gameObject.SetActive( false );

        // At zero HP the boss dies only if the player's last-hit value is below 2; otherwise it
        // plays a beaten pose.
        if ( m_iHP <= 0 )
        {
            if ( m_csPlayer.Get_iLastHit() < 2 )
            {
                Start_Die_Motion();
                return;
            }
        }

        Start_Beaten_Motion();
    }

    void Start_Die_Motion()
    {
        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Die", 2.0f, 0.0f );

	    // iStep picks the death pose from the player's stance. The two mid hooks share pose 5, and
	    // any stance not listed sets no pose and spawns no blood.
	    switch ( m_csPlayer.Get_eState() )
	    {
		    case Player_Ctrl.STATE.Hook_High_L: 
			    m_Animator.SetInteger( "iStep", 3 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.550f, m_Transform.position.z ), 45.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_High_R:
			    m_Animator.SetInteger( "iStep", 4 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.550f, m_Transform.position.z ), -45.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_Mid_L:
			    m_Animator.SetInteger( "iStep", 5 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), -110.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_Mid_R:
			    m_Animator.SetInteger( "iStep", 5 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), 110 );
			    break;

            case Player_Ctrl.STATE.Critical_Mid:
			    m_Animator.SetInteger( "iStep", 10 );
			    StartCoroutine( InstBloodLate() );
			    break;
	    }

	    // Clearing the player's hit flag stops Check_Beaten from firing again, and m_bDie then
	    // stops all checks in Update.
	    m_csPlayer.Set_bHit( false );
	    m_bDie = true;

        // The starting HP is added to both score and gold and saved at once.
        Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
        Data_Base.m_Inst.m_Info_1_0.iGold  += m_iGold;
        Data_Base.m_Inst.Save();

	    m_csPlayer.Renewal_Gold_Text_DieIdx( true );

	    m_csCommand.Next_Stage();
    }

    void Start_Beaten_Motion()
    {
        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Beaten", 2.0f, 0.0f );

	    // Same stance mapping as in death but with poses 6 to 9; any other stance only clears the
	    // hit flag.
	    switch ( m_csPlayer.Get_eState() )
	    {
		    case Player_Ctrl.STATE.Hook_High_L: 
			    m_Animator.SetInteger( "iStep", 6 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), 45.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_High_R:
			    m_Animator.SetInteger( "iStep", 7 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), -45.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_Mid_L:
			    m_Animator.SetInteger( "iStep", 8 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), -110.0f );
			    break;

		    case Player_Ctrl.STATE.Hook_Mid_R:
			    m_Animator.SetInteger( "iStep", 9 );
			    Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), 110 );
			    break;
	    }

	    m_csPlayer.Set_bHit( false );
    }

    /// <summary>
    /// After 6 s the corpse starts sinking at 0.2 units per second through Update, and 4 s later,
    /// about 0.8 units down, it is destroyed.
    /// </summary>
    IEnumerator DestroyStep()
    {
        yield return new WaitForSeconds( 6.0f );

        m_vDown.y = -0.2f;

        yield return new WaitForSeconds( 4.0f );

        Destroy( gameObject );
    }

    /// <summary>
    /// Each call queues 0.069 units of forward push that Update_Revision plays out.
    /// </summary>
    public void Revision()
    {
        m_fRevision += 0.069f;
    }

    /// <summary>
    /// HP drops only when the whole combo has been played and the command succeeded; at zero, the
    /// combo length is passed to the player as its last hit. The hit sound and the player's Beaten
    /// call happen on every call.
    /// </summary>
    public void Hit_Target()
    {
        if ( m_iConComboIdx <= m_iComboIdx && m_csCommand.Get_bIsSuccess() )
        {
            m_iHP--;

            if ( 0.Equals( m_iHP ) )
            {
                m_csPlayer.Set_iLastHit( m_iConComboIdx );
            }

            m_csPlayer.Set_bIsStillMoving( false );
        }

        Audio_Base.m_Inst.Play_Effect("B0" + m_iBossNumber.ToString() + "_Hit", 1.0f, 0.0f );

        m_csPlayer.Beaten();
    }

    public void Active_Block_Effect()
    {
        m_csPlayer.Active_Block_Effect();
    }

    public void Set_Idle()
    {
        m_Animator.SetInteger( "iStep", 1 );
    }

    /// <summary>
    /// Appends the index to the sound name; for example, 2 plays "Down_02".
    /// </summary>
    public void Audio_Down( int _iIndex )
    {
        Audio_Base.m_Inst.Play_Effect("Down_0" + _iIndex.ToString(), 1.5f, 0.0f );
    }
}
