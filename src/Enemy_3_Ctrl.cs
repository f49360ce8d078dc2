/*
 * Runs one melee enemy that waits until the player is within 0.8 units in z, then trades hooks
 * with the player, with the Animator integer "iStep" as its state. Each frame, Update applies any
 * sinking velocity. While the enemy is alive, Update also resolves a pending player hit, runs the
 * one-time detection and spends the forward-drift budget that Revision adds. Set_Attack picks one
 * of four hooks, slows Time.timeScale to 0.2 and enables motion blur, and Set_timeScale undoes
 * both. Beaten removes life-box icons; on the last point it plays a death step, banks m_iGold into
 * score and gold and saves, and Inst_Blood_Floor later starts the sink-and-deactivate coroutine.
 */
using UnityEngine;
using System.Collections;

public class Enemy_3_Ctrl : MonoBehaviour
{
	private UnityStandardAssets.ImageEffects.MotionBlur m_csMotionBlur;
	private Player_Ctrl m_csPlayer;

	public GameObject m_objBlood;
	public GameObject m_objBloodFloor;

	private Transform m_Transform;
	private Transform m_tfTarget;
	private Transform m_tfLifeBox;
	private Animator m_Animator;
	private AudioSource m_AudioSource;

	/// <summary>
	/// Also the number of Enemy_LifeBox icons lit at detection.
	/// </summary>
	public int m_iHP = 1;
	/// <summary>
	/// Successful player defences allowed in a row before Hit_Target clears the player's
	/// still-moving flag; Start copies it into m_iVirtualHP.
	/// </summary>
	public int m_iConVirtualHP = 2;
	private int m_iVirtualHP = 2;
	/// <summary>
	/// Stays zero until DestroyStep gives it a downward y speed.
	/// </summary>
	private Vector3 m_vDown = Vector3.zero;
	/// <summary>
	/// Forward-drift budget in units: Revision adds to it and Update_Revision spends it at 0.5
	/// units per second.
	/// </summary>
	private float m_fRevision;
	/// <summary>
	/// Starting HP, kept unchanged by damage: the death reward and the number of icons a critical
	/// hides.
	/// </summary>
	private int m_iGold;
	private bool m_bDie;

	private void Start()
	{
		m_Transform		= this.transform;
		m_Animator		= GetComponent<Animator>();
		m_AudioSource	= GetComponent<AudioSource>();
		
		m_tfTarget		= GameObject.Find( "Player" ).transform;
		m_csPlayer		= m_tfTarget.GetComponent<Player_Ctrl>();
		m_csMotionBlur	= m_tfTarget.GetChild( 0 ).GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();

		m_tfLifeBox	= GameObject.Find( "Enemy_LifeBox" ).transform;
		
		m_iGold			= m_iHP;
		m_iVirtualHP	= m_iConVirtualHP;
	}

	private void Update()
	{
		// This runs before the m_bDie check so the body keeps sinking after death.
		m_Transform.position += m_vDown * Time.deltaTime;
		// Once dead, the enemy takes no further hits, detection or drift.
		if( m_bDie ){ return; }
		Check_Beaten();
		Update_Detect();
		Update_Revision();
	}

	public void Set_Attack()
	{
		// If the player is dead, the enemy drops back to step 1 and starts no attack.
		if( m_csPlayer.Get_bDie() )
		{
			m_Animator.SetInteger( "iStep", 1 );
			return;
		}

		// Steps above 2 are death (3 to 5) or hit reactions (6 to 9) set by Beaten, so a new
		// attack never interrupts them.
		if( 2 < m_Animator.GetInteger( "iStep" ) ){ return; }

		// The integer Range excludes its upper bound, so iRan is 0 to 3, one per case, and the
		// same index goes to Activate_Timer.
		int iRan = Random.Range( 0, 4 );
		switch( iRan )
		{
			case 0 :
				m_Animator.PlayInFixedTime( "E_Hook_High_L" );
				break;
			case 1 :
				m_Animator.PlayInFixedTime( "E_Hook_Mid_L" );
				break;
			case 2 :
				m_Animator.PlayInFixedTime( "E_Hook_High_R" );
				break;
			case 3 :
				m_Animator.PlayInFixedTime( "E_Hook_Mid_R" );
				break;
		}
		
		m_Animator.SetInteger( "iStep", 2 );
		m_csMotionBlur.enabled = true;

		Time.timeScale = 0.2f;

		m_csPlayer.Activate_Timer( iRan, true );
		m_csPlayer.Set_bIsStillMoving( true );

		// Attack audio is enabled only when the saved sound option is on; Set_timeScale disables
		// it again.
		if( Data_Base.m_Inst.m_Info_1_0.bSound ){ m_AudioSource.enabled = true; }
	}

