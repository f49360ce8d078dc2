/*
 * Runs one melee enemy whose state is the Animator integer "iStep". It waits until the player is
 * within 0.7 units in z, then attacks with one of two elbows or two hooks, each with its own
 * slow-motion Time.timeScale. Update applies any sinking velocity every frame; while alive, it
 * also resolves a pending player hit, runs the one-time detection and spends the drift budget that
 * Revision adds. Beaten strips life-box icons and, at zero HP, picks a death step, banks m_iGold
 * into score and gold and saves. Set_timeScale undoes the slow motion and blur, and
 * Inst_Blood_Floor begins the timed sink and deactivate.
 */
using UnityEngine;
using System.Collections;

public class Enemy_4_Ctrl : MonoBehaviour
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
	/// Stays zero until DestroyStep gives it a downward y speed.
	/// </summary>
	private Vector3 m_vDown = Vector3.zero;
	/// <summary>
	/// Drift budget in units, added by Revision and spent at 0.5 units per second.
	/// </summary>
	private float m_fRevision;
	/// <summary>
	/// Starting HP, kept after damage: the death reward and the icon count a critical hides.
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
	}

	private void Update()
	{
		// This runs before the m_bDie check so the body keeps sinking after death.
		m_Transform.position += m_vDown * Time.deltaTime;
		if( m_bDie ){ return; }
		Check_Beaten();
		Update_Detect();
		Update_Revision();
	}

	public void Set_Attack()
	{
		// If the player is dead, the enemy returns to step 1 and does not attack.
		if( m_csPlayer.Get_bDie() )
		{
			m_Animator.SetInteger( "iStep", 1 );
			return;
		}

		// Steps 3 to 9 are death or hit reactions from Beaten, which an attack must not override.
		if( 2 < m_Animator.GetInteger( "iStep" ) ){ return; }

		// iRan is 0 to 3. For example, 2 plays the right elbow at 0.15, the slowest scale; the
		// hooks run at 0.3.
		int iRan = Random.Range( 0, 4 );
		switch( iRan )
		{
			case 0 :
				m_Animator.PlayInFixedTime( "E_Elbow_High_L" );
				Time.timeScale = 0.2f;
				break;
			case 1 :
				m_Animator.PlayInFixedTime( "E_Hook_Mid_L" );
				Time.timeScale = 0.3f;
				break;
			case 2 :
				m_Animator.PlayInFixedTime( "E_Elbow_High_R" );
				Time.timeScale = 0.15f;
				break;
			case 3 :
				m_Animator.PlayInFixedTime( "E_Hook_Mid_R" );
				Time.timeScale = 0.3f;
				break;
		}
		
		m_Animator.SetInteger( "iStep", 2 );
		m_csMotionBlur.enabled = true;

		m_csPlayer.Activate_Timer( iRan, true );

		// Audio plays only if the saved sound option is on; Set_timeScale turns it off.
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
		// Hits count only from step 2 upward; earlier, the player's hit flag stays pending.
		if( m_Animator.GetInteger( "iStep" ) < 2 ){ return; }
		if( m_csPlayer.Get_bHit() ){ Beaten(); }
	}

	private void Update_Detect()
	{
		// After detection sets step 1, this return stops it from running again.
		if( 0 < m_Animator.GetInteger( "iStep" ) ){ return; }
		
		// For example, enemy z 5.65 and player z 5.0 give 0.65, within 0.7, so the encounter
		// starts.
		if( 0.7f < (m_Transform.position.z - m_tfTarget.position.z) ){ return; }

		m_Animator.SetInteger( "iStep", 1 );
		m_csPlayer.Set_vMoveDir( Vector3.zero );

		// Lights children 0 to m_iHP-1; the life box needs that many children.
		for( int i = 0; i < m_iHP; ++i )
		{
			m_tfLifeBox.GetChild( i ).gameObject.SetActive( true );
		}
	}

	private void Update_Revision()
	{
		// One Revision call (0.069535) drifts the enemy about 0.07 units forward over roughly 0.14
		// s, after which z snaps to 0.7 ahead of the player.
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
		Quaternion qRotation = Quaternion.Euler( new Vector3( 0.0f, _fAngle, 0.0f ) );
		Instantiate( m_objBlood, _vPos, qRotation );

		Audio_Base.m_Inst.Play_Effect( "Blood", 1.0f, 0.0f );
	}

	public void Inst_Blood_Floor()
	{
		m_csPlayer.Set_vMoveDir( Vector3.forward );
		Vector3 vPos = m_Transform.position;
		vPos.y = 0.05f;
		Instantiate( m_objBloodFloor, vPos, Quaternion.identity );
		StartCoroutine( DestroyStep() );
	}

	private void Beaten()
	{
		// A critical zeroes HP and hides all starting icons. A normal hit takes one point and
		// hides the icon at the new index: HP 2 becomes 1, hiding child 1.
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

		// Critical hits always land here, so only this switch needs a Critical_High case.
		if( 0.Equals( m_iHP ) )
		{
			Audio_Base.m_Inst.Play_Effect( "E04_Die", 2.0f, 0.0f );
			// High hooks bleed at y 1.55 (±45° yaw), mid hooks at y 1.024 (±110°); both mid hooks
			// share death step 5.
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

			// Clearing the hit flag stops Check_Beaten from repeating this hit next frame.
			m_csPlayer.Set_bHit( false );
			m_bDie = true;

			Data_Base.m_Inst.m_Info_1_0.iScore += m_iGold;
			Data_Base.m_Inst.m_Info_1_0.iGold  += m_iGold;
			Data_Base.m_Inst.Save();
			m_csPlayer.Renewal_Gold_Text_DieIdx( true );
		}
		else
		{
			Audio_Base.m_Inst.Play_Effect( "E04_Beaten", 2.0f, 0.0f );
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
		yield return new WaitForSeconds( 6.0f );
		// The delays use scaled time. After 6 s the body sinks at 0.2 units/s for 4 s, about 0.8
		// units, then the object is deactivated.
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
		// Always calls the player's Beaten, whatever the defence result.
		m_csPlayer.Beaten();

		Audio_Base.m_Inst.Play_Effect( "E04_Hit", 1.0f, 0.0f );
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
		// Goes idle only below step 3, so death and hit reactions keep playing; iStep is not
		// changed.
		if( m_Animator.GetInteger( "iStep" ) < 3 )
		{ m_Animator.PlayInFixedTime( "E_Idle" ); }
	}

	/// <summary>
	/// Appends the index to "Down_0", so 1 gives "Down_01".
	/// </summary>
	public void Audio_Down( int _iIndex ){ Audio_Base.m_Inst.Play_Effect( "Down_0" + _iIndex.ToString(), 1.5f, 0.0f ); }
}
