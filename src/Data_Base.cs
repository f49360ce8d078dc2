/*
 * Holds the saved game record and the lobby's story choice in one object that outlives scene
 * loads. The first instance to wake becomes the shared instance and, if the XML file under the
 * persistent data path exists, loads the record from it. Later instances destroy themselves. Save
 * rewrites that file with the whole record.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

// 저장되는 게임 정보
[System.Serializable]
public class Info_1_0
{
    public bool bSound = true;
    public int iCurStage = 0;
    public int iCurHP = 3;
    public int iMaxHP = 3;
    public int iGold = 0;
    public int iScore = 0;
    // Show_Ads resets the counter to 2 after an ad.
    public int iAdCount = 2;
}

public class Data_Base : MonoBehaviour
{
    /*
     *변수 초기화
     */
    // 싱글톤
    public static Data_Base m_Inst = null;
    // 저장되는 정보
    public Info_1_0 m_Info_1_0 = new Info_1_0();
    // 로비에서 고른 스토리 (저장하지 않음)
    public bool m_bIsStoryMode;
    public int m_iStoryIndex;

    void Awake ()
    {
        // 싱글톤 처리
        if (null == m_Inst)
        {
            m_Inst = this;
        }
        else
        {
            // A later copy removes itself before loading, so the first instance's record stays the
            // one in use.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // 저장된 정보가 있으면 불러오기
        if (File.Exists(Get_Path()))
        {
            using (FileStream stream = File.OpenRead(Get_Path()))
            {
                m_Info_1_0 = (Info_1_0)new XmlSerializer(typeof(Info_1_0)).Deserialize(stream);
            }
        }
    }

    // 저장
    public void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream stream = File.Create(Get_Path()))
        {
            new XmlSerializer(typeof(Info_1_0)).Serialize(stream, m_Info_1_0);
        }
    }

    private string Get_Path()                           {   return Path.Combine(Application.persistentDataPath, "Info_1_0.xml");   }
}
