using UnityEngine;
using UnityEngine.UI;

public class Command_Ctrl : MonoBehaviour
{
    /*
     *변수 초기화
     */
    // 손 모양 이미지 (0 ~ 3)
    public Sprite[] m_stHands = new Sprite[4];
    private Player_Ctrl m_csPlayer;
    // 연계기 입력줄
    private Transform m_tfPrompt;
    // 보스의 연계기
    private int[] m_iComboBox;
    // 입력한 개수
    private int m_iTypedIdx;
    private bool m_bIsSuccess;
    private bool m_bIsOpen;

    void Start ()
    {
        m_csPlayer = GameObject.Find("Player").GetComponent<Player_Ctrl>();
        m_tfPrompt = transform.GetChild(0);
    }

    // 연계기 설정
    public void Set_ComboBox(int[] _iBox)               {   m_iComboBox = _iBox;    }
    // 연계기를 모두 입력했는지
    public bool Get_bIsSuccess()                        {   return m_bIsSuccess;    }

    // 입력줄 열기
    public void Activate()
    {
        m_tfPrompt.gameObject.SetActive(true);
        // One Image per move, five at most; the ones not needed are hidden.
        for (int i = 0; i < m_tfPrompt.childCount; ++i)
        {
            GameObject objMove = m_tfPrompt.GetChild(i).gameObject;
            objMove.SetActive(i < m_iComboBox.Length);
            if (i < m_iComboBox.Length)
            {
                Image imgMove = objMove.GetComponent<Image>();
                imgMove.sprite = m_stHands[m_iComboBox[i]];
                imgMove.color = Color.white;
            }
        }

        m_iTypedIdx = 0;
        m_bIsSuccess = false;
        m_bIsOpen = true;
        m_csPlayer.Set_bActiveCommand(false);
    }

    // 손 버튼 입력
    public void Set_iSelIndex(int _iSelIndex)
    {
        if (false == m_bIsOpen)
        {
            return;
        }
        // A wrong press fails the combo; nothing more counts until the next Activate.
        if (m_iComboBox[m_iTypedIdx] != _iSelIndex)
        {
            m_bIsOpen = false;
            return;
        }
        m_tfPrompt.GetChild(m_iTypedIdx).GetComponent<Image>().color = Color.white * 0.5f;
        ++m_iTypedIdx;

        // 모두 입력하면 플레이어가 연계기대로 막음
        if (m_iComboBox.Length <= m_iTypedIdx)
        {
            m_bIsOpen = false;
            m_bIsSuccess = true;
            m_csPlayer.Set_iComboBox(m_iComboBox);
            m_csPlayer.Set_bActiveCommand(true);
        }
    }

    // 슬로우 모션이 끝나면 입력줄 닫기
    public void End_Time()
    {
        m_bIsOpen = false;
        m_tfPrompt.gameObject.SetActive(false);
    }

    // 보스 처치 후 다음 스테이지
    public void Next_Stage()
    {
        ++Data_Base.m_Inst.m_Info_1_0.iCurStage;
        Data_Base.m_Inst.Save();
    }
}
