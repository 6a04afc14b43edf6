using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J12-J17: results, settings, the record, the badge, the effects and the screen fit.
public class ScreenTests
{
    static void AssertColour(float r, float g, float b, Color actual)
    {
        Assert.Equal(new Color(r, g, b).ToString(), actual.ToString());
    }

    [Fact]
    public void J12_ResultsShowRankColoursSaveTheRecordAndTipsOnlyOnce()
    {
        string dir = Play.Boot("2_1_0_1_4_Zoe");
        Youxi_Script youxi = Play.Youxi;
        UIScript ui = Play.Ui;
        Text rank = Play.Get<Text>("paiming");
        ui.juese_mingzi.text = "Kim";
        youxi.qiehuan_juesecaizhi(1);
        youxi.qiu_shuliang = 2;
        ui.Zhixing("jiesuan_chuangkou");
        Assert.Equal("2", rank.text);
        AssertColour(0.87f, 0.46f, 0.22f, rank.color);
        Assert.Equal("你失败了", Play.Get<Text>("jiesuan_miaoshu").text);
        Assert.True(Play.Active("shibai_jiemian") && Play.Active("tips"));
        Assert.Equal("hui_sidai", Play.Get<Image>("sidai").sprite.name);
        Assert.Equal("3_1_0_1_4_Kim", File.ReadAllText(Path.Combine(dir, "jilu.cun")));

        youxi.qiu_shuliang = 3;
        youxi.qiu[0].GetComponent<Yidong_Script>().gongjilaiyuan = youxi.qiu[5];
        ui.Zhixing("jiesuan_chuangkou");
        AssertColour(0.79f, 0.29f, 0.72f, rank.color);
        Assert.Equal("你被撞飞了:", Play.Get<Text>("jiesuan_miaoshu").text);
        Assert.Equal(youxi.qiu[5].name, Play.Get<Text>("beijisha").text);
        Assert.False(Play.Active("tips"));

        youxi.qiu_shuliang = 7;
        ui.Zhixing("jiesuan_chuangkou");
        AssertColour(1, 1, 1, rank.color);
        youxi.qiu_shuliang = 0;
        youxi.yijingshengli = true;
        ui.Zhixing("jiesuan_chuangkou");
        Assert.Equal("1", rank.text);
        AssertColour(1, 0.8f, 0, rank.color);
        Assert.Equal("3_1_0_1_5_Kim", File.ReadAllText(Path.Combine(dir, "jilu.cun")));
    }

    [Fact]
    public void J13_SettingsButtonsToggleTheWindowSoundMusicAndShake()
    {
        Play.Boot();
        UIScript ui = Play.Ui;
        Youxi_Script youxi = Play.Youxi;
        ui.Zhixing("shezhi_anniu");
        Assert.True(Play.Active("shezhi_chuangkou"));
        Assert.Equal("shake_off", Play.Get<Image>("shezhi_shake").sprite.name);
        ui.Zhixing("shezhi_sound");
        Assert.Equal("sound_off", Play.Get<Image>("shezhi_sound").sprite.name);
        Assert.False(Play.Active("shengyin") || ui.sound_kaiqi);
        ui.Zhixing("shezhi_music");
        Assert.Equal("music_off", Play.Get<Image>("shezhi_music").sprite.name);
        Assert.False(youxi.bgm.enabled);
        ui.Zhixing("shezhi_shake");
        Assert.Equal("shake_on", Play.Get<Image>("shezhi_shake").sprite.name);
        Assert.Equal(1, Handheld.VibrateCount);
        ui.Zhixing("shezhi_shake");
        Assert.Equal(1, Handheld.VibrateCount);
        ui.Zhixing("shezhi_sound");
        Assert.True(Play.Active("shengyin"));
        ui.Zhixing("shezhi_anniu");
        Assert.False(Play.Active("shezhi_chuangkou"));
        ui.Zhixing("shezhi_anniu");
        ui.Zhixing("shezhi_tuichu");
        Assert.False(Play.Active("shezhi_chuangkou"));
        Assert.True(Play.Active("kaishi_chuangkou"));
        ui.Zhixing("shezhi_anniu");
        Assert.True(Play.Active("shezhi_chuangkou"));
    }

