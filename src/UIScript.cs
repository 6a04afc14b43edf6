/*
 * Drives a game's menu and result UI from one MonoBehaviour that caches scene objects in Awake and
 * then switches panels through the string-keyed Zhixing method. Start opens the first screen
 * through Zhixing("kaishi_youxi"). Cases that change screens clear the panels with UI_qingchu and
 * then activate the one they need. The sound, music and shake flags live here and are copied onto
 * button sprites and onto youxi's audio objects whenever they are toggled or a panel is reopened.
 * Update polls youxi every frame for live counters and moves the jishadengji object on a frame
 * countdown, while Huizhang_shengji maps youxi.shengli_cishu to a badge sprite and tier text.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;  //加载场景
public class UIScript : MonoBehaviour
{
    /// <summary>
    /// Shared game-state component that Zhixing and Update read and drive, so Awake must find it
    /// before Start runs.
    /// </summary>
    protected Youxi_Script youxi;
    /// <summary>
    /// Any Inspector value is replaced in Awake by the component found on the shouji_zhendong
    /// object; only the shezhi_shake case calls it.
    /// </summary>
    public Shouji_Script zhendong; //手机震动
   //开始窗口
    protected GameObject kaishi_chuangkou;
    //结算窗口
    protected GameObject jiesuan_chuangkou;
    //升级窗口
    protected GameObject shengji_chuangkou;
    //战斗窗口
    protected GameObject zhandou_chuangkou;

    /// <summary>
    /// Update rewrites this with youxi.jisha every frame.
    /// </summary>
    protected Text jisha;
    /// <summary>
    /// Filled only on the settlement screen, from youxi.jisha.
    /// </summary>
    protected Text xiaomie;
    /// <summary>
    /// Settlement placement text; its value and colour both come from youxi.qiu_shuliang in the
    /// jiesuan_chuangkou case.
    /// </summary>
    protected Text paiming;
    /// <summary>
    /// Holds the name of the gongjilaiyuan object after a loss by collision, and is emptied in
    /// every other settlement outcome.
    /// </summary>
    protected Text beijisha;
    protected int lordint_cd = 5;
    
    /// <summary>
    /// Cleared by Update once jisha_jishi falls to 100 or below; another script must set its text
    /// for anything to show.
    /// </summary>
    public Text jisha_dengji;

    //设置窗口
    protected GameObject shezhi_chuangkou;  protected bool shezhi_kaiqi;//设置窗口开启中
    protected GameObject shezhi_sound;//设置声音
    protected GameObject shezhi_music;//设置音乐
    protected GameObject shezhi_shake;//震动设置
    /// <summary>
    /// These three flags are the only stored settings here; each toggle case flips its flag and
    /// swaps the matching sprite pair, and kaishi_youxi and shezhi_anniu reapply them to the
    /// buttons.
    /// </summary>
    public bool sound_kaiqi;//声音开启中
    public bool music_kaiqi;//音乐开启中
    public bool shake_kaiqi;//震动开启中
    /// <summary>
    /// Each on/off pair is written into the Image of the matching shezhi_ button whenever its flag
    /// is applied.
    /// </summary>
    public Sprite music_on;
    public Sprite music_off;
    public Sprite sound_on;
    public Sprite sound_off;
    public Sprite shake_on;
    public Sprite shake_off;

    /// <summary>
    /// ShowTips logs an error and does nothing when this is unassigned.
    /// </summary>
    public GameObject mTips;

    //战斗提示动画
    public GameObject tishidonghua;
    /// <summary>
    /// Rewritten every frame by Update with youxi.qiu_shuliang.
    /// </summary>
    protected Text wanjia;
    /// <summary>
    /// Set once to a fixed string when jinru_youxi starts; nothing in this class changes it
    /// afterwards.
    /// </summary>
    public Text yubei;

    protected GameObject shengli_jiemian;
    protected GameObject shibai_jiemian;
    protected Text jiesuan_miaoshu;//结算界面描述
    /// <summary>
    /// Ribbon Image, given hong_sidai on a win and hui_sidai on a loss.
    /// </summary>
    protected GameObject sidai;//绶带
    public Sprite hong_sidai;
    public Sprite hui_sidai;

    /// <summary>
    /// Badge Image whose sprite Huizhang_shengji picks from the five huizhang_ sprites.
    /// </summary>
    protected GameObject huizhang;//徽章
    protected Text duanwei_miaoshu;//段位描述
    public Sprite huizhang_qingtong;
    public Sprite huizhang_baiyin;
    public Sprite huizhang_huangjin;
    public Sprite huizhang_zuanshi;
    public Sprite huizhang_dashi;

    //称号
    public InputField juese_mingzi;

    //击杀等级
    public GameObject jishadengji;
    /// <summary>
    /// Frame countdown for the rising jishadengji object; this class only decrements it, so another
    /// script must load it.
    /// </summary>
    public int jisha_jishi; //显示击杀文字计时

    public string[] shenglimiaoshu_ku;//结算描述库
    /// <summary>
    /// Receives the match record through LoadDetailsFromGame at every settlement.
    /// </summary>
    public Jilu_Script jilu;
    // Use this for initialization
    private void Awake()
    {

        // GameObject.Find only returns active objects, so every object looked up here must be
        // active when the scene loads. UI_qingchu hides them later, and the cached references let
        // them be shown again. A missing name makes the chained GetComponent call throw, and Awake
        // stops at that line.
        youxi = GameObject.Find("youxi").GetComponent<Youxi_Script>();
        zhendong = GameObject.Find("shouji_zhendong").GetComponent<Shouji_Script>();

        //开始窗口
        kaishi_chuangkou = GameObject.Find("kaishi_chuangkou");

        //结算窗口
        jiesuan_chuangkou = GameObject.Find("jiesuan_chuangkou");

        //升级窗口
        shengji_chuangkou = GameObject.Find("shengji_chuangkou");

        //战斗窗口
        zhandou_chuangkou = GameObject.Find("zhandou_chuangkou");

        jisha = GameObject.Find("jisha").GetComponent<Text>();
        xiaomie = GameObject.Find("xiaomie").GetComponent<Text>();
        paiming = GameObject.Find("paiming").GetComponent<Text>();
        beijisha = GameObject.Find("beijisha").GetComponent<Text>();

        // Public field, but any Inspector value is overwritten by this lookup.
        jisha_dengji = GameObject.Find("jisha_dengji").GetComponent<Text>();

        //设置窗口
        shezhi_chuangkou = GameObject.Find("shezhi_chuangkou");
        shezhi_sound = GameObject.Find("shezhi_sound");//设置声音
        shezhi_music = GameObject.Find("shezhi_music");//设置音乐
        shezhi_shake = GameObject.Find("shezhi_shake");//设置震动

        tishidonghua = GameObject.Find("tishidonghua");//战斗提示动画

        wanjia = GameObject.Find("wanjia").GetComponent<Text>();
        yubei = GameObject.Find("yubei").GetComponent<Text>();

        //生力/失败界面
        shengli_jiemian = GameObject.Find("shengli_jiemian");
        shibai_jiemian = GameObject.Find("shibai_jiemian");

        jiesuan_miaoshu = GameObject.Find("jiesuan_miaoshu").GetComponent<Text>();
        sidai = GameObject.Find("sidai");

        //结算界面
        huizhang = GameObject.Find("huizhang");
        duanwei_miaoshu = GameObject.Find("duanwei_miaoshu").GetComponent<Text>();

        juese_mingzi = GameObject.Find("juese_mingzi").GetComponent<InputField>();

        jishadengji = GameObject.Find("jishadengji");
        jilu = GameObject.Find("jilu").GetComponent<Jilu_Script>();//引用计步器

}

/// <summary>
/// Awake has already filled every reference, so the first screen can be built here.
/// </summary>
void Start()
    {
        Zhixing("kaishi_youxi");
    }

    /// <summary>
    /// Hides the panels, the settings window and the prompt animation, so no earlier panel lingers.
    /// It does not reset shezhi_kaiqi.
    /// </summary>
    protected void UI_qingchu()//清库界面
    {
        kaishi_chuangkou.SetActive(false);
        jiesuan_chuangkou.SetActive(false);
        shengji_chuangkou.SetActive(false);
        zhandou_chuangkou.SetActive(false);
        shezhi_chuangkou.SetActive(false);
        tishidonghua.SetActive(false);
        shengli_jiemian.SetActive(false);
        shibai_jiemian.SetActive(false);
    }

    /// <summary>
    /// Dispatches a UI action by name; an unknown string matches no case and changes nothing. The
    /// shezhi_shake, shezhi_sound and shezhi_music cases only flip one setting and leave the
    /// visible panels as they are.
    /// </summary>
    public void Zhixing(string neirong)
    {
        switch (neirong)
        {
            case "kaishi_youxi":
                UI_qingchu();
                // Runs the game's reset before the rank is drawn, so the badge reflects
                // shengli_cishu as it stands after chushihua.
                youxi.chushihua();//游戏数值初始化
                kaishi_chuangkou.SetActive(true);
                Debug.Log(" 游戏胜利次数 " + youxi.shengli_cishu);
                // e.g. a count of 3 picks huizhang_qingtong with tier text ending in 2.
                Huizhang_shengji(youxi.shengli_cishu);//设置段位
                //设置声音 

                if (sound_kaiqi)
                {
                    // Reapplies the stored sound flag to the button and to youxi.shengyin each
                    // time this screen opens.
                    shezhi_sound.GetComponent<Image>().sprite = sound_on;
                    youxi.shengyin.SetActive(true);
                }
                else
                {
                    shezhi_sound.GetComponent<Image>().sprite = sound_off;
                    youxi.shengyin.SetActive(false);
                }
                //设置音乐

                if (music_kaiqi)
                {
                    // Music on also calls bgm_bofang here, unlike the reapply in shezhi_anniu,
                    // which only enables bgm.
                    shezhi_music.GetComponent<Image>().sprite = music_on;
                    youxi.bgm.enabled = true;
                    youxi.bgm_bofang();
                }
                else
                {
                    shezhi_music.GetComponent<Image>().sprite = music_off;
                    youxi.bgm.enabled = false;
                }


                //是否显示广告热区

                youxi.reviewVersion.SetActive(false);
                
                break;
            case "jinru_youxi":     //进入游戏
              
                UI_qingchu();
                zhandou_chuangkou.SetActive(true);//进入战斗窗口
               
               
                // UI_qingchu has just hidden the prompt object, so it must be reactivated before
                // its Animation can play.
                tishidonghua.SetActive(true);
                tishidonghua.GetComponent<Animation>().Play();
                yubei.text = "预备！\n3";

                youxi.daoshu_kaishi_yinxiao.Play();
                break;
            case "jiesuan_chuangkou"://结算
                UI_qingchu();
                jiesuan_chuangkou.SetActive(true);
                xiaomie.text = string.Empty + youxi.jisha;//游戏获得的击杀数
                // A count of 0 shows placement 1 in the same colour as a count of 1. Counts of 2
                // and 3 get their own colours, and anything higher is white; e.g. 5 shows "5" in
                // white.
                if (youxi.qiu_shuliang == 0)
                {
                    paiming.text = "1";
                    paiming.color = new Color(1f, 0.8f, 0f);
                }
                else
                {
                    paiming.text = string.Empty + youxi.qiu_shuliang;//排名

                    if (youxi.qiu_shuliang == 1)
                    {
                        paiming.color = new Color(1f, 0.8f, 0f);
                    }
                    else if (youxi.qiu_shuliang == 2)
                    {
                        paiming.color = new Color(0.87f, 0.46f, 0.22f);
                    }
                    else if (youxi.qiu_shuliang == 3)
                    {
                        paiming.color = new Color(0.79f, 0.29f, 0.72f);
                    }
                    else
                    {
                        paiming.color = new Color(1f, 1f, 1f);
                    }
                }

                if (youxi.yijingshengli)
                {

                    jiesuan_miaoshu.text =
                    "你获得了胜利!";
                    sidai.GetComponent<Image>().sprite = hong_sidai;
                    shengli_jiemian.SetActive(true);
                    beijisha.text = string.Empty;

                    //播放胜利音效
                    youxi.shengli_yinxiao.Play();
                    // Each win raises shengli_cishu by one, and the next kaishi_youxi passes it to
                    // Huizhang_shengji; e.g. five wins move the badge from huizhang_qingtong to
                    // huizhang_baiyin.
                    youxi.shengli_cishu += 1;
                }
                else
                {
                    shibai_jiemian.SetActive(true);//失败界面
                    sidai.GetComponent<Image>().sprite = hui_sidai;
                    //播放失败音效
                    youxi.shibai_yinxiao.Play();

                    // Treats the first element of youxi.qiu as the player's ball, so the array
                    // must be non-empty and that object must carry Yidong_Script. A non-null
                    // gongjilaiyuan selects the message that names the other object.
                    if (youxi.qiu[0].GetComponent<Yidong_Script>().gongjilaiyuan != null) //被其他球打飞
                    {
                        jiesuan_miaoshu.text = "你被撞飞了:";
                        beijisha.text = string.Empty + youxi.qiu[0].GetComponent<Yidong_Script>().gongjilaiyuan.name;
                    }
                    else
                    {
                        jiesuan_miaoshu.text = "你失败了";
                        beijisha.text = string.Empty;
                    }
                }

                // Runs after both the win and the loss branch.
                jilu.LoadDetailsFromGame();//游戏中动作被记录到计步器中
                // Calls a shared static helper with true at every settlement, win or loss.
                Common.ShowChartBoost(true);
                // The static flag is cleared right after, so tips show on the first settlement
                // only and stay hidden on later ones unless another script sets the flag again.
                if (Youxi_Script.GameFirstContrl)
                {
                    ShowTips(true);
                }
                else
                {
                    ShowTips(false);
                }

                Youxi_Script.GameFirstContrl = false;
                break;
            // Works as an open/close toggle on shezhi_kaiqi. UI_qingchu has already hidden the
            // settings window, so the open branch reactivates it and repaints all three buttons
            // from the flags.
            case "shezhi_anniu":
                UI_qingchu();
                kaishi_chuangkou.SetActive(true);//开始界面
                if (!shezhi_kaiqi)
                {
                    shezhi_chuangkou.SetActive(true);
                    shezhi_kaiqi = true;//开启设置窗口

                    //设置震动
                    if (shake_kaiqi)
                    {
                        shezhi_shake.GetComponent<Image>().sprite = shake_on;
                    }
                    else
                    {
                        shezhi_shake.GetComponent<Image>().sprite = shake_off;
                    }
                    //设置声音 

                    if (sound_kaiqi)
                    {
                        shezhi_sound.GetComponent<Image>().sprite = sound_on;
                        youxi.shengyin.SetActive(true);
                    }
                    else
                    {
                        shezhi_sound.GetComponent<Image>().sprite = sound_off;
                        youxi.shengyin.SetActive(false);
                    }
                    //设置音乐

                    if (music_kaiqi)
                    {
                        shezhi_music.GetComponent<Image>().sprite = music_on;
                        youxi.bgm.enabled = true;
                    }
                    else
                    {
                        shezhi_music.GetComponent<Image>().sprite = music_off;
                        youxi.bgm.enabled = false;
                    }

                }
                else
                {
                    shezhi_chuangkou.SetActive(false);
                    shezhi_kaiqi = false;//关闭设置窗口
                }
                break;

            case "shezhi_shake":
                // Turning shake on fires zhendong.zhendong() once as feedback; turning it off only
                // swaps the sprite.
                if (shake_kaiqi)
                {
                    shezhi_shake.GetComponent<Image>().sprite = shake_off;
                    shake_kaiqi = false;
                }
                else
                {
                    shezhi_shake.GetComponent<Image>().sprite = shake_on;
                    shake_kaiqi = true;
                    zhendong.zhendong();
                }
                break;
            case "shezhi_sound":
                // Flag, sprite and youxi.shengyin change together so they stay in step.
                if (sound_kaiqi)
                {
                    shezhi_sound.GetComponent<Image>().sprite = sound_off;
                    sound_kaiqi = false;
                    youxi.shengyin.SetActive(false);

                }
                else
                {
                    shezhi_sound.GetComponent<Image>().sprite = sound_on;
                    sound_kaiqi = true;
                    youxi.shengyin.SetActive(true);
                }
                break;

            case "shezhi_music":
                // Enabling music also calls bgm_bofang, while disabling only turns the bgm
                // component off.
                if (music_kaiqi)
                {
                    shezhi_music.GetComponent<Image>().sprite = music_off;
                    music_kaiqi = false;
                    youxi.bgm.enabled = false;
                }
                else
                {
                    shezhi_music.GetComponent<Image>().sprite = music_on;
                    music_kaiqi = true;
                    youxi.bgm.enabled = true;
                    youxi.bgm_bofang();
                }
                break;
            // Closes settings by clearing the panels and reopening the start panel. It also resets
            // shezhi_kaiqi, so the next shezhi_anniu opens the window again.
            case "shezhi_tuichu":
                UI_qingchu();
                kaishi_chuangkou.SetActive(true);//开始界面
                shezhi_kaiqi = false;

                break;
        }
    }
    /// <summary>
    /// Plays the anniu_yinxiao source on youxi; no method in this class calls it.
    /// </summary>
    public void Bofang_anniuyinxiao()
    {
        youxi.anniu_yinxiao.Play();
    }
    // Update is called once per frame
    void Update()
    {

        //显示当前数值
        jisha.text = "消灭:" + youxi.jisha;
        // Both counters are rebuilt from youxi every frame, not only when the values change.
        wanjia.text = "玩家:" + youxi.qiu_shuliang;

        //显示击杀文字动画
        if (jisha_jishi > 0)
        {
            // Counts down one per frame and lifts jishadengji by 2 world units each frame; this
            // class never resets the position.
            jisha_jishi -= 1;
            jishadengji.transform.position += new Vector3(0, 2, 0);


            // The text is cleared while the object keeps rising. For example, a start value of 150
            // leaves the text up for 49 frames, clears it on the 50th, and moves the object for
            // 150 frames in all.
            if (jisha_jishi <= 100)
            {
                jisha_dengji.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// 改变段位图标和段位描述
    /// </summary>
    /// <param name="cishu"></param>
    protected void Huizhang_shengji(int cishu)
    {
        // Each block of five counts shares one badge sprite, and its tier text counts down from 5
        // to 1, so the tier is 5 - cishu % 5. For cishu 7 that gives huizhang_baiyin with tier
        // text ending in 3.
        switch (cishu)
        {
            case 0://5星			
                huizhang.GetComponent<Image>().sprite = huizhang_qingtong;
                duanwei_miaoshu.text = "青铜 5";
                break;
            case 1:
                huizhang.GetComponent<Image>().sprite = huizhang_qingtong;
                duanwei_miaoshu.text = "青铜 4";//1星
                break;
            case 2:
                huizhang.GetComponent<Image>().sprite = huizhang_qingtong;
                duanwei_miaoshu.text = "青铜 3";//2星			
                break;
            case 3:
                huizhang.GetComponent<Image>().sprite = huizhang_qingtong;
                duanwei_miaoshu.text = "青铜 2";//3星			
                break;
            case 4:
                huizhang.GetComponent<Image>().sprite = huizhang_qingtong;
                duanwei_miaoshu.text = "青铜 1";//4星			
                break;
            
            case 5:
                huizhang.GetComponent<Image>().sprite = huizhang_baiyin;
                duanwei_miaoshu.text = "白银 5";//5星			
                break;
            case 6:
                huizhang.GetComponent<Image>().sprite = huizhang_baiyin;
                duanwei_miaoshu.text = "白银 4";//1星			
                break;
            case 7:
                huizhang.GetComponent<Image>().sprite = huizhang_baiyin;
                duanwei_miaoshu.text = "白银 3";//2星			
                break;
            case 8:
                huizhang.GetComponent<Image>().sprite = huizhang_baiyin;
                duanwei_miaoshu.text = "白银 2";//3星			
                break;
            case 9:
                huizhang.GetComponent<Image>().sprite = huizhang_baiyin;
                duanwei_miaoshu.text = "白银 1";//4星			
                break;
           
            case 10:
                huizhang.GetComponent<Image>().sprite = huizhang_huangjin;
                duanwei_miaoshu.text = "黄金 5";//5星			
                break;
            case 11:
                huizhang.GetComponent<Image>().sprite = huizhang_huangjin;
                duanwei_miaoshu.text = "黄金 4";//1星			
                break;
            case 12:
                huizhang.GetComponent<Image>().sprite = huizhang_huangjin;
                duanwei_miaoshu.text = "黄金 3";//2星			
                break;
            case 13:
                huizhang.GetComponent<Image>().sprite = huizhang_huangjin;
                duanwei_miaoshu.text = "黄金 2";//3星			
                break;
            case 14:
                huizhang.GetComponent<Image>().sprite = huizhang_huangjin;
                duanwei_miaoshu.text = "黄金 1";//4星			
                break;
           
            case 15:
                huizhang.GetComponent<Image>().sprite = huizhang_zuanshi;
                duanwei_miaoshu.text = "钻石 5";//5星			
                break;
            case 16:
                huizhang.GetComponent<Image>().sprite = huizhang_zuanshi;
                duanwei_miaoshu.text = "钻石 4";//1星			
                break;
            case 17:
                huizhang.GetComponent<Image>().sprite = huizhang_zuanshi;
                duanwei_miaoshu.text = "钻石 3";//2星			
                break;
            case 18:
                huizhang.GetComponent<Image>().sprite = huizhang_zuanshi;
                duanwei_miaoshu.text = "钻石 2";//3星			
                break;
            case 19:
                huizhang.GetComponent<Image>().sprite = huizhang_zuanshi;
                duanwei_miaoshu.text = "钻石 1";//4星			
                break;
           
            case 20:
                huizhang.GetComponent<Image>().sprite = huizhang_dashi;
                duanwei_miaoshu.text = "大师 5";//5星			
                break;
            case 21:
                huizhang.GetComponent<Image>().sprite = huizhang_dashi;
                duanwei_miaoshu.text = "大师 4";//1星			
                break;
            case 22:
                huizhang.GetComponent<Image>().sprite = huizhang_dashi;
                duanwei_miaoshu.text = "大师 3";//2星			
                break;
            case 23:
                huizhang.GetComponent<Image>().sprite = huizhang_dashi;
                duanwei_miaoshu.text = "大师 2";//3星			
                break;
            case 24:
                huizhang.GetComponent<Image>().sprite = huizhang_dashi;
                duanwei_miaoshu.text = "大师 1";//4星			
                break;          
        }

        // Counts above 24 stay at the huizhang_dashi badge with tier 1. A negative count matches
        // nothing and leaves the previous badge and text unchanged.
        if(cishu > 24){
            huizhang.GetComponent<Image>().sprite = huizhang_dashi;
            duanwei_miaoshu.text = "大师 1";            
        }

    }
    /// <summary>
    /// Shows or hides mTips. If mTips is unassigned it only logs an error, and the settlement case
    /// carries on.
    /// </summary>
    public void ShowTips(bool flag)
    {
        if (mTips == null)
        {
            Debug.LogError("mTips is null");
            return;
        }

        mTips.SetActive(flag);
    }
}
