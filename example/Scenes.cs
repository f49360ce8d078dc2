// The engine's part: builds the objects of the game's scenes as the Unity editor's scenes hold
// them, with the stand-in engine of stubs/. It holds no game rule.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Handles into one built game scene, filled in by Build_Game so a host or test reaches its scripts
/// without searching by name.
/// </summary>
public sealed class Game_Scene
{
    public Player_Ctrl m_csPlayer;
    public Camera_Ctrl m_csCamera;
    public Command_Ctrl m_csCommand;
    public Stage_Ctrl m_csStage;
    public Transform m_tfEnemyLifeBox;
    public Sprite m_stDeadLife;
    /// <summary>
    /// Opponents in the order given to Build_Game; entry i stands at z = 6 + 4i, so the first at 6
    /// and the second at 10.
    /// </summary>
    public readonly List<GameObject> m_listLineup = new List<GameObject>();
}

public static class Scenes
{
    // The start-up scene's objects, kept across scenes; Data_Base first, as Audio_Base reads it.
    public static void Build_Kept()
    {
        new GameObject("Data_Base").AddComponent<Data_Base>();

        // Inactive until its AudioSource is attached: AddComponent on an active object runs Awake
        // at once, so Audio_Base would wake with m_AudioSource still null; SetActive(true) wakes
        // it with the field set.
        GameObject objAudio = new GameObject("Audio_Base");
        objAudio.SetActive(false);
        objAudio.AddComponent<Audio_Base>().m_AudioSource = objAudio.AddComponent<AudioSource>();
        objAudio.SetActive(true);

        // The object is active, so Awake has already run when the ID is assigned;
        // Set_LeaderBoard_Info reports under this ID.
        new GameObject("Gamecenter_Ctrl").AddComponent<Gamecenter_Ctrl>().m_strLeaderBoardID = "Score";
    }

    public static Story_Ctrl Build_Story()
    {
        GameObject objStory = new GameObject("Story");
        // Kept inactive while its panels, texts and images are wired, so Story_Ctrl's Awake runs
        // only at the SetActive(true) below, with every field filled.
        objStory.SetActive(false);
        Story_Ctrl csStory = objStory.AddComponent<Story_Ctrl>();
        csStory.m_Image = new Image[] { New<Image>("Panel_0", objStory), New<Image>("Panel_1", objStory) };
        csStory.m_Text = new Text[] { New<Text>("Text_0", objStory), New<Text>("Text_1", objStory) };
        csStory.m_imgBlack = New<Image>("Black", objStory);
        csStory.m_objWanted = New<Image>("Wanted", objStory).gameObject;
        csStory.m_objWanted.SetActive(false);
        objStory.SetActive(true);
        return csStory;
    }

