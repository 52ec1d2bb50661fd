/*
 * Plays the guide stage and stage 1-1 end to end through simulated input and frames, checking what
 * a player sees and what gets saved. Covered are the guide clear and return to the hub, the first
 * wave and camera, drops, waves, monster AI, pause and leave, bought auto fight, the joystick and
 * a choice button. The Frames helpers tap drawn elements by kind and text and run frames after
 * each tap. State is read from static managers such as DomeSceneCore.Instance, PlayerManager and
 * Control.
 */
using System.Linq;
using ComponentEngine;
using UnityEngine;
using Xunit;

public class CombatTests : Frames
{
    [Fact]
    public void A_new_player_fights_the_guide_stage_to_its_result_screen_and_goes_back_to_the_hub()
    {
        if (Fresh()) return;
        // Plays the new-player path to the 挑战成功 label. No monster may be left alive, and the
        // player must still have hp.
        ClearGuideStage();

        Assert.Empty(Monsters());
        Assert.True(DomeSceneCore.Instance.LocalPlayerUnit.CombatPart.iCurrHp > 0);
        Drawn("Label", "挑战成功");
        Drawn("Label", "击败2个山贼  (已完成)");

        TapButton("返回主城");
        Simulation.Frames(90);
        Assert.False(PlayerManager.IsInFuben);
        Drawn("Button", "[UI/ui_zjm_chuzheng_up]");
        // Back at the hub, the saved prefs must hold the record flag, a scene state containing 1,3
        // and more than 20000 coins.
        Assert.Equal(1, PlayerPrefs.GetInt(RecordId.IS_EXIST_RECORD));
        Assert.Contains("1,3", PlayerPrefs.GetString(RecordId.SCENE_STATE));
        Assert.True(SavedMoney(RecordId.PLAYER_CURR_COINS) > 20000);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Stage_1_1_entered_from_the_hub_builds_the_player_and_its_first_wave()
    {
        if (Fresh()) return;
        EnterFirstStage();

        Assert.Equal(Control.STATUS_GAMELOOP, Control.gameStatus);
        Assert.True(PlayerManager.IsInFuben);
        Assert.Equal(101, DomeSceneCore.Instance.iBaseId);
        Assert.NotNull(DomeSceneCore.Instance.LocalPlayerUnit);
        // Stage 1-1 is scene 101. It opens with two monsters at 800 hp and a hurt counter at zero.
        Assert.Equal(new[] { 800, 800 }, Monsters().Select(m => m.CombatPart.iCurrHp));
        Drawn("Label", "波数1/2");
        Drawn("Label", "受到攻击不超过20次 (0/20)");

        // 没有查看目标的镜头计时到时，镜头回到玩家身后原来的距离
        Transform camera = Control.sceneManager.mainCameraScript.transform, player = PlayerManager.CurrControlPlayerTrans;
        // Measures only the flat x–z distance from camera to player, so height changes do not
        // count.
        System.Func<float> behind = () => new Vector2(camera.position.x - player.position.x, camera.position.z - player.position.z).magnitude;
        float dist = behind();
        // A CameraLookTimer with no target is added. After 60 frames the distance must be back
        // within 0.5 of what it was before.
        Control.eventTimerManager.Add(new CameraLookTimer(1, true, null, 0f));
        Simulation.Frames(60);
        Assert.InRange(behind(), dist - 0.5f, dist + 0.5f);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_fallen_monsters_drop_arcs_up_from_where_it_fell()
    {
        if (Fresh()) return;
        EnterFirstStage();
        Simulation.Frames(60);
        // Every monster is set to 1 hp so that one attack kills. Frames then run until a DropState
        // exists, at most 300.
        Monsters().ForEach(m => m.CombatPart.SetAttribute(EnumAttrType.iCurrHp, 1));
        TapDrawn("Texture", "[UI/ui_zd_gongji]", 0);
        for (int f = 0; f < 300 && Object.FindObjectOfType<DropState>() == null; f++) Simulation.Frame();

        Transform drop = Object.FindObjectOfType<DropState>().transform;
        float fell = drop.position.y;
        // Seven frames later the drop must stand more than 1 above where it first appeared.
        Simulation.Frames(7);
        Assert.True(drop.position.y > fell + 1f);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Clearing_the_first_partition_brings_the_second_and_its_monsters()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // The first wave's real ids are kept so the second wave can be shown to hold only new
        // units.
        int[] firstWave = Monsters().Select(m => m.iRealId).ToArray();

        AttackUntil("Label", "波数2/2");

        Drawn("Label", "波数2/2");
        Assert.NotEmpty(Monsters());
        Assert.DoesNotContain(Monsters(), m => firstWave.Contains(m.iRealId));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Monsters_left_alone_find_the_player_chase_and_hurt_it()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;
        int max = player.CombatPart.iMaxHp;
        DomeUnitCore[] firstWave = Monsters().ToArray();
        float far = Vector3.Distance(firstWave[0].Position.CurrPosition, player.Position.CurrPosition);
        // At far / 2 no enemy is found, and at far + 1 one is, so the check compares distance
        // against the radius given.
        Assert.False(firstWave[0].AI.CheckEnemyNear(far / 2, 1));           // the player, the one enemy, is farther
        Assert.True(firstWave[0].AI.CheckEnemyNear(far + 1, 1));

        // After 150 frames with no input, the player must be hurt and every first-wave monster
        // within 3 of it.
        Simulation.Frames(150);

        Assert.True(player.CombatPart.iCurrHp < max);
        Assert.All(firstWave, m => Assert.True(Vector3.Distance(m.Position.CurrPosition, player.Position.CurrPosition) < 3f));
        // With the player's armour at 40 and the monster's at 0, the check against 30–50 passes
        // only when it reads the target's armour.
        player.CombatPart.iCurrArmor = 40;
        firstWave[0].CombatPart.iCurrArmor = 0;
        Assert.True(firstWave[0].AI.CheckTargetArmor(30, 50));              // its target's, the player's
    }

    [Fact]
    public void Pause_stops_the_fight_clock_and_leave_returns_to_the_hub_out_of_the_stage()
    {
        if (Fresh()) return;
        EnterFirstStage();

        TapDrawn("Button", "[UI/ui_zhanting_up]", 10);
        // Single fails unless exactly one clock label starting with 00: is drawn. After 60 paused
        // frames it must read the same.
        string clock = Simulation.Drawn.Single(d => d.Kind == "Label" && d.Text.StartsWith("00:")).Text;
        Simulation.Frames(60);
        Drawn("Label", "游戏暂停");
        Drawn("Label", clock);
        TapButton("离开副本");
        TapButton("确定");
        Simulation.Frames(90);

        Assert.False(PlayerManager.IsInFuben);
        Drawn("Button", "[UI/ui_zjm_chuzheng_up]");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Once_auto_fight_is_bought_its_button_hands_the_player_to_its_tree_which_fights()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // Buying VIP_GIFT grants auto fight, and its popups are closed before the auto button is
        // tapped.
        Paid(StoreManager.VIP_GIFT);
        CloseGrantPopups();

        TapDrawn("Texture", "[UI/ui_zd_zidongsuo]", 10);
        Assert.True(PlayerManager.playerState.IsAiControl);
        DomeUnitCore[] firstWave = Monsters().ToArray();
        // With the tree in control, the whole first wave must be dead after 450 frames.
        Simulation.Frames(450);
        Assert.All(firstWave, m => Assert.True(m.IsDead));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Dragging_the_joystick_walks_the_player_that_way_and_letting_go_stops_it()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;
        Vector3 start = player.Position.CurrPosition;
        // The camera's right direction in world space. The walk's dot product with it must exceed
        // 4.
        Vector3 right = Control.sceneManager.mainCameraScript.transform.TransformDirection(Vector3.right);

        // The drag lasts 30 and 32 frames are run. In the 30 frames after release the player must
        // move less than 0.5.
        Simulation.Drag(150, 550, 350, 550, 30);
        Simulation.Frames(32);
        Vector3 walked = player.Position.CurrPosition - start;
        Simulation.Frames(30);

        Assert.True(Vector3.Dot(walked, right) > 4f);
        Assert.True(Vector3.Distance(player.Position.CurrPosition, start + walked) < 0.5f);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_choice_button_keeps_its_state_while_a_finger_is_held_elsewhere_and_flips_on_a_press()
    {
        if (Fresh()) return;
        StartBehindCheck();
        // A TYPE_CHOICE button is built from two textures and driven by hand with Update and Draw.
        Button choice = new Button(Button.TYPE_CHOICE, (Texture2D)Resources.Load("UI/open", typeof(Texture2D)), (Texture2D)Resources.Load("UI/closed", typeof(Texture2D)));
        Rect rect = new Rect(600, 300, 80, 80);

        Simulation.Drag(150, 550, 350, 550, 6);         // 摇杆上的手指
        // While another finger holds the joystick, each frame must draw UI/open. The tap at 640,
        // 340, the centre of the 600, 300, 80 × 80 rect, must flip it to UI/closed within three
        // frames.
        for (int f = 0; f < 8; f++)
        {
            Simulation.Frame();
            choice.Update(rect);
            choice.Draw(rect, null);
            Assert.Equal("[UI/open]", Simulation.Drawn.Last().Text);
        }
        Simulation.Tap(640, 340);
        for (int f = 0; f < 3; f++) { Simulation.Frame(); choice.Update(rect); }
        choice.Draw(rect, null);
        Assert.Equal("[UI/closed]", Simulation.Drawn.Last().Text);
    }
}