	public void Set_timeScale( float _fScale )
	{
		m_csMotionBlur.enabled = false;
		Time.timeScale = _fScale;
		m_csPlayer.Is_Defense();
		m_AudioSource.enabled = false;
	}

	private void Check_Beaten()
	{
		// Hits count only at step 2 or above; before that, a set hit flag is left pending.
		if( m_Animator.GetInteger( "iStep" ) < 2 ){ return; }
		if( m_csPlayer.Get_bHit() ){ Beaten(); }
	}

	private void Update_Detect()
	{
		// After this method sets step 1, this return keeps detection from firing again.
		if( 0 < m_Animator.GetInteger( "iStep" ) ){ return; }
		
		// For example, enemy z 10.75 and player z 10.0 differ by 0.75, which is not above 0.8, so
		// the encounter starts.
		if( 0.8f < (m_Transform.position.z - m_tfTarget.position.z) ){ return; }

		m_Animator.SetInteger( "iStep", 1 );
		m_csPlayer.Set_vMoveDir( Vector3.zero );
		m_csPlayer.Set_bIsStillMoving( true );

		// Lights children 0 to m_iHP-1, so the life box needs at least m_iHP children.
		for( int i = 0; i < m_iHP; ++i )
		{
			m_tfLifeBox.GetChild( i ).gameObject.SetActive( true );
		}
	}

	private void Update_Revision()
	{
		// Each frame spends 0.5*dt of budget and moves the same distance forward, so one Revision
		// call (0.069535) moves about 0.07 units over roughly 0.14 s. Once the budget passes zero,
		// z snaps to 0.7 ahead of the player.
		if( 0.0f < m_fRevision )
		{
			m_fRevision -= Time.deltaTime * 0.5f;
			if( m_fRevision < 0.0f )
			{
				m_fRevision = 0.0f;
				m_Transform.position = new Vector3( m_Transform.position.x, m_Transform.position.y, (m_tfTarget.position.z + 0.7f) );
			}
			else
			{ m_Transform.position += Vector3.forward * Time.deltaTime * 0.5f; }
		}
	}

	private void Inst_Blood( Vector3 _vPos, float _fAngle )
	{
		// Only yaw is set; Beaten chooses the height and angle per punch.
		Quaternion qRotation = Quaternion.Euler( new Vector3( 0.0f, _fAngle, 0.0f ) );
		Instantiate( m_objBlood, _vPos, qRotation );

		Audio_Base.m_Inst.Play_Effect( "Blood", 1.0f, 0.0f );
	}

	public void Inst_Blood_Floor()
	{
		// Sets the player's move direction forward, lays the floor decal at y 0.05 under the
		// enemy, then begins the sink sequence.
		m_csPlayer.Set_vMoveDir( Vector3.forward );
		Vector3 vPos = m_Transform.position;
		vPos.y = 0.05f;
		Instantiate( m_objBloodFloor, vPos, Quaternion.identity );
		StartCoroutine( DestroyStep() );
	}

