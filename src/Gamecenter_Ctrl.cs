/*
 * Keeps one GameObject across scene loads that signs the local user in through Unity's Social API
 * at Start and, while signed in, reports the saved score under its leaderboard ID; any later copy
 * destroys itself in Awake.
 */
using UnityEngine;

public class Gamecenter_Ctrl : MonoBehaviour
{
    // 싱글톤
    public static Gamecenter_Ctrl m_Inst = null;
    // 리더보드 아이디
    public string m_strLeaderBoardID;

    void Awake ()
    {
        // 싱글톤 처리
        if (null == m_Inst)
        {
            m_Inst = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
        // 로그인
        Social.localUser.Authenticate((bool _bSuccess) => { });
    }

    // 점수를 리더보드에 올림
    public void Set_LeaderBoard_Info()
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(Data_Base.m_Inst.m_Info_1_0.iScore, m_strLeaderBoardID, (bool _bSuccess) => { });
        }
    }
}