    [Fact]
    public void J14_MissingOrShortRecordGivesTheDefaults()
    {
        foreach (string record in new[] { null, "12" })
        {
            string dir = Play.Boot(record);
            Jilu_Script jilu = Play.Get<Jilu_Script>("jilu");
            Assert.True(File.Exists(Path.Combine(dir, "jilu.cun")));
            Assert.Equal("0_1_1_0_0_游客", string.Join("_", jilu.jilu_juese_yanse, jilu.jilu_sound, jilu.jilu_music, jilu.jilu_shake,
                                                        jilu.jilu_duanwei, jilu.dangqian_jilu_mingzi));
        }
    }

    [Fact]
    public void J15_BadgeMovesUpATierEveryFiveWinsAndStopsAtMaster()
    {
        Play.Boot();
        Jilu_Script jilu = Play.Get<Jilu_Script>("jilu");
        var expected = new[] { (0, "青铜 5", "huizhang_qingtong"), (7, "白银 3", "huizhang_baiyin"), (24, "大师 1", "huizhang_dashi"), (30, "大师 1", "huizhang_dashi") };
        foreach (var (wins, text, sprite) in expected)
        {
            jilu.jilu_duanwei = wins;
            Play.Ui.Zhixing("kaishi_youxi");
            Assert.Equal(text, Play.Get<Text>("duanwei_miaoshu").text);
            Assert.Equal(sprite, Play.Get<Image>("huizhang").sprite.name);
        }
    }

    [Fact]
    public void J16_EmittersParticlesFramesAndTipsPlayAndExpire()
    {
        Play.Boot();
        var emitter = (GameObject)Object.Instantiate(Resources.Load("texiao/baoju"), Vector3.zero, Quaternion.identity);
        Engine.Step(6);
        lizi[] particles = Object.FindObjectsOfType<lizi>();
        Assert.NotEmpty(particles);
        Engine.Step(3);
        lizi first = particles[0];
        Assert.True(first.sudu < 0.05f && first.toumingdu < 1 && first.transform.localScale.x > 1);
        Assert.True(first.transform.position.y != 0 || first.transform.position.x != 0);
        Engine.Step(30);
        Assert.True(emitter == null && first == null);

        var particle = (GameObject)Object.Instantiate(Resources.Load("texiao/lizi"));
        var own = particle.AddComponent<lizi>();
        own.chushihua(0, 1, 0, 0.25f, 0.2f, 0);
        Engine.Step(3);
        Assert.InRange(own.toumingdu, 0.49f, 0.76f);
        Assert.Equal(own.toumingdu, own.pian.GetComponent<MeshRenderer>().material.GetColor("_Color").a);
        Assert.Equal(Vector3.zero.ToString(), particle.transform.position.ToString());
        Engine.Step(12);
        Assert.True(own == null);

        var frames = (GameObject)Object.Instantiate(Resources.Load("texiao/zhuangji"));
        Engine.Step(5);
        Assert.NotNull(frames.GetComponent<xuliezhen>().pian.GetComponent<MeshRenderer>().material.mainTexture);
        Engine.Step(15);
        Assert.True(frames == null);

        Play.Ui.Zhixing("jiesuan_chuangkou");
        Image tips = Play.Get<Image>("tips");
        Engine.Step(29);
        Assert.Null(tips.sprite);
        Engine.Step(2);
        Assert.Equal("tips_1", tips.sprite.name);
    }

    [Fact]
    public void J17_StartWindowFollowsTheScreenShape()
    {
        Play.Boot();
        Transform fitted = Engine.Find("anniu_zu", false).transform;
        Assert.Equal(-(2 - 1920f / 1080f) * 380 + 578, fitted.localPosition.y, 3);
        Engine.SetScreen(1080, 2340);
        Engine.Step(1);
        Assert.Equal(-(2 - 2340f / 1080f) * 380 + 578, fitted.localPosition.y, 3);
    }
}
