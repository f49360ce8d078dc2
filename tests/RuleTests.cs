// The rules, branches and error paths that the game's parts rest on, related cases grouped.
using System.IO;
using UnityEngine;
using Xunit;

public class RuleTests
{
    // A stage scene with no opponent, its scripts started
    private static Play Stage(int _iStage, System.Func<Play, string> _fnAnswer = null, System.Action<Info_1_0> _save = null)
    {
        Play play = new Play(_fnAnswer, info => { info.iCurStage = _iStage; _save?.Invoke(info); });
        play.m_Host.Start_Stage(new string[0]);
        play.m_Host.Frames(0.1f);
        play.Player.Set_vMoveDir(Vector3.zero);
        return play;
    }

    /// <summary>
    /// At stage 1, strike 0 is blocked by hand 1 and strike 2 by hand 3, but strike 3 not by hand
    /// 1; at stage 4, strike 2 is blocked by hand 2 but not by hand 3.
    /// </summary>
    [Theory]
    [InlineData(1, 0, 1, false, true)]
    [InlineData(1, 2, 3, false, true)]
    [InlineData(1, 3, 1, false, false)]
    [InlineData(4, 2, 2, false, true)]
    [InlineData(4, 2, 3, false, false)]
    [InlineData(4, 1, -1, true, true)]
    [InlineData(4, 1, 2, true, false)]
    public void Is_Defense_picks_the_blocking_hand_by_stage_or_by_the_combo(int _iStage, int _iStrike, int _iHand, bool _bCommand, bool _bBlocks)
    {
        using Play play = Stage(_iStage);
        play.Player.Activate_Timer(_iStrike);
        if (_bCommand)
        {
            // The combo's move decides, not the press.
            play.Player.Set_iComboBox(new[] { -1 == _iHand ? _iStrike : _iHand, 0, 0, 0 });
            play.Player.Set_bActiveCommand(true);
            play.Player.Set_iSelIndex(_iStrike);
        }
        else
        {
            play.Player.Set_iSelIndex(_iHand);
        }
        play.Player.Is_Defense();
        Assert.Equal(_bBlocks, play.Player.Get_bSucessDef());
    }

    /// <summary>
    /// A press made before Set_iActiveCritical opens the window stays a plain hook with attack 1;
    /// one inside it becomes Critical_High with index 2 and attack 5; no press leaves END and both
    /// at 0.
    /// </summary>
    [Theory]
    [InlineData("before", Player_Ctrl.STATE.Hook_High_L, 0, 1)]
    [InlineData("inside", Player_Ctrl.STATE.Critical_High, 2, 5)]
    [InlineData("none", Player_Ctrl.STATE.END, 0, 0)]
    public void Critical_window_counts_only_a_press_inside_it(string _strPress, Player_Ctrl.STATE _eState, int _iCritical, int _iAttack)
    {
        using Play play = Stage(4);
        play.Player.Activate_Timer(0);
        if ("before" == _strPress)
        {
            play.Player.Set_iSelIndex(0);
        }
        play.Player.Set_iActiveCritical(1);
        if ("inside" == _strPress)
        {
            play.Player.Set_iSelIndex(0);
        }
        play.Player.Is_Defense();
        Assert.Equal(_eState, play.Player.Get_eState());
        Assert.Equal(_iCritical, play.Player.Get_iCriticalIdx());
        play.Player.End_Defense();
        Assert.Equal(_iAttack, play.Player.GetComponent<Animator>().GetInteger("iAttack"));
    }

