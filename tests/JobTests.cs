// One test for each thing the game does, run through the example's host as a player would.
using System.IO;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void Sound_plays_effects_and_music_and_fades_in()
    {
        using Play play = new Play();
        Scenes.Build_Kept();
        Audio_Base.m_Inst.Play_BGM("Story");
        Audio_Base.m_Inst.Play_Effect("Block", 2.0f);
        Audio_Base.m_Inst.Fade_Audio(true);
        // Halfway through a one-second fade-in: the volume is near 0.5 after 0.5 s and at 1 after
        // another second.
        play.m_Host.Frames(0.5f);
        AudioSource speaker = Audio_Base.m_Inst.m_AudioSource;
        Assert.InRange(speaker.volume, 0.4f, 0.6f);
        play.m_Host.Frames(1);
        Assert.Equal(1, speaker.volume);
        Assert.True(speaker.isPlaying);
        // Music is reported at volume 1 and the effect at the 2.0 passed to Play_Effect.
        Assert.Contains("sound: Story, volume 1 (music)", play.Output);
        Assert.Contains("sound: Block, volume 2", play.Output);
    }

    [Fact]
    public void Story_shows_the_first_cutscene_then_loads_scene_3()
    {
        using Play play = new Play();
        // The music starts after a second and fades in at 0.25 a second.
        play.m_Host.Start_Story();
        // One second of delay and 0.25 a second give about 0.25 after 2 s, below 0.5, and full
        // volume by 1 + 1 / 0.25 = 5 s, so surely at 7 s.
        play.m_Host.Frames(2);
        Assert.True(Audio_Base.m_Inst.m_AudioSource.volume < 0.5f);
        play.m_Host.Frames(5);
        Assert.Equal(1, Audio_Base.m_Inst.m_AudioSource.volume);
        // Six hundred more seconds let the cutscene run to its end, whose last output is loading
        // scene 3.
        play.m_Host.Frames(600);
        Assert.Contains("panel 0: Story_0_0", play.Output);
        Assert.Contains("panel 1: Story_0_3", play.Output);
        Assert.Contains("the wanted poster shows", play.Output);
        Assert.Contains("text 0: I am an industrial robot that can  / attack in a self-defense situation.", play.Output);
        Assert.Contains("text 1: I became a criminal, / Then i went into the darkness...", play.Output);
        Assert.EndsWith("scene 3 loads", play.Output.Trim());
    }

    [Theory]
    [InlineData(0, "hands shown: 1 3")]
    [InlineData(3, "hands shown: 0 1 2 3")]
    public void Stage_opens_with_its_number_hearts_and_gold_then_walks(int _iStage, string _strHands)
    {
        using Play play = new Play(null, info => { info.iCurStage = _iStage; info.iCurHP = 2; info.iGold = 5; });
        play.m_Host.Start_Stage(new string[0]);
        play.m_Host.Frames(8);
        Assert.Contains("stage " + (_iStage + 1), play.Output);
        Assert.Contains("hearts: 2 of 3", play.Output);
        Assert.Contains("gold 5", play.Output);
        // The trailing newline anchors the list, so "1 3" cannot match the front of a longer list.
        Assert.Contains(_strHands + "\n", play.Output);
        Assert.Contains("the screen is clear", play.Output);
        Assert.Contains("sound: OneStep, volume 1.5", play.Output);
        // After eight seconds the player has walked forward past z = 7.
        Assert.True(7 < play.Player.transform.position.z);
    }

    [Theory]
    [InlineData("Enemy_1", 1)]
    [InlineData("Enemy_2:2", 2)]
    [InlineData("Enemy_3:2", 2)]
    [InlineData("Enemy_4:2", 2)]
    [InlineData("Enemy_5:2", 2)]
    public void Enemy_stops_the_player_and_dies_to_counters(string _strFoe, int _iHP)
    {
        using Play play = new Play(p => p.Prompt("attacks") ? p.Block() : null, info => { info.iCurStage = 1; info.iGold = 4; });
        play.m_Host.Run_Stage(new[] { _strFoe });
        // Gold and score rise by the enemy's HP: Enemy_2:2 takes gold from 4 to 6 and the score to
        // 2, and no heart is lost.
        Assert.Equal(4 + _iHP, play.Info.iGold);
        Assert.Equal(_iHP, play.Saved().iScore);
        Assert.Contains("gold " + (4 + _iHP), play.Output);
        Assert.Contains("hearts: 3 of 3", play.Output);
        Assert.DoesNotContain("hearts: 2 of 3", play.Output);
        // One kill is counted, and the player walks again afterwards (bMove 1).
        Assert.Equal(1, play.m_Host.m_Scene.m_csStage.Get_DieIdx());
        Assert.True(play.Prompt("street ahead is clear"));
        Assert.Equal(1, play.Player.GetComponent<Animator>().GetInteger("bMove"));
    }

    [Fact]
    public void Critical_block_kills_a_multi_hp_enemy_at_once_and_turns_the_camera()
    {
        using Play play = new Play(p => p.Prompt("attacks") ? p.Block() + "!" : null, info => info.iCurStage = 1);
        play.m_Host.Run_Stage(new[] { "Enemy_2:3" });
        Assert.Equal(1, play.Count("Enemy_2 attacks: "));
        Assert.Contains("sound: Critical_Block, volume 1", play.Output);
        Assert.Contains("sound: Critical_High, volume 1.5", play.Output);
        Assert.Contains("camera: zooms turns", play.Output);
        Assert.Equal(3, play.Info.iGold);
        // Zero against a 1-or-0 flag asserts that the first enemy life image is inactive at the
        // end.
        Assert.Equal(0, play.m_Host.m_Scene.m_tfEnemyLifeBox.GetChild(0).gameObject.activeSelf ? 1 : 0);
        // The camera comes back to rest after its last turn.
        Assert.True(play.Output.LastIndexOf("camera: at rest") > play.Output.LastIndexOf("camera: zooms turns"));
    }

    [Fact]
    public void Missed_blocks_cost_hearts_and_the_last_one_sends_the_player_to_the_lobby()
    {
        using Play play = new Play(null, info => info.iCurStage = 1);
        play.m_Host.Run_Stage(new[] { "Enemy_4" });
        Assert.Contains("hearts: 2 of 3", play.Output);
        Assert.Contains("hearts: 0 of 3", play.Output);
        Assert.Contains("sound: Die, volume 2", play.Output);
        Assert.Contains("leaderboard Score: score 0", play.Output);
        Assert.EndsWith("scene 1 loads", play.Output.Trim());
        // The lobby refills the saved HP to 3, and the ad counter drops from its default 2 to 1
        // without an ad.
        Assert.Equal(3, play.Saved().iCurHP);
        Assert.Equal(1, play.Info.iAdCount);
    }

    [Fact]
    public void Tutorial_stops_time_ignores_the_wrong_hand_and_resumes_on_the_right_one()
    {
        // -1 fails the check below if a third answer is never asked for.
        float fScaleAfterWrong = -1;
        int iCall = 0;
        using Play play = new Play(p =>
        {
            ++iCall;
            // The third call follows the wrong hand and the miss, so the recorded scale shows time
            // still stopped then.
            if (3 == iCall)
            {
                fScaleAfterWrong = Time.timeScale;
            }
            // Hand 0 is not on screen below stage 3.
            return 1 == iCall ? "0" : 2 == iCall ? p.Miss() : 3 == iCall ? p.Block() : null;
        });
        play.m_Host.Run_Stage(new[] { "Enemy_1" });
        Assert.Equal(0, fScaleAfterWrong);
        Assert.Contains("No such hand on screen; hands shown: 1 3", play.Output);
        Assert.Contains("tutorial: block with the hand on the other side (time stops)", play.Output);
        Assert.Contains("tutorial: closed", play.Output);
        Assert.Equal(1, play.Saved().iGold);
    }

    [Fact]
    public void Boss_typed_combos_block_every_strike_then_the_finish_kills_and_advances_the_stage()
    {
        using Play play = new Play(p => p.Prompt("combo") ? string.Join(" ", p.m_Host.m_iLastCombo) : null, info => info.iCurStage = 3);
        play.m_Host.Run_Stage(new[] { "Boss_1:2" });
        // Boss_1:2 shows one enemy life line, throws two combos and costs no heart; gold ends at 2
        // and the saved stage goes from 3 to 4.
        Assert.Equal(1, play.Count("enemy life boxes: 1"));
        Assert.Equal(2, play.Count("throws a combo"));
        Assert.DoesNotContain("hearts: 2 of 3", play.Output);
        Assert.Contains("sound: Critical_Mid, volume 1", play.Output);
        Assert.Contains("sound: B01_Die, volume 2", play.Output);
        Assert.Equal(2, play.Info.iGold);
        Assert.Equal(4, play.Saved().iCurStage);
    }

    [Fact]
    public void Leaving_to_the_lobby_refills_saves_reports_and_shows_an_ad_every_second_time()
    {
        using Play play = new Play(p => "menu 1", info => { info.iCurStage = 1; info.iCurHP = 1; info.iScore = 7; info.iAdCount = 1; });
        play.m_Host.Run_Stage(new string[0]);
        Assert.Contains("ad: an interstitial ad shows", play.Output);
        Assert.Contains("leaderboard Score: score 7", play.Output);
        Assert.EndsWith("scene 1 loads", play.Output.Trim());
        Assert.Equal(3, play.Saved().iCurHP);
        Assert.Equal(2, play.Saved().iAdCount);
    }

    [Fact]
    public void Saved_data_is_read_back_by_a_new_start()
    {
        using (Play play = new Play())
        {
            Scenes.Build_Kept();
            play.Info.bSound = false;
            play.Info.iCurStage = 2;
            play.Info.iGold = 7;
            play.Info.iScore = 9;
            Data_Base.m_Inst.Save();
        }
        // Built with true, this second Play expects the values saved by the first after a fresh
        // Build_Kept.
        using (Play play = new Play(null, null, true))
        {
            Scenes.Build_Kept();
            Assert.False(play.Info.bSound);
            Assert.Equal(2, play.Info.iCurStage);
            Assert.Equal(7, play.Info.iGold);
            Assert.Equal(9, play.Info.iScore);
        }
    }

    [Fact]
    public void Camera_zooms_and_turns_then_is_back_at_rest()
    {
        using Play play = new Play(null, info => info.iCurStage = 1);
        play.m_Host.Start_Stage(new string[0]);
        play.m_Host.Frames(0.1f);
        Transform tfCamera = play.m_Host.m_Scene.m_csCamera.transform;
        Vector3 vRest = tfCamera.localPosition;
        // Zoom(1) moves the camera about 0.5 along z in 0.5 s; Init_Rotation then restores
        // position and rotation within 0.2 s.
        play.Player.Zoom(1);
        play.Player.RotateY(30);
        play.m_Host.Frames(0.5f);
        Assert.InRange(tfCamera.localPosition.z - vRest.z, 0.4f, 0.6f);
        Assert.True(tfCamera.rotation != Quaternion.identity);
        play.Player.Init_Rotation();
        play.m_Host.Frames(0.2f);
        Assert.True(tfCamera.localPosition == vRest);
        Assert.True(tfCamera.rotation == Quaternion.identity);
    }
}
