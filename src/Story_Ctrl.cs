/*
 * Plays a short illustrated story between stages: two image panels fade in and out while two text
 * boxes type out lines, then the screen fades to black and another scene loads. Start picks the
 * story from a one-time story-mode request or from the current stage, loads its four sprites and
 * dialogue, and launches the Step timeline coroutine. Step only sets fade directions and starts
 * typing coroutines. Update applies those directions every frame, and when the black fade reaches
 * full opacity it triggers the scene change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Story_Ctrl : MonoBehaviour
{
    public GameObject m_objWanted;

    public Image m_imgBlack;
    public Image[] m_Image = new Image[2];

    /// <summary>
    /// Replaced in Start by the sprites loaded for the chosen story; Step uses indices 0 to 3.
    /// </summary>
    public Sprite[] m_Sprite = new Sprite[4];

    public Text[] m_Text = new Text[2];

    /// <summary>
    /// Rows are story indices 0 to 3, and columns are the four lines Step shows in order.
    /// </summary>
    private string[,] m_strDialogue = new string[4, 4];

    private Color[] m_clrImage = new Color[2];
    private Color[] m_clrText = new Color[2];
    private Color m_clrBlack = Color.clear;

    /// <summary>
    /// Fade direction per panel: 1 fades in, −1 fades out, 0 holds; the update methods reset it to
    /// 0 when a fade ends.
    /// </summary>
    private int[] m_iImageDir = new int[2];
    private int[] m_iTextDir = new int[2];
    private int m_iBlackDir;

    private int m_iStoryIdx;

    private bool m_bGotoLobby = false;


    void Start ()
    {
        // The story-mode request is used up here so it does not replay, and it always returns to
        // the lobby afterwards.
        if ( Data_Base.m_Inst.m_bIsStoryMode )
        {
            Data_Base.m_Inst.m_bIsStoryMode = false;

            m_iStoryIdx    = Data_Base.m_Inst.m_iStoryIndex;
            m_bGotoLobby = true;
        }
        else
        {
            // Only stages 0, 3, 6 and 8 map to a story; any other stage keeps the default index 0.
            // The stage 8 story is the last one and leads to the lobby.
            switch ( Data_Base.m_Inst.m_Info_1_0.iCurStage )
            {
                case 0:
                m_iStoryIdx = 0;
                break;

                case 3:
                m_iStoryIdx = 1;
                break;

                case 6:
                m_iStoryIdx = 2;
                break;

                case 8:
                m_iStoryIdx    = 3;
                m_bGotoLobby = true;
                break;
            }
        }



        // The folder name ends with the story index, such as Story_2, and it must hold at least
        // four sprites.
        m_Sprite = Resources.LoadAll<Sprite>( "Image/Story/Story_" + m_iStoryIdx );

        m_Image[ 0 ].sprite = m_Sprite[ 0 ];
        m_Image[ 1 ].sprite = m_Sprite[ 1 ];



        for ( int i = 0; i < 2; ++i )
        {
            // Panels start invisible and wait for Step to fade them in; text starts opaque but
            // empty.
            m_clrImage[ i ] = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
            m_clrText [ i ] = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

            m_iImageDir[ i ]= 0;
            m_iTextDir[ i ] = 0;

            if ( SystemLanguage.Korean == Application.systemLanguage )
            {
                m_Text[ i ].fontSize = 35;
            }
            else
            {
                m_Text[ i ].fontSize = 30;
            }
        }

        Init_Dialogue();

        StartCoroutine( Step() );
    }

    void Update ()
    {
        Update_Image_Color();
        Update_Text_Color();
        Update_Black();
    }

    void Update_Image_Color()
    {
        for ( int i = 0; i < 2; ++i )
        {
            // Alpha moves at one unit per second, so a full fade takes about 1 s; each bound is
            // clamped only when moving toward it, and then the direction is cleared.
            m_clrImage[ i ].a += Time.deltaTime * m_iImageDir[ i ];

            if ( 1.0f <= m_clrImage[ i ].a && 0 < m_iImageDir[ i ] )
            {
                m_clrImage[ i ].a = 1.0f;
                m_iImageDir[ i ]  = 0;
            }

            if ( 0.0f >= m_clrImage[ i ].a && 0 > m_iImageDir[ i ] )
            {
                m_clrImage[ i ].a = 0.0f;
                m_iImageDir[ i ]  = 0;
            }

            m_Image[ i ].color = m_clrImage[ i ];
        }
    }

    void Update_Text_Color()
    {
        for ( int i = 0; i < 2; ++i )
        {
            m_clrText[ i ].a += Time.deltaTime * m_iTextDir[ i ];

            if ( 1.0f <= m_clrText[ i ].a && 0 < m_iTextDir[ i ] )
            {
                m_clrText[ i ].a = 1.0f;
                m_iTextDir[ i ]  = 0;
            }

            if ( 0.0f >= m_clrText[ i ].a && 0 > m_iTextDir[ i ] )
            {
                m_clrText[ i ].a = 0.0f;
                m_iTextDir[ i ]  = 0;
            }

            m_Text[ i ].color = m_clrText[ i ];
        }
    }

    void Update_Black()
    {
        // The black overlay has no clamp: once it reaches full opacity the scene loads, scene 1
        // after the final or requested story and scene 3 otherwise.
        m_clrBlack.a += Time.deltaTime * m_iBlackDir;

        if ( 1.0f <= m_clrBlack.a )
        {
            if ( m_bGotoLobby )
            {
                SceneManager.LoadScene( 1 );
            }
            else
            {
                SceneManager.LoadScene( 3 );
            }
        }

        m_imgBlack.color = m_clrBlack;
    }



    void Init_Dialogue()
    {
        if ( SystemLanguage.Korean == Application.systemLanguage ) // 한국어
        {
            m_strDialogue[ 0, 0 ] = "나는 정당방위 상황에서만 공격할 수 있게 입력된 산업용 로봇이다.";
		    m_strDialogue[ 0, 1 ] = "어느 날 일을 마치고 집에 가는 도중에\n내 몸에서 뜨거운 감정이 느껴졌다..";
		    m_strDialogue[ 0, 2 ] = "... 정신을 차리고 보니   \n내 앞에 사람이 쓰러져있었다.";
		    m_strDialogue[ 0, 3 ] = "수배자가 된 나는 \n무작정 어둠 속으로 향했다....";

		    m_strDialogue[ 1, 0 ] = "얼마나 걸었을까.. 꽤 먼 곳까지\n도망쳤다고 생각했는데...";
		    m_strDialogue[ 1, 1 ] = "길이 익숙하다. 방금 지나온 길인 것 같다.";
		    m_strDialogue[ 1, 2 ] = "내 의식은 아직도 혼란 속에 있는듯하다.";
		    m_strDialogue[ 1, 3 ] = "하지만 기계적으로 행동하던 몸은 점점\n나아지고 있다.";

		    m_strDialogue[ 2, 0 ] = "의식이 점점 또렷해진다..\n영혼이 벅차오른다!";
		    m_strDialogue[ 2, 1 ] = "슬로우 모션처럼 보이던 것들이\n빠르게 다가온다.";
		    m_strDialogue[ 2, 2 ] = "그들이 나를 잡기위해 모든 길목을\n지키고 있다.";
            m_strDialogue[ 2, 3 ] = "이러다가 곧 체포 될 것 같다.\n일단 이 곳을 빠져나가자!";

		    m_strDialogue[ 3, 0 ] = "기억 한켠에 있던 것이 떠오른다. ";
		    m_strDialogue[ 3, 1 ] = "누군가가 내게 생명을 불어넣어 줬다.";
		    m_strDialogue[ 3, 2 ] = "이유를 물어보고 싶었지만,\n물어볼 수 없었다.";
		    m_strDialogue[ 3, 3 ] = "그래.. 지금이라도 그를 찾아가 보자!\n... - 시즌 1 종료 -";
        }
        else
        {
            m_strDialogue[ 0, 0 ] = "I am an industrial robot that can \nattack in a self-defense situation.";
		    m_strDialogue[ 0, 1 ] = "One day I felt hot feeling in my body\nas I was going home after work.";
		    m_strDialogue[ 0, 2 ] = "... A person is dead when i wake up.";
		    m_strDialogue[ 0, 3 ] = "I became a criminal,\nThen i went into the darkness...";
		    
			m_strDialogue[ 1, 0 ] = "I thought I had succeeded in\nrunning away.";
			m_strDialogue[ 1, 1 ] = "But I was still in the same place.";
			m_strDialogue[ 1, 2 ] = "I'm still confused.";
			m_strDialogue[ 1, 3 ] = "But Body condition is getting better.";

			m_strDialogue[ 2, 0 ] = "Now Soul condition is clear";
			m_strDialogue[ 2, 1 ] = "Things that seem slower\nnow look faster.";
			m_strDialogue[ 2, 2 ] = "There are many enemies ahead.";
			m_strDialogue[ 2, 3 ] = "Let's get out of here.";

			m_strDialogue[ 3, 0 ] = "I remember last time.";
			m_strDialogue[ 3, 1 ] = "Someone gave me Soul";
			m_strDialogue[ 3, 2 ] = "I tried to ask why,\nbut I fainted.";
			m_strDialogue[ 3, 3 ] = "Let's find him\n... - season 1 end. -";
        }
    }

    IEnumerator Show_Dialogue( int _iPos, int _iIndex )
    {
        float fSpeed = 0.05f;

        // Korean lines type at half the default speed, 0.1 s per character.
        if ( SystemLanguage.Korean == Application.systemLanguage )
        {
            fSpeed = 0.1f;
        }

	    m_Text[ _iPos ].text    = string.Empty;
	    // Reset to opaque white so a box that faded out earlier shows the new line at once.
	    m_clrText[ _iPos ]      = Color.white;
	    m_Text[ _iPos ].color   = m_clrText[ _iPos ];

	    // Running to Length + 1 reveals prefixes from empty up to the full line; a 10-character
	    // line takes 11 steps, 0.55 s at the default speed or 1.1 s in Korean.
	    for ( int i = 0; i < ( m_strDialogue[ m_iStoryIdx, _iIndex ].Length + 1 ); ++i )
	    {
		    yield return new WaitForSeconds( fSpeed );
		    m_Text[ _iPos ].text = m_strDialogue[ m_iStoryIdx, _iIndex ].Substring( 0, i );

		    Audio_Base.m_Inst.Play_Effect("Typing", 1.0f, 0.0f );
	    }

	    Audio_Base.m_Inst.Play_Effect("Typing_End", 2.0f, 0.0f );
    }

    IEnumerator Step()
    {
        yield return new WaitForSeconds( 1.0f );

        m_iImageDir[ 0 ] = 1;
	    Audio_Base.m_Inst.Play_BGM("Story", 1.0f );
        Audio_Base.m_Inst.Fade_Audio( true, 0.25f );

	    yield return new WaitForSeconds( 1.5f );

        m_iTextDir[ 0 ]  = 1;
	    StartCoroutine( Show_Dialogue( 0, 0 ) );

        yield return new WaitForSeconds( 5.0f );

        m_iImageDir[ 1 ] = 1;

        yield return new WaitForSeconds( 1.5f );

        m_iTextDir[ 1 ]  = 1;
        StartCoroutine( Show_Dialogue( 1, 1 ) );

        yield return new WaitForSeconds( 6.0f );

        for ( int i = 0; i < 2; ++i )
        {
            m_iImageDir[ i ] = -1;
            m_iTextDir[ i ]  = -1;
        }

        // The 1 s wait matches the fade-out length, so the sprite swap happens on an invisible
        // panel.
        yield return new WaitForSeconds( 1.0f );

        m_Image[ 0 ].sprite = m_Sprite[ 2 ];
        m_iImageDir[ 0 ] = 1;

        yield return new WaitForSeconds( 1.5f );

        m_iTextDir[ 0 ]  = 1;
        StartCoroutine( Show_Dialogue( 0, 2 ) );

        yield return new WaitForSeconds( 5.0f );

        m_Image[ 1 ].sprite = m_Sprite[ 3 ];
        m_iImageDir[ 1 ] = 1;

        // The first story adds a 1.5 s pause and stamps the wanted poster before the last line.
        if ( 0.Equals( m_iStoryIdx ) )
        {
            yield return new WaitForSeconds( 1.5f );

            m_objWanted.SetActive( true );

            Audio_Base.m_Inst.Play_Effect("Stamp", 6.0f, 0.0f );
        }

        yield return new WaitForSeconds( 1.5f );

        m_iTextDir[ 1 ] = 1;
        StartCoroutine( Show_Dialogue( 1, 3 ) );

        // The closing story holds its last line for 8 s instead of 5 s before the black fade and
        // the music fade-out start.
        if ( 3.Equals( m_iStoryIdx ) )
        {
            yield return new WaitForSeconds( 8.0f );

            m_iBlackDir = 1;

            Audio_Base.m_Inst.Fade_Audio( false, 1.0f );
        }
        else
        {
            yield return new WaitForSeconds( 5.0f );

            m_iBlackDir = 1;

            Audio_Base.m_Inst.Fade_Audio( false, 1.0f );
        }
    }
}