    /// <summary>
    /// The counter counts down and an ad shows at 1, resetting it to 2: online 2 gives no ad and 1,
    /// online 1 an ad and 2; offline 1 gives no ad and stays 1.
    /// </summary>
    [Theory]
    [InlineData(true, 2, false, 1)]
    [InlineData(true, 1, true, 2)]
    [InlineData(false, 1, false, 1)]
    public void Show_Ads_shows_every_second_return_when_online(bool _bOnline, int _iAdCount, bool _bAd, int _iAdCountAfter)
    {
        using Play play = Stage(1, p => "menu 1", info => info.iAdCount = _iAdCount);
        if (!_bOnline)
        {
            // Set before Run, so the return to the lobby sees no network.
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        play.m_Host.Run();
        Assert.Equal(_bAd, play.Output.Contains("ad: an interstitial ad shows"));
        Assert.Equal(_iAdCountAfter, play.Info.iAdCount);
        Assert.EndsWith("scene 1 loads", play.Output.Trim());
    }

    /// <summary>
    /// Only "menu 1" (scene 1) refills HP 1 to 3; "menu 2" loads scene 3 and keeps 1. The default
    /// counter of 2 only counts down, so neither shows an ad.
    /// </summary>
    [Theory]
    [InlineData("menu 1", 3, 1)]
    [InlineData("menu 2", 1, 3)]
    public void Goto_Scene_refills_hp_only_for_the_lobby(string _strMenu, int _iHP, int _iScene)
    {
        using Play play = Stage(1, p => _strMenu, info => info.iCurHP = 1);
        play.m_Host.Run();
        Assert.Equal(_iHP, play.Saved().iCurHP);
        Assert.EndsWith("scene " + _iScene + " loads", play.Output.Trim());
        Assert.DoesNotContain("ad: ", play.Output);
    }

    // B blocks, M misses, C blocks critically; the kill comes on attack _iKillAt. A push ends with the
    // enemy back at 0.7 in front of the player.
    [Theory]
    [InlineData("Enemy_3", "BB", 2)]
    [InlineData("Enemy_3", "BMBB", 4)]
    [InlineData("Enemy_5", "BB", 2)]
    [InlineData("Enemy_5", "BMBB", 4)]
    [InlineData("Enemy_5", "C", 1)]
    public void Virtual_hp_holds_the_player_until_enough_blocks_or_one_critical(string _strFoe, string _strPresses, int _iKillAt)
    {
        // iAttack counts answered attacks; fGap keeps the largest foe-to-player distance seen at
        // an attack after the first.
        int iAttack = 0;
        float fGap = 0;
        using Play play = new Play(p =>
        {
            if (!p.Prompt("attacks"))
            {
                return null;
            }
            if (0 < iAttack)
            {
                // Measured from the second attack on, so each reading follows a push; staying
                // under 0.71 checks the 0.7 gap.
                fGap = System.Math.Max(fGap, p.m_Host.m_Scene.m_listLineup[0].transform.position.z - p.Player.transform.position.z);
            }
            // Enemy_3 with BMBB dies on attack 4, not 3, so the miss undoes the first block's
            // progress; a single C kills Enemy_5 at once.
            char cPress = _strPresses[iAttack++];
            return 'M' == cPress ? p.Miss() : p.Block() + ('C' == cPress ? "!" : "");
        }, info => info.iCurStage = 4);
        play.m_Host.Run_Stage(new[] { _strFoe });
        Assert.Equal(_iKillAt, iAttack);
        // Gold ends at 1 in every row, however many blocks the kill took.
        Assert.Equal(1, play.Info.iGold);
        Assert.True(fGap < 0.71f);
    }

    [Theory]
    [InlineData("Boss_1", true)]
    [InlineData("Boss_1", false)]
    [InlineData("Boss_2", true)]
    [InlineData("Boss_2", false)]
    public void Boss_loses_hp_only_to_a_full_combo_and_the_finish_counts_down_to_the_mid_kick(string _strBoss, bool _bFull)
    {
        using Play play = new Play(p => p.Prompt("combo") ? string.Join(" ", System.Linq.Enumerable.Take(p.m_Host.m_iLastCombo, _bFull ? 4 : 2)) : null,
                                   info => info.iCurStage = 4);
        play.m_Host.Run_Stage(new[] { _strBoss + ":1" });
        // Boss_1 gives the sound prefix B01 and Boss_2 gives B02.
        string strBoss = "B0" + _strBoss.Substring(5);
        if (_bFull)
        {
            // Four moves at stage 4: the counter and two swings beat it, the mid kick kills.
            Assert.Equal(3, play.Count("sound: " + strBoss + "_Beaten"));
            // The mid-kick sound comes before the boss's death sound, and the saved stage advances
            // from 4 to 5.
            Assert.True(play.Output.IndexOf("sound: Critical_Mid") < play.Output.IndexOf("sound: " + strBoss + "_Die"));
            Assert.Equal(5, play.Saved().iCurStage);
        }
        else
        {
            // Half combos never beat the boss: no Beaten sound, the player loses every heart and
            // the stage stays 4.
            Assert.Equal(0, play.Count("sound: " + strBoss + "_Beaten"));
            Assert.Contains("hearts: 0 of 3", play.Output);
            Assert.Equal(1, play.Count("enemy life boxes: 1"));
            Assert.Equal(4, play.Saved().iCurStage);
        }
    }

    [Theory]
    [InlineData("1 2 3", false, true)]
    [InlineData("1 0 3", false, false)]
    [InlineData("1 2 3", true, false)]
    public void Command_fails_on_a_wrong_press_or_one_after_the_time(string _strKeys, bool _bLate, bool _bSuccess)
    {
        using Play play = Stage(4);
        // Enabled by hand, since Build_Game leaves it disabled, and run for 0.1 s before the combo
        // is set.
        Command_Ctrl csCommand = play.m_Host.m_Scene.m_csCommand;
        csCommand.enabled = true;
        play.m_Host.Frames(0.1f);
        csCommand.Set_ComboBox(new[] { 1, 2, 3 });
        csCommand.Activate();
        // "1 0 3" breaks at the second key; with _bLate, End_Time runs just before the last key,
        // so "3" comes too late.
        string[] strKeys = _strKeys.Split(' ');
        for (int i = 0; i < strKeys.Length; ++i)
        {
            if (_bLate && strKeys.Length - 1 == i)
            {
                csCommand.End_Time();
            }
            csCommand.Set_iSelIndex(int.Parse(strKeys[i]));
        }
        Assert.Equal(_bSuccess, csCommand.Get_bIsSuccess());
        // With the combo in, the player blocks strike 1 without a press.
        play.Player.Activate_Timer(1);
        play.Player.Is_Defense();
        Assert.Equal(_bSuccess, play.Player.Get_bSucessDef());
    }

    /// <summary>
    /// Stages 3 and 6 pick Story_1 and Story_2 and go on to scene 3; stage 8 picks Story_3 and
    /// scene 1; story index 1 picks Story_1 even at stage 0, here in Korean, and goes to scene 1.
    /// </summary>
    [Theory]
    [InlineData(3, -1, false, "panel 0: Story_1_0", "text 0: I thought I had succeeded in / running away.", 3)]
    [InlineData(6, -1, false, "panel 0: Story_2_0", "text 0: Now Soul condition is clear", 3)]
    [InlineData(8, -1, false, "panel 0: Story_3_0", "text 0: I remember last time.", 1)]
    [InlineData(0, 1, true, "panel 0: Story_1_0", "text 0: 얼마나 걸었을까.. 꽤 먼 곳까지 / 도망쳤다고 생각했는데...", 1)]
    public void Story_picks_the_cutscene_by_stage_or_story_mode(int _iStage, int _iStoryIndex, bool _bKorean, string _strPanel, string _strLine, int _iScene)
    {
        using Play play = new Play(null, info => info.iCurStage = _iStage);
        if (_bKorean)
        {
            Application.systemLanguage = SystemLanguage.Korean;
        }
        play.m_Host.Run_Story(_iStoryIndex);
        Assert.Contains(_strPanel, play.Output);
        Assert.Contains(_strLine, play.Output);
        Assert.DoesNotContain("the wanted poster shows", play.Output);
        Assert.EndsWith("scene " + _iScene + " loads", play.Output.Trim());
        // The story-mode flag is false when the run ends.
        Assert.False(Data_Base.m_Inst.m_bIsStoryMode);
    }

    [Theory]
    [InlineData("delay")]
    [InlineData("fade out")]
    [InlineData("sound off")]
    public void Audio_delays_fades_out_and_keeps_quiet_with_sound_off(string _strCase)
    {
        using Play play = new Play(null, info => info.bSound = "sound off" != _strCase);
        Scenes.Build_Kept();
        AudioSource speaker = Audio_Base.m_Inst.m_AudioSource;
        Audio_Base.m_Inst.Play_BGM("Story");
        if ("delay" == _strCase)
        {
            // Delayed by 0.5 s: absent at 0.4 s, played by 0.6 s.
            Audio_Base.m_Inst.Play_Effect("Stamp", 1, 0.5f);
            play.m_Host.Frames(0.4f);
            Assert.DoesNotContain("sound: Stamp", play.Output);
            play.m_Host.Frames(0.2f);
            Assert.Contains("sound: Stamp, volume 1", play.Output);
        }
        else if ("fade out" == _strCase)
        {
            // About 0.4 after 0.3 s, so the volume falls near 2 a second; by 0.6 s the music has
            // stopped and the volume is back at 1.
            Audio_Base.m_Inst.Fade_Audio(false, 2);
            play.m_Host.Frames(0.3f);
            Assert.InRange(speaker.volume, 0.3f, 0.5f);
            play.m_Host.Frames(0.3f);
            Assert.False(speaker.isPlaying);
            Assert.Equal(1, speaker.volume);
        }
        else
        {
            // With sound off nothing is played: neither the music nor delayed or immediate
            // effects.
            Audio_Base.m_Inst.Play_Effect("Block", 1, 0.2f);
            Audio_Base.m_Inst.Play_Effect("Blood");
            play.m_Host.Frames(0.5f);
            Assert.DoesNotContain("sound: ", play.Output);
        }
    }

    [Fact]
    public void Data_Base_without_a_save_starts_a_new_game()
    {
        using Play play = new Play();
        Scenes.Build_Kept();
        // Start-up alone writes no save file; the defaults are sound on, stage 0, HP 3 of 3 and an
        // ad counter of 2.
        Assert.False(File.Exists(Path.Combine(Play.SAVE_DIR, "Info_1_0.xml")));
        Assert.True(play.Info.bSound);
        Assert.Equal(0, play.Info.iCurStage);
        Assert.Equal(3, play.Info.iCurHP);
        Assert.Equal(3, play.Info.iMaxHP);
        Assert.Equal(2, play.Info.iAdCount);
    }

    [Theory]
    [InlineData(0, 5)]
    [InlineData(1, 0)]
    public void Tutorial_is_only_for_the_first_five_kills_of_stage_0(int _iStage, int _iKills)
    {
        using Play play = new Play(p => p.Prompt("attacks") ? p.Block() : null, info => info.iCurStage = _iStage);
        // Stage 0 with five kills already counted and stage 1 with none both skip the tutorial;
        // the one kill still pays 1 gold.
        play.m_Host.Start_Stage(new[] { "Enemy_1" });
        for (int i = 0; i < _iKills; ++i)
        {
            play.m_Host.m_Scene.m_csStage.Add_DieIdx();
        }
        play.m_Host.Run();
        Assert.DoesNotContain("tutorial: block", play.Output);
        Assert.Equal(1, play.Info.iGold);
    }

    [Theory]
    [InlineData(50.0f, 1)]
    [InlineData(-50.0f, -1)]
    public void Camera_shake_sways_first_the_way_its_speed_says_then_rests(float _fSpeed, int _iSide)
    {
        using Play play = Stage(1);
        Transform tfCamera = play.m_Host.m_Scene.m_csCamera.transform;
        Vector3 vRest = tfCamera.localPosition;
        // One frame (Game_Host.FRAME) later the camera has swayed to the side the speed's sign
        // gives, and 0.2 s later it is back at rest.
        play.m_Host.m_Scene.m_csCamera.Shake(0.1f, _fSpeed, 0.5f, 0);
        play.m_Host.Frames(Game_Host.FRAME);
        Assert.Equal(_iSide, System.Math.Sign(tfCamera.localPosition.x - vRest.x));
        play.m_Host.Frames(0.2f);
        Assert.True(tfCamera.localPosition == vRest);
    }
}