	private void Beaten()
	{
		// A Critical_High hit empties HP at once and hides every starting icon. Any other hit
		// costs one point and hides the icon at the new HP index: for example, HP 3 becomes 2 and
		// child 2 is hidden.
		if( Player_Ctrl.STATE.Critical_High.Equals( m_csPlayer.Get_eState() ) )
		{
			m_iHP = 0;
			for( int i = 0; i < m_iGold; ++i )
			{ m_tfLifeBox.GetChild( i ).gameObject.SetActive( false ); }
		}
		else
		{
			--m_iHP;
			m_tfLifeBox.GetChild( m_iHP ).gameObject.SetActive( false );
		}

		// A critical always reaches this branch because HP was set to 0, which is why only this
		// switch handles Critical_High.
		if( 0.Equals( m_iHP ) )
		{
			Audio_Base.m_Inst.Play_Effect( "E03_Die", 1.0f, 0.0f );
			// High hooks bleed at y 1.55 with ±45° yaw and mid hooks at y 1.024 with ±110°; both
			// mid hooks share death step 5.
			switch( m_csPlayer.Get_eState() )
			{
				case Player_Ctrl.STATE.Hook_High_L :
					m_Animator.SetInteger( "iStep", 3 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), 45.0f );
					break;
				case Player_Ctrl.STATE.Hook_High_R :
					m_Animator.SetInteger( "iStep", 4 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), -45.0f );
					break;
				case Player_Ctrl.STATE.Hook_Mid_L :
					m_Animator.SetInteger( "iStep", 5 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), -110.0f );
					break;
				case Player_Ctrl.STATE.Hook_Mid_R :
					m_Animator.SetInteger( "iStep", 5 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), 110.0f );
					break;
				case Player_Ctrl.STATE.Critical_High :
					m_Animator.SetInteger( "iStep", 3 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), 45.0f );
					break;
			}

			// Clearing the player's hit flag stops Check_Beaten from applying the same hit next
			// frame.
			m_csPlayer.Set_bHit( false );
			m_bDie = true;

			Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
			Data_Base.m_Inst.m_Info_1_0.iGold  += m_iGold;
			Data_Base.m_Inst.Save();
			m_csPlayer.Renewal_Gold_Text_DieIdx( true );
		}
		else
		{
			Audio_Base.m_Inst.Play_Effect( "E03_Beaten", 2.0f, 0.0f );
			switch( m_csPlayer.Get_eState() )
			{
				case Player_Ctrl.STATE.Hook_High_L :
					m_Animator.SetInteger( "iStep", 6 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), 45.0f );
					break;
				case Player_Ctrl.STATE.Hook_High_R :
					m_Animator.SetInteger( "iStep", 7 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.55f, m_Transform.position.z ), -45.0f );
					break;
				case Player_Ctrl.STATE.Hook_Mid_L :
					m_Animator.SetInteger( "iStep", 8 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), -110.0f );
					break;
				case Player_Ctrl.STATE.Hook_Mid_R :
					m_Animator.SetInteger( "iStep", 9 );
					Inst_Blood( new Vector3( m_Transform.position.x, 1.024f, m_Transform.position.z ), 110.0f );
					break;
			}

			m_csPlayer.Set_bHit( false );
		}
	}

	IEnumerator DestroyStep()
	{
		// WaitForSeconds uses scaled time, so slow motion stretches it. After 6 s the body sinks
		// at 0.2 units/s for 4 s (about 0.8 units), then the object is deactivated.
		yield return new WaitForSeconds( 6.0f );
		m_vDown.y = -0.2f;

		yield return new WaitForSeconds( 4.0f );
		gameObject.SetActive( false );
	}

	public void Revision()
	{
		m_fRevision += 0.069535f;
	}

	public void Hit_Target()
	{
		// Successful defences count m_iVirtualHP down. Reaching 0, or a critical index of 2,
		// clears the player's still-moving flag and refills the count. With m_iConVirtualHP 2, the
		// second success in a row releases the player. Any failed defence refills the count.
		if( m_csPlayer.Get_bSucessDef() )
		{
			--m_iVirtualHP;
			if( 2.Equals( m_csPlayer.Get_iCriticalIdx() ) ){ m_iVirtualHP = 0; }
			if( m_iVirtualHP <= 0 )
			{
				m_csPlayer.Set_bIsStillMoving( false );
				m_iVirtualHP = m_iConVirtualHP;
			}
		}
		else
		{ m_iVirtualHP = m_iConVirtualHP; }

		// Called whether or not the defence succeeded.
		m_csPlayer.Beaten();

		Audio_Base.m_Inst.Play_Effect( "E03_Hit", 1.0f, 0.0f );
	}

	public void Active_Block_Effect(){ m_csPlayer.Active_Block_Effect(); }

	public void Active_Critical_Chance(){ m_csPlayer.Set_iActiveCritical( 1 ); }

	public void Set_Idle()
	{
		m_Animator.SetInteger( "iStep", 1 );
		m_Animator.PlayInFixedTime( "E_Idle" );
	}

	public void End_Attack()
	{
		// After a successful defence the enemy attacks again at once; otherwise it plays the idle
		// clip without changing iStep.
		if( m_csPlayer.Get_bSucessDef() )
		{ Set_Attack(); }
		else
		{ m_Animator.PlayInFixedTime( "E_Idle" ); }
	}

	/// <summary>
	/// Appends the index to "Down_0", so 2 gives "Down_02".
	/// </summary>
	public void Audio_Down( int _iIndex ){ Audio_Base.m_Inst.Play_Effect( "Down_0" + _iIndex.ToString(), 1.5f, 0.0f ); }
}