    // _strLineup: class names ahead of the player, "Enemy_2:3" giving Enemy_2 an m_iHP of 3.
    public static Game_Scene Build_Game(IList<string> _strLineup)
    {
        Game_Scene scene = new Game_Scene();
        // Every root made by Root starts inactive and is listed here, so no script in the scene
        // wakes until the final loop activates them.
        List<GameObject> listRoots = new List<GameObject>();

        // Prefabs are assets, not in the scene: their holder stays inactive.
        GameObject objPrefabs = Root("Prefabs", listRoots);
        // Blood templates for the player and every opponent; Instantiate copies a template's own
        // active flag, which is true, so clones come out active though the Prefabs holder never
        // is.
        GameObject objBlood = new GameObject("Blood");
        objBlood.transform.parent = objPrefabs.transform;
        GameObject objBloodFloor = new GameObject("Blood_Floor");
        objBloodFloor.transform.parent = objPrefabs.transform;

        GameObject objPlayer = Root("Player", listRoots);
        objPlayer.AddComponent<Animator>();
        Player_Ctrl csPlayer = scene.m_csPlayer = objPlayer.AddComponent<Player_Ctrl>();
        GameObject objCamera = Child("Main Camera", objPlayer);
        objCamera.AddComponent<MotionBlur>().enabled = false;
        // Above and behind the player; world position sums the parents' positions, so the camera
        // moves with the player.
        objCamera.transform.localPosition = new Vector3(0, 1.6f, -1.2f);
        csPlayer.m_CameraCtrl = scene.m_csCamera = objCamera.AddComponent<Camera_Ctrl>();
        csPlayer.m_objBlood = objBlood;
        csPlayer.m_objBloodFloor = objBloodFloor;
        csPlayer.m_objBlockEffect = Hidden("Block_Effect", objPlayer);
        csPlayer.m_objCriHighEffect = Hidden("Critical_High_Effect", objPlayer);
        csPlayer.m_objCriMidEffect = Hidden("Critical_Mid_Effect", objPlayer);
        csPlayer.m_objHitEffect = Hidden("Hit_Effect", objPlayer);
        csPlayer.m_objHandEffect = Hidden("Hand_Effect", objPlayer);
        csPlayer.m_tfLifeBox = Child("LifeBox", objPlayer).transform;
        // Ten life slots, all inactive at first, each with its own sprite named Life.
        for (int i = 0; i < 10; ++i)
        {
            New<Image>("Life_" + i, csPlayer.m_tfLifeBox.gameObject, "Life").gameObject.SetActive(false);
        }
        csPlayer.m_stDeadLife = scene.m_stDeadLife = new Sprite { name = "Dead_Life" };
        for (int i = 0; i < 4; ++i)
        {
            // Player_Ctrl must already hold m_imgHands with at least four slots and m_objTutorial
            // with at least three, or these loops throw IndexOutOfRangeException.
            csPlayer.m_imgHands[i] = New<Image>("Hand_" + i, objPlayer, "Hand_" + i);
        }
        for (int i = 0; i < 3; ++i)
        {
            csPlayer.m_objTutorial[i] = Hidden("Tutorial_" + i, objPlayer);
        }
        csPlayer.m_txtStage = New<Text>("Stage_Text", objPlayer);
        csPlayer.m_txtGold = New<Text>("Gold_Text", objPlayer);
        csPlayer.m_Ending = New<Image>("Ending", objPlayer);
        csPlayer.m_Ending.color = Color.black;

        GameObject objStage = Root("Stage", listRoots);
        csPlayer.m_csStage = scene.m_csStage = objStage.AddComponent<Stage_Ctrl>();

        // Child 0 the prompt row of five moves, child 1 the timer.
        GameObject objCommand = Root("Command", listRoots);
        Command_Ctrl csCommand = scene.m_csCommand = objCommand.AddComponent<Command_Ctrl>();
        // Starts disabled; the tests enable it by hand before driving it.
        csCommand.enabled = false;
        // Made first, so the prompt is child 0 and the timer, made after it, child 1.
        GameObject objPrompt = Child("Prompt", objCommand);
        for (int i = 0; i < 5; ++i)
        {
            New<Image>("Move_" + i, objPrompt);
        }
        // Hidden only after its five move images exist; they keep their own active flag and show
        // again with the prompt.
        objPrompt.SetActive(false);
        New<Image>("Timer", objCommand).fillAmount = 0;
        for (int i = 0; i < 4; ++i)
        {
            // Separate instances from the player's hand sprites, matched only by the names Hand_0
            // to Hand_3.
            csCommand.m_stHands[i] = new Sprite { name = "Hand_" + i };
        }

        GameObject objEnemyLifeBox = Root("Enemy_LifeBox", listRoots);
        scene.m_tfEnemyLifeBox = objEnemyLifeBox.transform;
        for (int i = 0; i < 10; ++i)
        {
            New<Image>("Enemy_Life_" + i, objEnemyLifeBox).gameObject.SetActive(false);
        }

        for (int i = 0; i < _strLineup.Count; ++i)
        {
            // "Enemy_2:3" splits into Enemy_2 and 3, and the script is the type Enemy_2_Ctrl in
            // Player_Ctrl's assembly; anything after a second colon is ignored.
            string[] strPart = _strLineup[i].Split(':');
            Type type = typeof(Player_Ctrl).Assembly.GetType(strPart[0] + "_Ctrl");
            // An unknown name, or a type that is not a MonoBehaviour, throws before any object is
            // made for this entry.
            if (null == type || !type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                throw new ArgumentException("no opponent named " + strPart[0]);
            }
            GameObject objFoe = Root(strPart[0], listRoots);
            objFoe.transform.position = new Vector3(0, 0, 6.0f + 4.0f * i);
            objFoe.AddComponent<Animator>();
            objFoe.AddComponent<AudioSource>().enabled = false;
            Child("Timer_Driver", objFoe);
            // The type is known only at run time, so AddComponent is invoked by reflection;
            // MakeGenericMethod throws ArgumentException if the type lacks the public
            // parameterless constructor the constraint asks for.
            Component csFoe = (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(objFoe, null);
            // GetField sees only public fields, so every opponent script needs public m_objBlood
            // and m_objBloodFloor; a null FieldInfo here throws NullReferenceException.
            type.GetField("m_objBlood").SetValue(csFoe, objBlood);
            type.GetField("m_objBloodFloor").SetValue(csFoe, objBloodFloor);
            if (strPart[0].StartsWith("Boss_"))
            {
                // "Boss_1" gives 1 from the text after "Boss_"; a suffix that is not a whole
                // number makes int.Parse throw FormatException.
                type.GetField("m_iBossNumber").SetValue(csFoe, int.Parse(strPart[0].Substring(5)));
            }
            // With no colon part the script keeps its own m_iHP; "Enemy_2:3" sets 3, while ":0",
            // ":11" or ":x" throw.
            if (1 < strPart.Length)
            {
                System.Reflection.FieldInfo fieldHP = type.GetField("m_iHP");
                if (null == fieldHP)
                {
                    throw new ArgumentException(strPart[0] + " has no public m_iHP");
                }
                if (!int.TryParse(strPart[1], out int iHP) || iHP < 1 || 10 < iHP)
                {
                    throw new ArgumentException(_strLineup[i] + ": the HP is 1 to 10");
                }
                fieldHP.SetValue(csFoe, iHP);
            }
            scene.m_listLineup.Add(objFoe);
        }

        // The scene is loaded: every object wakes.
        foreach (GameObject objRoot in listRoots)
        {
            // Activation wakes each root's scripts and active children in list order: player,
            // stage, command, enemy life box, then opponents by index.
            objRoot.SetActive(objRoot != objPrefabs);
        }
        return scene;
    }

    private static GameObject Root(string _strName, List<GameObject> _listRoots)
    {
        // A new GameObject is active, so it is deactivated before any component is added, holding
        // back every Awake.
        GameObject obj = new GameObject(_strName);
        obj.SetActive(false);
        _listRoots.Add(obj);
        return obj;
    }

    private static GameObject Child(string _strName, GameObject _objParent)
    {
        GameObject obj = new GameObject(_strName);
        obj.transform.parent = _objParent.transform;
        return obj;
    }

    private static GameObject Hidden(string _strName, GameObject _objParent)
    {
        GameObject obj = Child(_strName, _objParent);
        obj.SetActive(false);
        return obj;
    }

    private static T New<T>(string _strName, GameObject _objParent, string _strSprite = null) where T : Component, new()
    {
        // A new Sprite per call, so no two images share one; only Images get one, and only when a
        // name is passed.
        T component = Child(_strName, _objParent).AddComponent<T>();
        if (component is Image image && null != _strSprite)
        {
            image.sprite = new Sprite { name = _strSprite };
        }
        return component;
    }
}
