/*
 * Runs one round of a ball game. Awake gathers scene objects, materials, names and sounds.
 * chushihua resets the round: it destroys the old balls, builds a random map, applies saved
 * settings, places the player in slot 0 and parks 11 NPCs far away. kaishiyouxi then starts a
 * 240-frame countdown in Update that moves the NPCs to their spawn points one by one and unpauses
 * play at 0. Each frame Update also moves the camera rig with the player, checks for a win and
 * turns pointer drags into the angle jiajiao, while FixedUpdate shrinks the map. chushihua must
 * run before kaishiyouxi, because the countdown and the map shrinking use what it creates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Youxi_Script : MonoBehaviour
{
    public UIScript ui;
    /// <summary>
    /// Save record found by the name "jilu" in Awake. congjilu_huoqushuju reads the colour,
    /// settings and player name from it.
    /// </summary>
    protected Jilu_Script jilu;
    public static bool GameFirstContrl = true;

    /// <summary>
    /// Paused flag. chushihua sets it, the countdown clears it at 0, and the end of the win delay
    /// sets it again. Other scripts read it through Zanting.
    /// </summary>
    private bool zanting;

    public GameObject shexiangji;
    public Transform zhuxiangji;

    /// <summary>
    /// Reset to 12 by chushihua. Here it is only compared with 1, in shengli.
    /// </summary>
    public int qiu_shuliang = 12;
    protected GameObject qiu_duixiang;
    /// <summary>
    /// Slot 0 is the player and slots 1 to 11 are NPCs. Awake replaces this array with one sized by
    /// qiu_shuliang.
    /// </summary>
    public GameObject[] qiu = new GameObject[12];
    /// <summary>
    /// Spawn marker per NPC index. shengcheng_ditu replaces it with a 12-slot array whose slot 0
    /// stays null.
    /// </summary>
    protected GameObject[] shua_npc_zuobiao = new GameObject[11];
    protected GameObject juese_zuobiao;

    protected GameObject ditu;
    protected bool ditu_suofang;

    protected GameObject[] shu;
    protected GameObject haimian;

    public int jisha;
    protected string[] npc_mingzi;
    public int zhunbei_jishi;
    public int shengli_cishu;
    public GameObject reviewVersion;

    protected int jiesuan_dengdai;
    /// <summary>
    /// Frames left between winning and opening the result window. Set to 15 each round.
    /// </summary>
    protected int shengli_dengdai;
    public bool yijingshengli;

    /// <summary>
    /// yidongqian is the touch point and yidonghou is a trailing point, both in units of
    /// tuodong_danwei pixels. Update pulls the trailing point toward the touch point, and their
    /// offset gives jiajiao.
    /// </summary>
    protected float yidongqian_x;
    protected float yidongqian_y;
    protected float yidonghou_x;
    protected float yidonghou_y;
    protected float juli;
    /// <summary>
    /// Drag direction in degrees. 0 points up the screen and 90 points right.
    /// </summary>
    public float jiajiao;
    /// <summary>
    /// One fifth of the shorter screen side, in pixels.
    /// </summary>
    protected float tuodong_danwei;

    /// <summary>
    /// Index into juese_caizhi, from 0 to 9.
    /// </summary>
    public int dangqian_caizhi;
    public Material[] juese_caizhi;

    public GameObject shengyin;
    public AudioSource pengzhuang_yinxiao;
    public AudioSource bgm;
    public AudioSource luoshui_yinxiao;
    public AudioSource anniu_yinxiao;
    public AudioSource qiuti_bianda_yinxiao;
    public AudioSource weibu_pengzhuang_yinxiao;
    public AudioSource daoshu_kaishi_yinxiao;
    public AudioSource daoshu_jieshu_yinxiao;
    public AudioSource shengli_yinxiao;
    public AudioSource shibai_yinxiao;

    protected int bofang_bgm;
    protected int yinxiao_bofang;

    void Awake()
    {
        // Throws NullReferenceException if no object named "jilu" exists.
        jilu = GameObject.Find("jilu").GetComponent<Jilu_Script>();
        qiu = new GameObject[qiu_shuliang];
        qiu_duixiang = Resources.Load<GameObject>("Sphere");

        reviewVersion = GameObject.Find("UI Root/ReviewVersion");
        shu = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            shu[i] = GameObject.Find("shu" + i);
        }
        haimian = GameObject.Find("haimian");
        // 44 names, indices 0 to 43, matching RandomRange(0, 43) in shengcheng_diren.
        npc_mingzi = new string[] { "杰森", "酷", "恐惧", "丑萌", "密沃", "马太福音", "路易", "艾伯特", "瑞安", "帕特里克", "山姆", "天使", "安东尼", "内森", "狮子座", "撒母耳", "布莱恩", "肖恩", "卡尔", "迭戈", "斯科特", "杰里", "凯尔", "尼克", "吉米", "杰夫", "约翰尼", "麦克", "亚伦", "凯利", "汤姆", "罗伯特", "佛雷德", "安德里亚", "西蒙", "马里奥", "维克多", "伊凡", "贾斯汀", "亚当", "肯尼斯", "雷蒙德", "奥斯卡", "塞巴斯" };
        juese_caizhi = new Material[10];
        for (int i = 0; i < 10; i++)
        {
            // Materials named 1 to 10 fill slots 0 to 9.
            juese_caizhi[i] = Resources.Load<Material>("juese_caizhi/" + (i + 1));
        }
        if (Screen.width > Screen.height)
        {
            // Screen.height / 5 is integer division done before storing the float. For example, a
            // shorter side of 1080 gives 216, so a 216-pixel drag counts as one unit.
            tuodong_danwei = Screen.height / 5;
        }
        else
        {
            tuodong_danwei = Screen.width / 5;
        }
        InitSound();
    }

    /// <summary>
    /// Inclusive at both ends, unlike Random.Range for ints; RandomRange(0, 9) can return 9.
    /// </summary>
    protected int RandomRange(int r1, int r2)
    {
        return UnityEngine.Random.Range(r1, r2 + 1);
    }

    public void kaishiyouxi()
    {
        // 240 Update frames of countdown, counted in frames rather than seconds. zhunbei_kaishi
        // acts at fixed counts on the way down.
        zhunbei_jishi = 240;
        ditu_suofang = true;
        ui.Zhixing("jinru_youxi");
    }

    public void chushihua()
    {
        zanting = true;
        for (int i = 0; i < 12; i++)
        {
            Destroy(qiu[i]);
        }
        qiu_shuliang = 12;
        jisha = 0;
        // The map is built before spawning because the player and NPC positions come from its
        // marker children.
        shengcheng_ditu();
        // Loads the saved colour index before the player's material is set below.
        congjilu_huoqushuju();
        qiu[0] = GameObject.Instantiate(Resources.Load<GameObject>("woshijuese"), transform.position, transform.rotation);
        qiu[0].transform.Find("qiu_juese/qiu 1").GetComponent<SkinnedMeshRenderer>().material = juese_caizhi[dangqian_caizhi];
        qiu[0].transform.position = juese_zuobiao.transform.position;
        shexiangji.transform.position = qiu[0].transform.position;
        shengcheng_diren();
        // Resets the win state, so the crown growth and the 15-frame delay in shengli start over.
        yijingshengli = false;
        shengli_dengdai = 15;
    }

    protected void shengcheng_diren()
    {
        for (int i = 1; i < 12; i++)
        {
            // Parked at (10000, 10000, 0) until the countdown moves each NPC to its spawn point.
            qiu[i] = GameObject.Instantiate(qiu_duixiang, new Vector3(10000, 10000, 0), qiu_duixiang.transform.rotation);
            qiu[i].transform.Find("qiu_juese/qiu 1").GetComponent<SkinnedMeshRenderer>().material = juese_caizhi[RandomRange(0, 9)];
            // Names are picked independently, so two NPCs can share the same name.
            qiu[i].name = npc_mingzi[RandomRange(0, 43)];
            qiu[i].GetComponent<Yidong_Script>().mNameText.text = "" + qiu[i].name;
        }
    }

    protected void zhunbei_kaishi()
    {
        // Decrements every frame, including before kaishiyouxi and after 0, where no branch
        // matches. For example, counting down from 240, NPC 1 appears after 61 frames at 179, then
        // one more every 15 frames until NPC 11 at 30.
        zhunbei_jishi--;
        if (zhunbei_jishi == 179)
        {
            ui.yubei.text = "预备！\n2";
            daoshu_kaishi_yinxiao.Play();
            qiu[1].transform.position = shua_npc_zuobiao[1].transform.position;
            // Subtracts the marker's own height so the NPC sits at y = 0.
            qiu[1].transform.position -= new Vector3(0, qiu[1].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 165)
        {
            qiu[2].transform.position = shua_npc_zuobiao[2].transform.position;
            qiu[2].transform.position -= new Vector3(0, qiu[2].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 150)
        {
            qiu[3].transform.position = shua_npc_zuobiao[3].transform.position;
            qiu[3].transform.position -= new Vector3(0, qiu[3].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 135)
        {
            qiu[4].transform.position = shua_npc_zuobiao[4].transform.position;
            qiu[4].transform.position -= new Vector3(0, qiu[4].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 120)
        {
            ui.yubei.text = "预备！\n1";
            daoshu_kaishi_yinxiao.Play();
            qiu[5].transform.position = shua_npc_zuobiao[5].transform.position;
            qiu[5].transform.position -= new Vector3(0, qiu[5].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 105)
        {
            qiu[6].transform.position = shua_npc_zuobiao[6].transform.position;
            qiu[6].transform.position -= new Vector3(0, qiu[6].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 90)
        {
            qiu[7].transform.position = shua_npc_zuobiao[7].transform.position;
            qiu[7].transform.position -= new Vector3(0, qiu[7].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 75)
        {
            qiu[8].transform.position = shua_npc_zuobiao[8].transform.position;
            qiu[8].transform.position -= new Vector3(0, qiu[8].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 60)
        {
            ui.yubei.text = "开始!";
            daoshu_kaishi_yinxiao.Play();
            qiu[9].transform.position = shua_npc_zuobiao[9].transform.position;
            qiu[9].transform.position -= new Vector3(0, qiu[9].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 45)
        {
            qiu[10].transform.position = shua_npc_zuobiao[10].transform.position;
            qiu[10].transform.position -= new Vector3(0, qiu[10].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 30)
        {
            qiu[11].transform.position = shua_npc_zuobiao[11].transform.position;
            qiu[11].transform.position -= new Vector3(0, qiu[11].transform.position.y, 0);
        }
        else if (zhunbei_jishi == 0)
        {
            // At 0 the countdown ends: the text is cleared, the hint is hidden and play is
            // unpaused.
            ui.yubei.text = "";
            ui.tishidonghua.SetActive(false);
            zanting = false;
        }
    }

    protected void shengli()
    {
        // A win requires exactly one ball left and a player state other than "siwang". Once
        // yijingshengli is set, only chushihua clears it.
        if (qiu_shuliang == 1)
        {
            if (qiu[0].GetComponent<Yidong_Script>().zhuangtai != "siwang")
            {
                yijingshengli = true;
            }
        }
        if (yijingshengli)
        {
            shengli_dengdai--;
            // The crown's X scale grows by 10% per frame until it reaches 1. For example, from 0.5
            // it takes 8 frames (0.5 × 1.1^8 ≈ 1.07).
            if (qiu[0].transform.Find("huangguan").gameObject.transform.localScale.x < 1)
            {
                qiu[0].transform.Find("huangguan").gameObject.transform.localScale = new Vector3(qiu[0].transform.Find("huangguan").gameObject.transform.localScale.x * 1.1f, 1f, 1f);
            }
            // After 15 winning frames the game pauses and the result window opens. The counter
            // then goes negative and never reaches 0 again this round.
            if (shengli_dengdai == 0)
            {
                zanting = true;
                ui.Zhixing("jiesuan_chuangkou");
            }
        }
    }

    void FixedUpdate()
    {
        // Runs on the fixed step, so the map shrinks by a set amount per physics step whatever the
        // frame rate.
        ditu_suoxiao();
    }

    void Update()
    {
        // Both arrays exist once Awake has run, so the countdown ticks every frame.
        if (shua_npc_zuobiao != null && qiu != null)
        {
            zhunbei_kaishi();
        }
        // qiu[0] is null until chushihua runs. The camera rig follows the player on X and Z with Y
        // pinned to 0.
        if (qiu[0] != null)
        {
            shexiangji.transform.position = qiu[0].transform.position;
            shexiangji.transform.position = new Vector3(shexiangji.transform.position.x, 0, shexiangji.transform.position.z);
        }
        shengli();
        if (Input.GetMouseButtonDown(0))
        {
            float cha_x, cha_y;
            // On a new press, both points shift by the same jump to the new pointer position. This
            // keeps their offset, so the direction does not jump when a drag begins.
            cha_x = Input.mousePosition.x / tuodong_danwei - yidongqian_x;
            cha_y = Input.mousePosition.y / tuodong_danwei - yidongqian_y;
            yidongqian_x += cha_x;
            yidongqian_y += cha_y;
            yidonghou_x += cha_x;
            yidonghou_y += cha_y;
        }
        else if (Input.GetMouseButton(0))
        {
            // While the button is held, only the touch point follows the pointer. The trailing
            // point catches up below.
            yidongqian_x = Input.mousePosition.x / tuodong_danwei;
            yidongqian_y = Input.mousePosition.y / tuodong_danwei;
        }
        // Squared distance in drag units. Above 0.2 (about 0.45 units) the trailing point closes a
        // quarter of the gap each frame. The gap therefore stops at or under 0.45, so jiajiao
        // keeps its last direction after release.
        juli = (yidongqian_x - yidonghou_x) * (yidongqian_x - yidonghou_x) + (yidongqian_y - yidonghou_y) * (yidongqian_y - yidonghou_y);
        if (juli > 0.2f)
        {
            yidonghou_x += (yidongqian_x - yidonghou_x) / 4;
            yidonghou_y += (yidongqian_y - yidonghou_y) / 4;
        }
        // Atan2(dx, dy) takes X first, so the angle is measured from screen-up toward the right.
        // For example, dx = 1, dy = 0 gives 90.
        jiajiao = Mathf.Atan2(yidongqian_x - yidonghou_x, yidongqian_y - yidonghou_y) / 3.1415926f * 180;
    }

    protected void ditu_suoxiao()
    {
        if (ditu_suofang)
        {
            // Shrinks X and Z by 0.0003 per fixed step from 2, the value set by shengcheng_ditu,
            // down to 0.5. That takes about 5000 steps.
            if (ditu.transform.localScale.x > 0.5f)
            {
                ditu.transform.localScale -= new Vector3(0.0003f, 0f, 0.0003f);
            }
        }
    }
    public void qiehuan_juesecaizhi(int fangxiang)
    {
        // A value of 1 steps forward and any other value steps back, wrapping within 0 to 9.
        if (fangxiang == 1)
        {
            dangqian_caizhi++;
            if (dangqian_caizhi > 9)
            {
                dangqian_caizhi = 0;
            }
        }
        else
        {
            dangqian_caizhi--;
            if (dangqian_caizhi < 0)
            {
                dangqian_caizhi = 9;
            }
        }
        // Needs qiu[0], so this only works after chushihua has run.
        qiu[0].transform.Find("qiu_juese/qiu 1").GetComponent<SkinnedMeshRenderer>().material = juese_caizhi[dangqian_caizhi];
        anniu_yinxiao.Play();
    }

    protected void shengcheng_ditu()
    {
        if (ditu != null)
        {
            Destroy(ditu);
        }
        GameObject ditu_moxing;
        // RandomRange is inclusive, so changjing1 to changjing15 can be chosen.
        ditu_moxing = Resources.Load<GameObject>("changjing/changjing" + RandomRange(1, 15));
        ditu = GameObject.Instantiate(ditu_moxing, ditu_moxing.transform.position, ditu_moxing.transform.rotation);
        // Set to 2 on X and Z each round. ditu_suoxiao shrinks it from here.
        ditu.transform.localScale = new Vector3(2, ditu.transform.localScale.y, 2);

        // One index from 1 to 6 picks both the ground material and the "_b" material. Index 2 also
        // gives the water plane "yanjiang" instead of "hai".
        int tudi_suiji = RandomRange(1, 6);
        ditu.transform.Find("shang").GetComponent<MeshRenderer>().material = Resources.Load<Material>("changjing_caizhi/" + tudi_suiji);
        ditu.transform.Find("beike").GetComponent<MeshRenderer>().material = Resources.Load<Material>("changjing_caizhi/" + tudi_suiji + "_b");
        for (int i = 0; i < 7; i++)
        {
            // The seven tree objects take the same material as "beike".
            shu[i].GetComponent<MeshRenderer>().material = ditu.transform.Find("beike").GetComponent<MeshRenderer>().material;
        }
        if (tudi_suiji == 2)
        {
            haimian.GetComponent<MeshRenderer>().material = Resources.Load<Material>("changjing_caizhi/yanjiang");
        }
        else
        {
            haimian.GetComponent<MeshRenderer>().material = Resources.Load<Material>("changjing_caizhi/hai");
        }

        juese_zuobiao = ditu.transform.Find("juese_zuobiao").gameObject;
        // Slot 0 is left null, and NPC i uses marker i.
        shua_npc_zuobiao = new GameObject[12];
        for (int i = 1; i < 12; i++)
        {
            shua_npc_zuobiao[i] = ditu.transform.Find("shua_npc_zuobiao_" + i).gameObject;
        }
        // Shrinking stays off until kaishiyouxi turns it on.
        ditu_suofang = false;
    }

    protected void InitSound()
    {
        shengyin = GameObject.Find("shengyin");
        pengzhuang_yinxiao = GameObject.Find("pengzhuang_yinxiao").GetComponent<AudioSource>();
        bgm = GameObject.Find("bgm").GetComponent<AudioSource>();
        luoshui_yinxiao = GameObject.Find("luoshui_yinxiao").GetComponent<AudioSource>();
        qiuti_bianda_yinxiao = GameObject.Find("qiuti_bianda_yinxiao").GetComponent<AudioSource>();
        anniu_yinxiao = GameObject.Find("anniu_yinxiao").GetComponent<AudioSource>();
        weibu_pengzhuang_yinxiao = GameObject.Find("weibu_pengzhuang_yinxiao").GetComponent<AudioSource>();
        daoshu_kaishi_yinxiao = GameObject.Find("daoshu_kaishi_yinxiao").GetComponent<AudioSource>();
        daoshu_jieshu_yinxiao = GameObject.Find("daoshu_jieshu_yinxiao").GetComponent<AudioSource>();
        shengli_yinxiao = GameObject.Find("shengli_yinxiao").GetComponent<AudioSource>();
        shibai_yinxiao = GameObject.Find("shibai_yinxiao").GetComponent<AudioSource>();
        // Playback starts here in Awake, before congjilu_huoqushuju reads the saved settings.
        bgm_bofang();
    }

    public void bgm_bofang()
    {
        bgm.Play();
    }

    public bool Zanting
    {
        get
        {
            return zanting;
        }
    }

    protected void congjilu_huoqushuju()
    {
        dangqian_caizhi = jilu.jilu_juese_yanse;
        // Saved values other than 1 or 0 leave the ui flags as they were.
        if (jilu.jilu_sound == 1)
        {
            ui.sound_kaiqi = true;
        }
        else if (jilu.jilu_sound == 0)
        {
            ui.sound_kaiqi = false;
        }
        if (jilu.jilu_music == 1)
        {
            ui.music_kaiqi = true;
        }
        else if (jilu.jilu_music == 0)
        {
            ui.music_kaiqi = false;
        }
        if (jilu.jilu_shake == 1)
        {
            ui.shake_kaiqi = true;
        }
        else if (jilu.jilu_shake == 0)
        {
            ui.shake_kaiqi = false;
        }
        shengli_cishu = jilu.jilu_duanwei;
        ui.juese_mingzi.text = "" + jilu.dangqian_jilu_mingzi;
    }
}
