// Test helper: a new start of the engine with the example's host, a save folder of its own, the
// printed lines captured, and the player's answers given by a function of what the prompt shows.
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    private sealed class Answers : TextReader
    {
        private readonly Func<string> m_fnAnswer;
        public Answers(Func<string> _fnAnswer)              { m_fnAnswer = _fnAnswer; }
        public override string ReadLine()                   { return m_fnAnswer(); }
    }

    public static readonly string SAVE_DIR = Path.Combine(Path.GetTempPath(), "game-tests");
    private readonly TextWriter m_OldOut = Console.Out;
    private readonly StringWriter m_Out = new StringWriter();
    public readonly Game_Host m_Host;

    // _fnAnswer answers each prompt; null ends the input. The save, if given, is written first.
    public Play(Func<Play, string> _fnAnswer = null, Action<Info_1_0> _save = null, bool _bKeepSave = false)
    {
        Frame_Loop.Reset();
        Data_Base.m_Inst = null;
        Audio_Base.m_Inst = null;
        Gamecenter_Ctrl.m_Inst = null;
        Application.persistentDataPath = SAVE_DIR;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.systemLanguage = SystemLanguage.English;
        if (!_bKeepSave && Directory.Exists(SAVE_DIR))
        {
            Directory.Delete(SAVE_DIR, true);
        }
        if (null != _save)
        {
            Info_1_0 info = new Info_1_0();
            _save(info);
            Directory.CreateDirectory(SAVE_DIR);
            using (FileStream stream = File.Create(Path.Combine(SAVE_DIR, "Info_1_0.xml")))
            {
                new XmlSerializer(typeof(Info_1_0)).Serialize(stream, info);
            }
        }
        Console.SetOut(m_Out);
        m_Host = new Game_Host(new Answers(() => null == _fnAnswer ? null : _fnAnswer(this)));
    }

    public string Output => m_Out.ToString();
    public Info_1_0 Info => Data_Base.m_Inst.m_Info_1_0;
    public Player_Ctrl Player => m_Host.m_Scene.m_csPlayer;
    public bool Prompt(string _strText)                     { return m_Host.m_strPrompt.Contains(_strText); }

    public Info_1_0 Saved()
    {
        using (FileStream stream = File.OpenRead(Path.Combine(SAVE_DIR, "Info_1_0.xml")))
        {
            return (Info_1_0)new XmlSerializer(typeof(Info_1_0)).Deserialize(stream);
        }
    }

    // The hand that blocks the last strike, as the game's hands are laid out.
    public string Block()
    {
        int iStrike = m_Host.m_iLastStrike;
        return (Info.iCurStage < 3 ? (iStrike < 2 ? 1 : 3) : iStrike).ToString();
    }

    // The hand that does not block it
    public string Miss()                                    { return ((int.Parse(Block()) + 2) % 4).ToString(); }

    // The printed lines that hold _strText
    public int Count(string _strText)
    {
        int iCount = 0;
        foreach (string strLine in Output.Split('\n'))
        {
            iCount += strLine.Contains(_strText) ? 1 : 0;
        }
        return iCount;
    }

    public void Dispose()                                   { Console.SetOut(m_OldOut); }
}
