/*
 * Counts the foes beaten in this stage: zero at the start, and one more for each Add_DieIdx call.
 */
using UnityEngine;

public class Stage_Ctrl : MonoBehaviour
{
    // 이번 스테이지에서 처치한 적의 수
    private int m_iDieIdx;

    public int Get_DieIdx()                             {   return m_iDieIdx;   }
    public void Add_DieIdx()                            {   ++m_iDieIdx;        }
}
