/*
 * Registers with Engine everything the game's scripts load at run time, plus the builder of scene
 * P001, and then drives the first frames. Setup has to come first: it resets Engine, fixes a
 * 1080×1920 screen and creates the data folder. It also hands Engine BuildAssets and BuildP001 as
 * callbacks, so when they run is up to Engine. Boot then only creates ApplicationScene and steps
 * frames until Engine reports P001 as loaded. The builders share small helpers, and they use Set
 * to write script fields, private ones included, through reflection by exact name.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the Unity player does for this game: builds scene P001 and the prefabs and materials that the scripts
/// load, with the inspector values they read, and plays the splash. Missing art is a blank named placeholder.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Count of ball materials, registered as juese_caizhi/1 to juese_caizhi/10; the loop in
    /// BuildAssets starts at 1, so there is no juese_caizhi/0.
    /// </summary>
    const int MaterialsPerBall = 10;

    /// <summary>Resets the engine stand-in and registers the assets and scene P001.</summary>
    public static void Setup(string persistentDataPath)
    {
        Engine.Reset();
        Engine.SetScreen(1080, 1920);
        // CreateDirectory does nothing when the folder already exists; the StreamingAssets folder
        // inside it, passed on as the second path, is not created here.
        Directory.CreateDirectory(persistentDataPath);
        Engine.SetPaths(persistentDataPath, Path.Combine(persistentDataPath, "StreamingAssets"));
        Engine.BuildAssets(BuildAssets);
        Engine.RegisterScene("P001", BuildP001);
    }

    /// <summary>
    /// Starts the splash and runs frames until P001 is loaded (1 s through the splash's Invoke), then P001's
    /// first frame, in which its scripts start.
    /// </summary>
    public static void Boot()
    {
        new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
        // At most 600 frames are stepped; if P001 is still not loaded by then, Boot returns
        // without an error after one more step in whatever scene is current.
        for (int i = 0; i < 600 && Engine.LoadedScene != "P001"; i++) Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// SetParent with false keeps local values, so x, y and z are local to parent and scaled by it;
    /// with no parent they are world coordinates.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static T Add<T>(string name, GameObject parent) where T : Component { return Make(name, parent).AddComponent<T>(); }

    static Material Blank(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    /// <summary>
    /// A sprite with only a name; Program's look command prints that name, which is how the art
    /// shown on an Image can be checked.
    /// </summary>
    static Sprite Art(string name) { return new Sprite { name = name }; }

    /// <summary>
    /// Finds public or non-public instance fields of the object's own type. A misspelled name makes
    /// GetField return null, so SetValue throws NullReferenceException; a value of the wrong type
    /// throws ArgumentException.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void BuildAssets()
    {
        for (int i = 1; i <= MaterialsPerBall; i++) Engine.AddResource("juese_caizhi/" + i, Blank("juese_caizhi_" + i));
        // Six scene materials, each with a "_b" partner, so changjing_caizhi/1 to 6 and 1_b to
        // 6_b; with yanjiang and hai below, that makes 14.
        for (int i = 1; i <= 6; i++)
        {
            Engine.AddResource("changjing_caizhi/" + i, Blank("changjing_" + i));
            Engine.AddResource("changjing_caizhi/" + i + "_b", Blank("changjing_" + i + "_b"));
        }
        Engine.AddResource("changjing_caizhi/yanjiang", Blank("yanjiang"));
        Engine.AddResource("changjing_caizhi/hai", Blank("hai"));
        // The player prefab and the rival prefab differ only in the woshijuese flag passed to
        // Ball.
        Engine.AddResource("woshijuese", Ball("woshijuese", 1));
        Engine.AddResource("Sphere", Ball("Sphere", 0));
        for (int i = 1; i <= 15; i++) Engine.AddResource("changjing/changjing" + i, Island("changjing" + i));
        BuildEffects();
        // The popup and snapshot prefabs carry the classes whose events the scripts can hook; the
        // watermark is a bare object.
        Engine.AddResource("UI/PopupMenu", Make("PopupMenu").AddComponent<PopupMenu>().gameObject);
        Engine.AddResource("UI/Snapshot", Make("Snapshot").AddComponent<Snapshot>().gameObject);
        Engine.AddResource("UI/SnapshotWaterMark", Make("SnapshotWaterMark"));
    }

    /// <summary>A ball: the player (woshijuese 1) or a rival (0), three units wide.</summary>
    static GameObject Ball(string name, int woshijuese)
    {
        GameObject root = Make(name);
        root.tag = "qiu";
        // With scale 3, the collider's radius of 0.5 gives a world radius of 1.5, and every local
        // offset below is tripled.
        root.transform.localScale = new Vector3(3, 3, 3);
        root.AddComponent<SphereCollider>().radius = 0.5f;
        root.AddComponent<TrailRenderer>();
        // Two sensors, zuo and you, at local x −0.4 and 0.4 and z 0.6: that is ±1.2 across and 1.8
        // ahead in world units, each with world radius 0.3 and its own Zuoyou_Script.
        foreach (var side in new[] { ("zuo", -0.4f), ("you", 0.4f) })
        {
            GameObject sensor = Make(side.Item1, root, side.Item2, 0, 0.6f);
            sensor.AddComponent<SphereCollider>().radius = 0.1f;
            sensor.AddComponent<Zuoyou_Script>();
        }
        GameObject body = Make("qiu_juese", root);
        body.AddComponent<Animation>();
        Add<SkinnedMeshRenderer>("qiu 1", body);
        Make("huangguan", root, 0, 0.6f).transform.localScale = new Vector3(0.1f, 1, 1);
        Make("qian", root, 0, 0, 0.5f);
        GameObject nameTag = Make("mingzi", root, 0, 0.8f);
        // The mover gets the name tag, its Text, the chenghao icon under it and the flag through
        // fields, before any frame runs.
        var mover = root.AddComponent<Yidong_Script>();
        mover.mingzi = nameTag;
        mover.mNameText = nameTag.AddComponent<Text>();
        mover.mAIGradeIcon = Add<Image>("chenghao", nameTag).gameObject;
        mover.woshijuese = woshijuese;
        return root;
    }

    /// <summary>An island: 24 units square before the game's scale of 2, the edge band 2 units inside.</summary>
    static GameObject Island(string name)
    {
        GameObject root = Make(name);
        Add<MeshRenderer>("shang", root);
        Add<MeshRenderer>("beike", root);
        Make("juese_zuobiao", root, 0, 0, -5);
        // Eleven spawn points on a circle of radius 8. Point i sits at angle i·2π/11, with x =
        // 8·sin and z = 8·cos, so point 1 is at about (4.32, 0, 6.73) and point 11, at 2π, lands
        // on about (0, 0, 8).
        for (int i = 1; i <= 11; i++)
        {
            double angle = i * 2 * Math.PI / 11;
            Make("shua_npc_zuobiao_" + i, root, (float)(8 * Math.Sin(angle)), 0, (float)(8 * Math.Cos(angle)));
        }
        GameObject siwang = Make("siwang", root);
        siwang.tag = "siwang";
        siwang.AddComponent<BoxCollider>().size = new Vector3(24, 10, 24);
        GameObject bianjie = Make("bianjie", root);
        bianjie.tag = "bianjie";
        bianjie.AddComponent<BoxCollider>().size = new Vector3(20, 10, 20);
        return root;
    }

    static void BuildEffects()
    {
        // shuliang must be set before a is allocated from it, so the array holds exactly 10
        // one-pixel frames, named zhuangji_0 to zhuangji_9.
        GameObject crash = Make("zhuangji");
        Add<MeshRenderer>("pian", crash).material = Blank("zhuangji");
        var frames = crash.AddComponent<xuliezhen>();
        frames.shuliang = 10;
        frames.a = new Texture[frames.shuliang];
        for (int i = 0; i < frames.shuliang; i++) frames.a[i] = new Texture2D(1, 1) { name = "zhuangji_" + i };
        frames.zhenlv = 20;
        frames.cishu = 1;
        Engine.AddResource("texiao/zhuangji", crash);

        // The same lizi object is both a resource of its own and the duixiang of both emitters
        // below, which get identical settings.
        GameObject particle = Make("lizi");
        Add<MeshRenderer>("pian", particle).material = new Material(Shader.Find("Legacy Shaders/Transparent/Diffuse")) { name = "lizi" };
        Engine.AddResource("texiao/lizi", particle);
        foreach (string name in new[] { "baoju", "texiao3" })
        {
            var emitter = Make(name).AddComponent<lizi_fasheqi>();
            emitter.duixiang = particle;
            emitter.shouming = 0.3f;
            emitter.jianxi = 0.04f;
            emitter.hudu = 360;
            emitter.zizhuan = 5;
            emitter.sudu = 0.05f;
            emitter.zuli = 0.9f;
            emitter.duixiang_zizhuan = 10;
            emitter.touming = 0.05f;
            emitter.hp = 0.4f;
            emitter.bianda = 0.02f;
            Engine.AddResource("texiao/" + name, emitter.gameObject);
        }
    }

    static void BuildP001()
    {
        var youxi = Make("youxi").AddComponent<Youxi_Script>();
        GameObject rig = Make("shexiangji");
        // The camera sits 25 up and 20 back from the rig and is pitched 50 degrees down about x;
        // the MainCamera tag is what Camera.main looks for.
        GameObject mainCamera = Make("Main Camera", rig, 0, 25, -20);
        mainCamera.transform.localRotation = Quaternion.Euler(50, 0, 0);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        Make("jilu").AddComponent<Jilu_Script>();
        Make("shouji_zhendong").AddComponent<Shouji_Script>();

        GameObject canvas = Make("CanvasRoot");
        GameObject start = Make("kaishi_chuangkou", canvas);
        Add<Image>("huizhang", start);
        Add<Text>("duanwei_miaoshu", start);
        Add<InputField>("juese_mingzi", start);
        Add<Zishiying_Script>("anniu_zu", start);
        GameObject settings = Make("shezhi_chuangkou", canvas);
        foreach (string name in new[] { "shezhi_sound", "shezhi_music", "shezhi_shake" }) Add<Image>(name, settings);
        GameObject results = Make("jiesuan_chuangkou", canvas);
        foreach (string name in new[] { "xiaomie", "paiming", "beijisha", "jiesuan_miaoshu" }) Add<Text>(name, results);
        Add<Image>("sidai", results);
        Make("shengli_jiemian", results);
        Make("shibai_jiemian", results);
        GameObject tips = Make("tips", results);
        tips.AddComponent<Image>();
        var tipsAnimation = tips.AddComponent<TipsAnimation>();
        tipsAnimation.animation_Clip = new[] { Art("tips_1"), Art("tips_2"), Art("tips_3") };
        // speed and repeat are written by field name through Set; speed has as many entries as
        // animation_Clip has sprites, three each.
        Set(tipsAnimation, "speed", new[] { 0.5f, 0.5f, 0.5f });
        Set(tipsAnimation, "repeat", true);
        Make("shengji_chuangkou", canvas);
        GameObject battle = Make("zhandou_chuangkou", canvas);
        Add<Text>("jisha", battle);
        Add<Text>("wanjia", battle);
        Add<Text>("jisha_dengji", Make("jishadengji", battle));
        GameObject prompt = Make("tishidonghua", canvas);
        prompt.AddComponent<Animation>();
        Add<Text>("yubei", prompt);
        // UIScript goes on the canvas after all its windows exist; the 13 sprites below are set by
        // field name, so each name must match a UIScript field.
        var ui = canvas.AddComponent<UIScript>();
        foreach (string name in new[] { "music_on", "music_off", "sound_on", "sound_off", "shake_on", "shake_off", "hong_sidai",
                                        "hui_sidai", "huizhang_qingtong", "huizhang_baiyin", "huizhang_huangjin", "huizhang_zuanshi", "huizhang_dashi" })
            Set(ui, name, Art(name));
        ui.mTips = tips;
        youxi.ui = ui;
        youxi.shexiangji = rig;
        youxi.zhuxiangji = mainCamera.transform;

        // Common.SetUIAnchorOffsetByAds looks up "UI Root/" plus an anchor name, so the three
        // anchors below must stay direct children of this object under these names.
        GameObject uiRoot = Make("UI Root", null, 0, -50000, 0);
        GameObject uiCamera = Make("Camera", uiRoot);
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        foreach (string name in new[] { "Screen_Bottom", "Screen_BottomRight", "Screen_BottomLeft" }) Add<UIAnchor>(name, uiRoot);
        Make("ReviewVersion", uiRoot);
        Make("AdsMask", uiRoot);
        Add<P001Scene>("P001", uiRoot);

        GameObject sounds = Make("shengyin");
        foreach (string name in new[] { "pengzhuang_yinxiao", "luoshui_yinxiao", "qiuti_bianda_yinxiao", "anniu_yinxiao", "weibu_pengzhuang_yinxiao",
                                        "daoshu_kaishi_yinxiao", "daoshu_jieshu_yinxiao", "shengli_yinxiao", "shibai_yinxiao" })
            Add<AudioSource>(name, sounds);
        Make("bgm").AddComponent<AudioSource>();
        // Seven objects, shu0 to shu6, stand in a row at z 40, with x = −40 + 13i running from −40
        // to 38.
        for (int i = 0; i < 7; i++) Make("shu" + i, null, -40 + i * 13, 0, 40).AddComponent<MeshRenderer>();
        Make("haimian", null, 0, -1).AddComponent<MeshRenderer>();
    }
}
