// The engine's part: runs the frames, fires the animation clips' events as the clips would
// (GameObject.SendMessage), passes on the player's presses read one line per prompt, and prints
// what a player sees; sounds, the ad and the leaderboard print themselves. It holds no game rule.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class Game_Host
{
    private sealed class Foe
    {
        public GameObject m_obj;
        public Animator m_Animator;
        public int m_iStep;
        public string m_strClip = "Walk";
        public float m_fClipTime;
        public bool m_bDown;
    }

    public const float FRAME = 1.0f / 30;
    // A run that has not ended after this much real time stops.
    private const float RUN_LIMIT = 1200;

    private readonly TextReader m_Input;
    private bool m_bInputEnded;
    private float m_fRunTime;
    private readonly Dictionary<string, string> m_dicShown = new Dictionary<string, string>();
    private readonly List<Foe> m_listFoes = new List<Foe>();

    public Game_Scene m_Scene;
    private Story_Ctrl m_csStory;
    private bool m_bLoaded;
    // What the last prompt showed: the strike (0 high left, 1 mid left, 2 high right, 3 mid right)
    // and, for a boss, its combo.
    public int m_iLastStrike = -1;
    public int[] m_iLastCombo;
    public string m_strPrompt;

    // Walking: a step sound at each half unit forward.
    private float m_fLastZ;
    private float m_fWalked;
    private int m_iStepSound;
    // Typed dialogue: the text and the time it last changed.
    private readonly string[] m_strTyped = new string[2];
    private readonly float[] m_fTypedTime = new float[2];
    // The black screen's last alpha, and the camera's rest
    private float m_fLastAlpha = 1;
    private Vector3 m_vCameraRest;

    public Game_Host(TextReader _input)                     { m_Input = _input; }

    // Makes the start-up scene's kept objects and the story scene, then runs it.
    public void Run_Story(int _iStoryIndex = -1)
    {
        Start_Story(_iStoryIndex);
        while (!m_bLoaded && Running())
        {
            Frames(1);
        }
    }

    private bool Running()
    {
        if (RUN_LIMIT <= m_fRunTime)
        {
            Console.WriteLine("The run stops: nothing more happens.");
        }
        return m_fRunTime < RUN_LIMIT;
    }

    public void Start_Story(int _iStoryIndex = -1)
    {
        Scenes.Build_Kept();
        if (0 <= _iStoryIndex)
        {
            // As the lobby does
            Data_Base.m_Inst.m_bIsStoryMode = true;
            Data_Base.m_Inst.m_iStoryIndex = _iStoryIndex;
        }
        m_csStory = Scenes.Build_Story();
    }

    public void Run_Stage(IList<string> _strLineup)
    {
        Start_Stage(_strLineup);
        Run();
    }

    // Plays the stage until a scene loads, or the lineup is beaten and input has ended.
    public void Run()
    {
        while (!m_bLoaded && Running())
        {
            Frames(FRAME);
            Foe foe = m_listFoes.Find(f => !f.m_bDown);
            if (m_bLoaded || m_Scene.m_csPlayer.Get_bDie())
            {
                continue;
            }
            if (null != foe)
            {
                Drive(foe);
                continue;
            }
            Console.WriteLine(m_strPrompt = "The street ahead is clear: menu 1 (lobby) or menu 2?");
            string strLine = Read();
            if (null == strLine)
            {
                return;
            }
            Menu(strLine);
        }
    }

    public void Start_Stage(IList<string> _strLineup)
    {
        Scenes.Build_Kept();
        m_Scene = Scenes.Build_Game(_strLineup);
        foreach (GameObject obj in m_Scene.m_listLineup)
        {
            m_listFoes.Add(new Foe { m_obj = obj, m_Animator = obj.GetComponent<Animator>() });
        }
        m_fLastZ = m_Scene.m_csPlayer.transform.position.z;
        m_vCameraRest = m_Scene.m_csCamera.transform.localPosition;
        m_dicShown["tutorial0"] = m_dicShown["tutorial1"] = false.ToString();
    }

    // Runs frames for _fSeconds of real time, or until a scene loads, and shows what changed.
    public void Frames(float _fSeconds)
    {
        for (float fDone = 0; fDone < _fSeconds && !m_bLoaded; fDone += FRAME)
        {
            m_fRunTime += FRAME;
            if (Frame_Loop.Step(FRAME))
            {
                m_bLoaded = true;
                Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex + " loads");
                return;
            }
            if (null != m_Scene)
            {
                Show_Game();
                Walk();
            }
            if (null != m_csStory)
            {
                Show_Story();
            }
        }
    }

    private void Show(string _strKey, string _strValue, string _strLine)
    {
        m_dicShown.TryGetValue(_strKey, out string strOld);
        if (strOld != _strValue)
        {
            m_dicShown[_strKey] = _strValue;
            if (null != _strLine)
            {
                Console.WriteLine(_strLine);
            }
        }
    }

    private void Show_Story()
    {
        for (int i = 0; i < 2; ++i)
        {
            Image imgPanel = m_csStory.m_Image[i];
            bool bShown = 1 <= imgPanel.color.a;
            Show("panel" + i, bShown + imgPanel.sprite.name, bShown ? "panel " + i + ": " + imgPanel.sprite.name : null);

            // A line is typed out once its text has stood still for longer than a letter takes.
            string strText = m_csStory.m_Text[i].text;
            if (strText != m_strTyped[i])
            {
                m_strTyped[i] = strText;
                m_fTypedTime[i] = Time.time;
            }
            else if (0.3f < Time.time - m_fTypedTime[i] && 0 < strText.Length)
            {
                Show("text" + i, strText, "text " + i + ": " + strText.Replace("\n", " / "));
            }
        }
        Show("wanted", m_csStory.m_objWanted.activeSelf.ToString(), m_csStory.m_objWanted.activeSelf ? "the wanted poster shows" : null);
        bool bBlack = 0 < m_csStory.m_imgBlack.color.a;
        Show("black", bBlack.ToString(), bBlack ? "the screen fades to black" : null);
    }

    private void Show_Game()
    {
        Player_Ctrl csPlayer = m_Scene.m_csPlayer;
        Show("stage", csPlayer.m_txtStage.text, csPlayer.m_txtStage.enabled ? "stage " + csPlayer.m_txtStage.text : null);
        Show("gold", csPlayer.m_txtGold.text, "gold " + csPlayer.m_txtGold.text);

        int iMax = 0, iLost = 0;
        for (int i = 0; i < csPlayer.m_tfLifeBox.childCount; ++i)
        {
            Transform tfLife = csPlayer.m_tfLifeBox.GetChild(i);
            if (tfLife.gameObject.activeSelf)
            {
                ++iMax;
                iLost += tfLife.GetComponent<Image>().sprite == m_Scene.m_stDeadLife ? 1 : 0;
            }
        }
        Show("hearts", iMax + "/" + iLost, "hearts: " + (iMax - iLost) + " of " + iMax);

        string strHands = "";
        for (int i = 0; i < 4; ++i)
        {
            strHands += csPlayer.m_imgHands[i].gameObject.activeSelf ? " " + i : "";
        }
        Show("hands", strHands, "hands shown:" + strHands);

        int iBoxes = 0;
        for (int i = 0; i < m_Scene.m_tfEnemyLifeBox.childCount; ++i)
        {
            iBoxes += m_Scene.m_tfEnemyLifeBox.GetChild(i).gameObject.activeSelf ? 1 : 0;
        }
        Show("boxes", iBoxes.ToString(), "enemy life boxes: " + iBoxes);

        for (int i = 0; i < 2; ++i)
        {
            bool bTutorial = csPlayer.m_objTutorial[i].activeSelf;
            Show("tutorial" + i, bTutorial.ToString(), bTutorial ? "tutorial: block with the hand on the other side (time stops)" : "tutorial: closed");
        }

        float fAlpha = csPlayer.m_Ending.color.a;
        string strScreen = fAlpha <= 0 ? "clear" : 1 <= fAlpha ? "black" : m_fLastAlpha < fAlpha ? "fading to black" : null;
        m_fLastAlpha = fAlpha;
        if (null != strScreen)
        {
            Show("screen", strScreen, "the screen is " + strScreen);
        }

        Transform tfCamera = m_Scene.m_csCamera.transform;
        Vector3 vMoved = tfCamera.localPosition - m_vCameraRest;
        string strCamera = (0.001f < Math.Abs(vMoved.x) + Math.Abs(vMoved.y) ? " shakes" : "")
            + (0.001f < vMoved.z ? " zooms" : "")
            + (tfCamera.rotation != Quaternion.identity ? " turns" : "");
        Show("camera", strCamera, "camera:" + ("" == strCamera ? " at rest" : strCamera));
    }

    // The walk clip's events
    private void Walk()
    {
        float fZ = m_Scene.m_csPlayer.transform.position.z;
        if (m_fLastZ < fZ)
        {
            m_fWalked += fZ - m_fLastZ;
            if (0.5f <= m_fWalked)
            {
                m_fWalked = 0;
                m_Scene.m_csPlayer.gameObject.SendMessage("Step_Sound", m_iStepSound);
                m_iStepSound = 1 - m_iStepSound;
            }
        }
        m_fLastZ = fZ;
    }

    public string Read()
    {
        string strLine = m_bInputEnded ? null : m_Input.ReadLine();
        m_bInputEnded = null == strLine;
        if (!m_bInputEnded)
        {
            Console.WriteLine("> " + strLine);
        }
        return strLine;
    }

    // The in-game menu: "menu 1" to the lobby, "menu 2" the other choice.
    private bool Menu(string _strLine)
    {
        if (!_strLine.StartsWith("menu "))
        {
            return false;
        }
        m_Scene.m_csPlayer.Goto_Scene(int.Parse(_strLine.Substring(5)));
        return true;
    }

    // The opponent's clips: idle ends in Set_Attack, a reaction in Set_Idle or, when down, in the
    // fall's events.
    private void Drive(Foe _foe)
    {
        _foe.m_fClipTime += Time.deltaTime;
        int iStep = _foe.m_Animator.GetInteger("iStep");
        if (iStep != _foe.m_iStep)
        {
            _foe.m_iStep = iStep;
            if (1 == iStep)
            {
                Play(_foe, "Idle");
            }
            else if (3 <= iStep && iStep <= 5 || 10 == iStep)
            {
                _foe.m_bDown = true;
                _foe.m_obj.SendMessage("Audio_Down", 1);
                _foe.m_obj.SendMessage("Inst_Blood_Floor");
                return;
            }
        }
        string strState = _foe.m_Animator.State;
        _foe.m_Animator.State = null;
        if (null != strState)
        {
            Play(_foe, strState);
        }
        // A reaction plays over any other clip until Set_Idle.
        if (6 <= iStep && iStep <= 9 && "Beaten" != _foe.m_strClip)
        {
            Play(_foe, "Beaten");
        }

        if ("Beaten" == _foe.m_strClip && 0.6f <= _foe.m_fClipTime)
        {
            _foe.m_obj.SendMessage("Set_Idle");
        }
        else if (_foe.m_strClip.EndsWith("Idle") && 1.0f <= _foe.m_fClipTime)
        {
            Play(_foe, "Idle");
            _foe.m_obj.SendMessage("Set_Attack");
        }

        // An attack started by Set_Attack, or chained by End_Attack
        while (!m_bLoaded && null != (strState = _foe.m_Animator.State) && (strState.Contains("Hook") || strState.Contains("Elbow")))
        {
            _foe.m_Animator.State = null;
            Attack(_foe, strState);
        }
    }

    private static void Play(Foe _foe, string _strClip)
    {
        _foe.m_strClip = _strClip;
        _foe.m_fClipTime = 0;
    }

    private void Attack(Foe _foe, string _strClip)
    {
        Play(_foe, _strClip);
        GameObject objPlayer = m_Scene.m_csPlayer.gameObject;
        Animator aniPlayer = objPlayer.GetComponent<Animator>();
        m_iLastStrike = _strClip.EndsWith("High_L") ? 0 : _strClip.EndsWith("Mid_L") ? 1 : _strClip.EndsWith("High_R") ? 2 : 3;
        // The wind-up, in slow motion; a boss's clip runs its timer driver from 1 down to 0.
        Transform tfTimer = _foe.m_obj.transform.GetChild(0);
        tfTimer.localPosition = Vector3.right;
        Frames(0.3f);

        Transform tfPrompt = m_Scene.m_csCommand.transform.GetChild(0);
        if (tfPrompt.gameObject.activeSelf)
        {
            Combo(_foe, tfPrompt);
        }
        else if (!_foe.m_obj.name.StartsWith("Boss_"))
        {
            Press(_foe, _strClip);
        }
        if (RUN_LIMIT <= m_fRunTime)
        {
            return;
        }

        tfTimer.localPosition = Vector3.zero;
        Frames(0.1f);
        aniPlayer.State = null;
        _foe.m_obj.SendMessage("Set_timeScale", 1.0f);
        bool bBlock = null != aniPlayer.State && aniPlayer.State.StartsWith("Block");
        _foe.m_obj.SendMessage("Active_Block_Effect");
        Frames(0.1f);
        _foe.m_obj.SendMessage("Hit_Target");
        Frames(0.1f);
        if (bBlock)
        {
            Counter(_foe, objPlayer, aniPlayer);
        }
        _foe.m_obj.SendMessage("End_Attack");
    }

    // An enemy's strike: "h" presses hand h before the critical window, "h!" inside it, an empty
    // line presses nothing; a line naming no hand shown asks again. While the tutorial stops time,
    // a press that it ignores asks again.
    private void Press(Foe _foe, string _strClip)
    {
        Console.WriteLine(m_strPrompt = _foe.m_obj.name + " attacks: " + _strClip + " (strike " + m_iLastStrike + "). Hand 0-3, '!' for critical, empty for none:");
        bool bCritical = false;
        while (true)
        {
            string strLine = Read();
            if (null == strLine && 0 == Time.timeScale)
            {
                Console.WriteLine("The game waits for a press; input has ended.");
                m_fRunTime = RUN_LIMIT;
                break;
            }
            if (null == strLine || Menu(strLine))
            {
                break;
            }
            strLine = strLine.Trim();
            if (0 == strLine.Length)
            {
                if (0 == Time.timeScale)
                {
                    continue;
                }
                break;
            }
            // Only a hand on screen can be pressed.
            if (!int.TryParse(strLine.TrimEnd('!'), out int iHand) || iHand < 0 || 3 < iHand || !m_Scene.m_csPlayer.m_imgHands[iHand].gameObject.activeSelf)
            {
                Console.WriteLine("No such hand on screen; hands shown:" + m_dicShown["hands"]);
                continue;
            }
            if (strLine.EndsWith("!") && !bCritical)
            {
                bCritical = true;
                _foe.m_obj.SendMessage("Active_Critical_Chance");
            }
            m_Scene.m_csPlayer.Set_iSelIndex(iHand);
            if (0 < Time.timeScale)
            {
                break;
            }
        }
        if (!bCritical)
        {
            _foe.m_obj.SendMessage("Active_Critical_Chance");
        }
    }

    // A boss's combo on the prompt: the hands typed in, space-separated.
    private void Combo(Foe _foe, Transform _tfPrompt)
    {
        List<int> listCombo = new List<int>();
        for (int i = 0; i < _tfPrompt.childCount; ++i)
        {
            if (_tfPrompt.GetChild(i).gameObject.activeSelf)
            {
                listCombo.Add(int.Parse(_tfPrompt.GetChild(i).GetComponent<Image>().sprite.name.Substring(5)));
            }
        }
        m_iLastCombo = listCombo.ToArray();
        Console.WriteLine(m_strPrompt = _foe.m_obj.name + " throws a combo: " + string.Join(" ", listCombo) + " (timer " + m_Scene.m_csCommand.transform.GetChild(1).GetComponent<Image>().fillAmount.ToString("0.0") + "). Type it:");
        string strLine = Read();
        if (null == strLine || Menu(strLine))
        {
            return;
        }
        foreach (string strHand in strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (int.TryParse(strHand, out int iHand))
            {
                m_Scene.m_csCommand.Set_iSelIndex(iHand);
            }
        }
    }

    // The player's block clip ends: a push (attack 7) or counters (1 to 6) while End_Attack picks
    // another swing.
    private void Counter(Foe _foe, GameObject _objPlayer, Animator _aniPlayer)
    {
        _objPlayer.SendMessage("End_Defense");
        int iAttack = _aniPlayer.GetInteger("iAttack");
        if (7 == iAttack)
        {
            _objPlayer.SendMessage("Revision", 1);
            _foe.m_obj.SendMessage("Revision");
            Frames(0.2f);
            return;
        }
        while (1 <= iAttack && iAttack <= 6 && !m_bLoaded)
        {
            if (5 <= iAttack)
            {
                _objPlayer.SendMessage("Zoom", 1.0f);
                _objPlayer.SendMessage("RotateY", 30.0f);
            }
            Frames(0.2f);
            _objPlayer.SendMessage("Activate_Hit_Effect");
            _objPlayer.SendMessage("Hit", m_Scene.m_csPlayer.Get_eState());
            Frames(0.2f);
            if (5 <= iAttack)
            {
                _objPlayer.SendMessage("Init_Rotation");
            }
            _objPlayer.SendMessage("End_Attack");
            iAttack = _aniPlayer.GetInteger("iAttack");
        }
    }
}
