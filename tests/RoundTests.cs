using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J1, J3-J11: the splash and a round, in the scene that the host builds.
public class RoundTests
{
    static float Bearing(Vector3 from, Vector3 to)
    {
        float degrees = Mathf.Atan2(to.x - from.x, to.z - from.z) / Mathf.PI * 180;
        return degrees < 0 ? degrees + 360 : degrees;
    }

    [Fact]
    public void J1_SplashMakesTheSdkCallsAndLoadsP001AfterOneSecond()
    {
        Engine.Quiet = true;
        GameScene.Setup(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ball-tests-" + Guid.NewGuid().ToString("N")));
        new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
        Assert.Contains("[sdk] CallAction_Void(14,)", Engine.Log);
        Assert.Contains("[sdk] RegisterNotification()", Engine.Log);
        Engine.Step(59);
        Assert.Null(Engine.LoadedScene);
        Engine.Step(1);
        Assert.Equal("P001", Engine.LoadedScene);
        Assert.NotNull(GameObject.Find("ApplicationScene"));
        Assert.NotNull(GameObject.Find("youxi"));
    }

    [Fact]
    public void J3_StartScreenBuildsARoundFromTheRecord()
    {
        Play.Boot("3_0_1_1_7_Ann");
        Youxi_Script youxi = Play.Youxi;
        Assert.Equal("白银 3", Play.Get<Text>("duanwei_miaoshu").text);
        Assert.Equal("huizhang_baiyin", Play.Get<Image>("huizhang").sprite.name);
        Assert.Equal("Ann", Play.Get<InputField>("juese_mingzi").text);
        Assert.Equal("juese_caizhi_4", youxi.qiu[0].transform.Find("qiu_juese/qiu 1").GetComponent<SkinnedMeshRenderer>().material.name);
        Assert.False(Play.Active("shengyin"));
        Assert.Equal("sound_off", Play.Get<Image>("shezhi_sound").sprite.name);
        Assert.True(youxi.bgm.enabled && youxi.bgm.isPlaying);
        Assert.True(Play.Ui.shake_kaiqi);
        Assert.True(Play.Active("kaishi_chuangkou"));
        Assert.False(Play.Active("jiesuan_chuangkou") || Play.Active("shengji_chuangkou") || Play.Active("ReviewVersion"));
        Assert.Equal(youxi.transform.position.x, youxi.qiu[0].transform.position.x);
        for (int i = 1; i < 12; i++)
        {
            Assert.Equal(new Vector3(10000, 10000, 0).ToString(), youxi.qiu[i].transform.position.ToString());
            Assert.Equal(youxi.qiu[i].name, Play.Ball(i).mNameText.text);
            Assert.NotNull(Play.Ball(i).mAIGradeIcon.GetComponent<Image>().sprite);
        }
        GameObject island = Play.Field<GameObject>(youxi, "ditu");
        Assert.Matches("^changjing([1-9]|1[0-5])\\(Clone\\)$", island.name);
        string ground = island.transform.Find("shang").GetComponent<MeshRenderer>().material.name;
        Material side = island.transform.Find("beike").GetComponent<MeshRenderer>().material;
        Assert.Equal(ground + "_b", side.name);
        Assert.Same(side, Play.Get<MeshRenderer>("shu0").material);
        Assert.Equal(ground == "changjing_2" ? "yanjiang" : "hai", Play.Get<MeshRenderer>("haimian").material.name);
    }

    [Fact]
    public void J4_ColourButtonsWrapWithinTheTenMaterials()
    {
        Play.Boot("9_1_1_0_0_x");
        Youxi_Script youxi = Play.Youxi;
        Renderer body = youxi.qiu[0].transform.Find("qiu_juese/qiu 1").GetComponent<SkinnedMeshRenderer>();
        youxi.qiehuan_juesecaizhi(1);
        Assert.Equal(0, youxi.dangqian_caizhi);
        Assert.Equal("juese_caizhi_1", body.material.name);
        Assert.True(youxi.anniu_yinxiao.isPlaying);
        youxi.qiehuan_juesecaizhi(0);
        Assert.Equal(9, youxi.dangqian_caizhi);
        Assert.Equal("juese_caizhi_10", body.material.name);
    }

    [Fact]
    public void J5_CountdownDropsTheRivalsAndStartsPlay()
    {
        Play.Boot();
        Youxi_Script youxi = Play.Youxi;
        Text prompt = Play.Get<Text>("yubei");
        youxi.kaishiyouxi();
        Engine.Step(1);
        Assert.Equal("预备！\n3", prompt.text);
        Assert.True(Play.Active("zhandou_chuangkou") && Play.Active("tishidonghua"));
        Assert.True(Play.Get<Animation>("tishidonghua").isPlaying && youxi.daoshu_kaishi_yinxiao.isPlaying);
        Assert.True(youxi.Zanting);
        Engine.Step(60);
        Assert.Equal("预备！\n2", prompt.text);
        Assert.Equal(0, youxi.qiu[1].transform.position.y);
        Assert.Equal(10000, youxi.qiu[2].transform.position.y);
        Engine.Step(15);
        Assert.Equal(0, youxi.qiu[2].transform.position.y);
        Engine.Step(44);
        Assert.Equal("预备！\n1", prompt.text);
        Engine.Step(60);
        Assert.Equal("开始!", prompt.text);
        Assert.True(youxi.Zanting);
        Engine.Step(60);
        Assert.Equal("", prompt.text);
        Assert.False(youxi.Zanting);
        Assert.False(Play.Active("tishidonghua"));
        Assert.All(youxi.qiu, ball => Assert.InRange(ball.transform.position.x, -30, 30));
    }

    [Fact]
    public void J6_DragToTheRightTurnsThePlayerToNinetyDegrees()
    {
        Play.Boot();
        Play.StartRound();
        Yidong_Script player = Play.Ball(0);
        Engine.SetMouse(540, 960, true);
        Engine.Step(1);
        Engine.SetMouse(900, 960, true);
        Engine.Step(20);
        Assert.Equal(90, Play.Youxi.jiajiao, 3);
        Assert.Equal(90, player.transform.eulerAngles.y, 1);
        float x = player.transform.position.x;
        Engine.Step(10);
        Assert.True(player.transform.position.x > x + 1);
    }

    [Fact]
    public void J7_RivalsChaseTheTargetFleeTheirAttackerAndGrowWithKills()
    {
        Play.Boot();
        Play.StartRound();
        Yidong_Script player = Play.Ball(0), rival = Play.Ball(1);
        player.transform.position = new Vector3(10, 0, 0);
        rival.transform.position = Vector3.zero;
        rival.mubiao = player.gameObject;
        rival.cd = 0;
        rival.jisha = 2;
        Engine.Step(1);
        Vector3 front = player.transform.Find("qian").position;
        Assert.Equal(Bearing(rival.transform.position, front), rival.fangxiang, 3.0);
        Assert.Equal(3.6f, rival.transform.localScale.x, 3);
        Assert.Equal(3.6f, rival.tuowei.startWidth, 3);
        Assert.Equal(50, rival.mingzi.transform.eulerAngles.x, 1);

        rival.zhuangtai = "tao";
        rival.tao_cd = 50;
        rival.gongjilaiyuan = player.gameObject;
        Engine.Step(1);
        Assert.Equal(Bearing(player.transform.position, rival.transform.position), rival.fangxiang, 3.0);
    }

    [Fact]
    public void J7_RivalsTurnTheShortWayAcrossZeroAndDropADeadTarget()
    {
        Play.Boot();
        Play.StartRound();
        Yidong_Script rival = Play.Ball(1), target = Play.Ball(2);
        rival.transform.position = Vector3.zero;
        rival.cd = 10;
        rival.dangqian_fangxaing = 10;
        rival.fangxiang = 350;
        Engine.Step(1);
        Assert.Equal(7.5f, rival.dangqian_fangxaing, 1);

        rival.cd = 0;
        rival.mubiao = target.gameObject;
        Play.Place(target, 100, 0);
        Assert.Equal("siwang", target.zhuangtai);
        Assert.NotSame(target.gameObject, rival.mubiao);
        Assert.Equal("putong", rival.mubiao.GetComponent<Yidong_Script>().zhuangtai);
    }

    [Fact]
    public void J7_EdgeSensorsOutsideTheBandTurnARivalBack()
    {
        Play.Boot();
        Play.StartRound();
        Yidong_Script rival = Play.Ball(1);
        float edge = 10 * Play.IslandScale;
        rival.transform.eulerAngles = new Vector3(0, 90, 0);
        rival.dangqian_fangxaing = rival.fangxiang = 90;
        rival.transform.position = new Vector3(edge - 0.5f, 0, 0);
        Engine.Step(4);
        Assert.True(rival.zuo.jizhong > 0 && rival.you.jizhong > 0);
        Assert.Equal(25, rival.cd);
        Assert.True(rival.fangxiang <= 90 - 9 * 2);
        Assert.Equal("putong", rival.zhuangtai);
    }

    [Fact]
    public void J8_BallsThatMeetAreKnockedApartByTheRules()
    {
        Play.Boot();
        Play.StartRound();
        Play.Ui.shake_kaiqi = true;
        Yidong_Script player = Play.Ball(0), rival = Play.Ball(1);
        player.transform.position = new Vector3(-8, 0, 0);
        Play.Place(rival, -5.5f, 0);
        Assert.Equal(270, player.tui_jiaodu, 10.0);
        Assert.Equal(90, rival.tui_jiaodu, 10.0);
        Assert.Equal(0.15 / 0.2, player.tui_sudu / rival.tui_sudu, 3);
        Assert.InRange(rival.tui_sudu, 0.5f, 0.6f);
        Assert.Same(rival.gameObject, player.gongjilaiyuan);
        Assert.True(rival.qiu.GetComponent<Animation>().IsPlaying("shouji"));
        Assert.NotNull(GameObject.Find("zhuangji(Clone)"));
        Assert.Equal(0.5f, Play.Youxi.pengzhuang_yinxiao.volume);
        Assert.True(Play.Youxi.pengzhuang_yinxiao.isPlaying);
        Assert.Equal(1, Handheld.VibrateCount);
        Engine.Step(10);
        Assert.True(Vector3.Distance(player.transform.position, rival.transform.position) > 3);
    }

    [Fact]
    public void J8_TheBoostTakesTheAngleAcrossZeroAndTheVolumeItsFloor()
    {
        Play.Boot();
        Play.StartRound();
        Yidong_Script player = Play.Ball(0);
        Vector3 at = player.transform.position;
        // Heading 0, pushed towards 240: 120 degrees apart, a boost of 1/3, under the volume's floor.
        Play.Place(Play.Ball(1), at.x + (float)(2.5 * Math.Sin(Math.PI / 3)), at.z + 1.25f);
        Assert.Equal(240, player.tui_jiaodu, 3.0);
        Assert.InRange(player.jiasudu, 0.28f, 0.34f);
        Assert.Equal(0.4f, Play.Youxi.pengzhuang_yinxiao.volume);
    }

    [Fact]
    public void J9_ABallPushedOffDiesAndItsHitterTakesTheKills()
    {
        Play.Boot();
        Play.StartRound();
        Youxi_Script youxi = Play.Youxi;
        Yidong_Script player = Play.Ball(0), rival = Play.Ball(1);
        rival.jisha = 2;
        player.transform.position = new Vector3(-8, 0, 0);
        Play.Place(rival, -5.5f, 0);
        Assert.Same(player.gameObject, rival.gongjilaiyuan);
        Play.Place(rival, 100, 0);
        Assert.Equal("siwang", rival.zhuangtai);
        Assert.False(rival.GetComponent<SphereCollider>().enabled);
        Assert.Equal("", rival.mNameText.text);
        Assert.Equal(11, youxi.qiu_shuliang);
        Assert.Equal(3, player.jisha);
        Assert.Equal(1, youxi.jisha);
        Assert.Equal(1 / 3f, player.mingzi.transform.localScale.x, 3);
        Assert.Equal("+3", Play.Ui.jisha_dengji.text);
        Assert.True(youxi.qiuti_bianda_yinxiao.isPlaying);
        Engine.Step(20);
        Assert.Equal("", Play.Ui.jisha_dengji.text);
        Assert.True(rival.transform.position.y < -1);
        Assert.False(Play.Active("jiesuan_chuangkou"));

        Play.Place(player, -100, 0);
        Assert.True(Play.Active("jiesuan_chuangkou"));
        Assert.Equal("11", Play.Get<Text>("paiming").text);
        Assert.Equal(10, youxi.qiu_shuliang);
    }

    [Fact]
    public void J10_IslandShrinksOnlyOnceARoundStartsAndStopsAtHalf()
    {
        Play.Boot();
        Engine.Step(100);
        Assert.Equal(2f, Play.IslandScale);
        Play.Youxi.kaishiyouxi();
        Engine.Step(60);
        Assert.Equal(2 - 0.0003f * 50, Play.IslandScale, 4);
        Transform island = Play.Field<GameObject>(Play.Youxi, "ditu").transform;
        island.localScale = new Vector3(0.5002f, 1, 0.5002f);
        Engine.Step(30);
        Assert.Equal(0.4999f, Play.IslandScale, 4);
    }

    [Fact]
    public void J11_TheLastBallStandingWinsAndTheResultsFollow()
    {
        Play.Boot();
        Play.StartRound();
        Youxi_Script youxi = Play.Youxi;
        for (int i = 1; i < 12; i++) youxi.qiu[i].transform.position = new Vector3(100 + 10 * i, 0, 100);
        Engine.Step(2);
        Assert.Equal(1, youxi.qiu_shuliang);
        Assert.True(youxi.yijingshengli);
        Assert.True(youxi.qiu[0].transform.Find("huangguan").localScale.x > 0.1f);
        Assert.False(Play.Active("jiesuan_chuangkou"));
        Engine.Step(15);
        Assert.True(Play.Active("jiesuan_chuangkou") && Play.Active("shengli_jiemian"));
        Assert.Equal("你获得了胜利!", Play.Get<Text>("jiesuan_miaoshu").text);
        Assert.Equal("hong_sidai", Play.Get<Image>("sidai").sprite.name);
        Assert.Equal(1, youxi.shengli_cishu);
        Assert.True(youxi.Zanting);
    }
}
