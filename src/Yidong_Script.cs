/*
 * Moves one ball each frame and handles its collisions. The player's ball (woshijuese == 1) steers
 * from youxi.jiajiao. Other balls steer in this order: turn away when the zuo/you sensors report a
 * hit, otherwise chase a random living ball from youxi.qiu, or flee from the last attacker while
 * zhuangtai is "tao". The trigger callbacks set a push-back angle and speed, keep overlapping
 * balls apart, play sounds, and on leaving a "siwang" object mark the ball dead and give its kills
 * to the attacker. The cd and tao_cd counters count frames, and the ball's size comes from jisha.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 移动与场景脚本
/// </summary>
public class Yidong_Script : MonoBehaviour{

    /// <summary>
    /// Awake overwrites these through Init. youxi comes from the object named youxi, and zuo and
    /// you come from child objects of those names. Move reads their jizhong values.
    /// </summary>
    public Youxi_Script youxi;
    public Zuoyou_Script zuo;
    public Zuoyou_Script you;

    /// <summary>
    /// 球体
    /// </summary>
    public GameObject qiu;

    /// <summary>
    /// Optional. When set, each hit turns its local yaw to the push angle.
    /// </summary>
    public GameObject jiaodu_xianshi;

    /// <summary>
    /// 状态
    /// </summary>
    public string zhuangtai = "putong";
    /// <summary>
    /// 删除后推角度
    /// </summary>
    public float tui_jiaodu;
    /// <summary>
    /// 删除后推速度
    /// </summary>
    public float tui_sudu;
    /// <summary>
    /// 速度
    /// </summary>
    public float jiasudu;

    /// <summary>
    /// 攻击对象
    /// </summary>
    public GameObject mubiao;
    /// <summary>
    /// 攻击来源
    /// </summary>
    public GameObject gongjilaiyuan;

    /// <summary>
    /// 前进速度
    /// </summary>
    public float sudu = 0.18f;
    /// <summary>
    /// 撞砸攻击的CD
    /// </summary>
    public int cd;

    /// <summary>
    /// 是否我是角色
    /// </summary>
    public int woshijuese;

    /// <summary>
    /// 逃跑的时间
    /// </summary>
    public int tao_cd;

    /// <summary>
    /// 移动方向
    /// </summary>
    public float fangxiang;

    /// <summary>
    /// 当前方向
    /// </summary>
    public float dangqian_fangxaing;

    /// <summary>
    /// 操作角度
    /// </summary>
    public float caozuo_jiaodu;

    /// <summary>
    /// 仅适用操作角色
    /// </summary>
    public Vector3 caozuoeulerAngle;

    /// <summary>
    /// 击杀数
    /// </summary>
    public int jisha;

    /// <summary>
    /// 名字
    /// </summary>
    public GameObject mingzi;

    /// <summary>
    /// 隐藏的文本
    /// </summary>
    public Text mNameText;

    /// <summary>
    /// 死亡
    /// </summary>
    public bool siwang;

    /// <summary>
    /// 拖尾
    /// </summary>
    public TrailRenderer tuowei;

    /// <summary>
    /// Found in Awake on the object named CanvasRoot. OnTriggerEnter reads its shake setting and
    /// calls its vibration.
    /// </summary>
    public UIScript ui;

    /// <summary>
    /// AI动态称号图标
    /// </summary>
    public GameObject mAIGradeIcon;


    /// <summary>
    /// Init has to run first, because SetAIGrade reads youxi.ui. woshijuese must already hold its
    /// serialized value here, or the player would get an AI grade icon.
    /// </summary>
    void Awake()    {
        Init();
        SetAIGrade(); // 生成AI称号
        ui = GameObject.Find("CanvasRoot").GetComponent<UIScript>();
    }

    /// <summary>
    /// caozuo_jiaodu is stored here, and Move reads it both as the player's target heading and to
    /// snap the final yaw.
    /// </summary>
    void Update(){
        if(woshijuese == 1){
            caozuo_jiaodu = youxi.jiajiao;
            caozuoeulerAngle = transform.eulerAngles;
            caozuoeulerAngle.y = caozuo_jiaodu;
            transform.eulerAngles = caozuoeulerAngle;
        }

        Move();
    }

    /// <summary>
    /// transform.Find needs children named zuo, you and qiu_juese. A missing child makes the
    /// .gameObject access throw.
    /// </summary>
    protected void Init(){
        this.youxi = GameObject.Find("youxi").GetComponent<Youxi_Script>();
        this.zuo = transform.Find("zuo").gameObject.GetComponent<Zuoyou_Script>();
        this.you = transform.Find("you").gameObject.GetComponent<Zuoyou_Script>();
        this.qiu = transform.Find("qiu_juese").gameObject;
        this.tuowei = this.gameObject.GetComponent<TrailRenderer>();
    }

    private void InitKillNumForAI()    {
        if (woshijuese != 1) { // 如果不是玩家自己
            // AI击杀数：0~23
            youxi.jisha = UnityEngine.Random.Range(0, 24);
        }
    }


    /// <summary>
    /// 生成区间随机数
    /// </summary>
    protected int RandomRange(int r1, int r2){
        // Unity's integer Random.Range leaves out the upper bound, so the +1 makes both ends
        // inclusive. RandomRange(0, 1) is a coin flip, and RandomRange(0, 100) < 1 is a 1-in-101
        // chance.
        return Random.Range(r1, r2+1);
    }

    /// <summary>
    /// 寻找攻击目标
    /// </summary>
    protected void FindTarget(){
        // Makes 100 random draws from indices 0 to 11 of youxi.qiu, so those 12 entries must
        // exist. Each draw that is another ball (by name) and not dead overwrites mubiao, so the
        // last valid draw wins. If no draw is valid, mubiao keeps its old value.
        for(int i = 0; i < 100; i++){
            int suiji = RandomRange(0, 11);

            if(youxi.qiu[suiji].name != this.name && youxi.qiu[suiji].GetComponent<Yidong_Script>().zhuangtai != "siwang"){
                mubiao = youxi.qiu[suiji];
            }
        }
    }

    /// <summary>
    /// Empty. All movement runs per frame from Update.
    /// </summary>
    void FixedUpdate(){}

    /// <summary>
    /// 移动
    /// </summary>
    void Move(){
        // Called before the pause check so the name tags keep facing the camera while paused.
        xianshi_mingzi();

        if (youxi.Zanting) { // 如果是暂停
            return;         // 不移动
        }

        daxiao_bianhua();

        xianshi_mingzi();

        // The trail width follows the scale that daxiao_bianhua just set.
        tuowei.startWidth = this.gameObject.transform.localScale.x;

        // A dead ball sinks at 0.45 × MoveSpeedScale units per second along its local y. The
        // explosion is spawned on every frame while y is between -2 and -1, and the push and boost
        // below still play out.
        if(zhuangtai == "siwang"){ // 如果球是死亡状态
            this.transform.Translate(0, -0.45f * Time.deltaTime * Config.MoveSpeedScale, 0); // 下降     
            if (transform.position.y < -1f){
                if (transform.position.y > -2f){//低于一定高度
                    Instantiate(Resources.Load("texiao/texiao3"), transform.position, transform.rotation); // 爆炸特效
                }
            }

            //被撞后后退效果
            if (tui_sudu > 0.1f){
                Vector3 eulerAngles_t = transform.eulerAngles;
                eulerAngles_t.y = tui_jiaodu;
                transform.eulerAngles = eulerAngles_t;

                // The push is scaled by (jiasudu + 1), so a strong hit pushes up to about twice as
                // far. It decays 5% per frame: a push of 0.6 takes about 35 frames to drop below
                // 0.1.
                transform.Translate(0f, 0f, tui_sudu * Config.MoveSpeedScale * Time.deltaTime * (jiasudu + 1));
                tui_sudu *= 0.95f;
            }
            // jiasudu decays 4% per frame until it is at most 0.1. While it is above 0.5, each
            // frame has a 50% chance of spawning the baoju effect.
            if (jiasudu > 0.1f){
                jiasudu *= 0.96f;

                if (jiasudu > 0.5f && RandomRange(0, 1) == 0){
                    Instantiate(Resources.Load("texiao/baoju"), transform.position, transform.rotation); // 爆炸特效
                }
            }
            return;
        }

        // cd counts frames. It is set to 25 by a sensor turn and to 55 by a trigger enter. While
        // it is above zero, the chase and flee headings are not recomputed.
        if (cd > 0){ // 冷却时间
            cd -= 1;
        }

        if (tui_sudu > 0.1f){
            // The yaw is set to the push angle only so that Translate moves along it. Later in
            // Move the yaw is replaced by dangqian_fangxaing.
            Vector3 eulerAngles = transform.eulerAngles;
            eulerAngles.y = tui_jiaodu;
            transform.eulerAngles = eulerAngles;
            
            transform.Translate(0f, 0f, tui_sudu*Config.MoveSpeedScale*Time.deltaTime*(jiasudu+1));
            tui_sudu *= 0.95f;
        }

        if (jiasudu > 0.1){
            jiasudu *= 0.96f;

            if (jiasudu > 0.5f && RandomRange(0, 1) == 0){
                Instantiate(Resources.Load("texiao/baoju"), transform.position, transform.rotation); // 爆炸特效
            }
        }

        // Player input comes first, then the sensors, then the state. A left hit turns +9 degrees
        // per frame, and a right hit or both turn -9. Each such frame has a 1-in-101 chance to
        // start fleeing.
        if (woshijuese == 1){ // 如果是自己的角色
            fangxiang = caozuo_jiaodu; // 方向
        }
        else if(zuo.jizhong > 0 && you.jizhong <= 0){
            fangxiang += 9; cd = 25;
            if (RandomRange(0, 100) < 1){ tao(); }
        }
        else if(zuo.jizhong <= 0 && you.jizhong > 0){
            fangxiang -= 9; cd = 25;
            if (RandomRange(0, 100) < 1){ tao(); }
        }
        else if(zuo.jizhong > 0 && you.jizhong > 0){
            fangxiang -= 9; cd = 25;
            if (RandomRange(0, 100) < 1){ tao(); }
        }
        else if(zhuangtai == "putong"){
            // A dead target is dropped so that FindTarget picks a new one in the same frame.
            if(mubiao != null && mubiao.GetComponent<Yidong_Script>().zhuangtai == "siwang"){ // 如果追踪目标已死亡
                mubiao = null;
            }
            if(mubiao == null){ // 如果追踪目标为空
                FindTarget(); // 查找目标
            }
            // Aims at the target's child named qian. The expression equals atan2(tx - sx, tz - sz)
            // in degrees, Unity's yaw where 0 faces +z. Example: a target straight along +x gives
            // 90.
            if(mubiao != null && cd <= 0){ // 如果有追踪目标
                // 朝向目标移动
                fangxiang = -Mathf.Atan2(this.transform.position.x - mubiao.transform.Find("qian").gameObject.transform.position.x, 
                                         mubiao.transform.Find("qian").gameObject.transform.position.z - this.transform.position.z) / Mathf.PI * 180; // 弧度转角度
            }
        }
        else if(zhuangtai == "tao"){
            // When tao_cd reaches 0, the state returns to putong, but this frame still flees.
            tao_cd -= 1;
            if(tao_cd <= 0){
                zhuangtai = "putong";
            }
            if(gongjilaiyuan != null && cd <= 0){ // 如果有追踪目标
                // Points from the attacker toward this ball, so the ball moves away. atan2 gives
                // -180 to 180, and the wrap code below brings the value into 0 to 360.
                fangxiang = Mathf.Atan2(this.transform.position.x - gongjilaiyuan.gameObject.transform.position.x, 
                                        this.transform.position.z - gongjilaiyuan.gameObject.transform.position.z) / Mathf.PI * 180; // 弧度转角度
            }
        }

        // Headings can wrap around 0/360. If the gap is over 180, the target is moved by 360
        // towards the current heading before easing, so the turn goes the short way instead of
        // the long way round.
        if(Mathf.Abs(fangxiang - dangqian_fangxaing) > 180){ // 如果方向 - 当前方向 大于 180 
            // Eases one eighth of the remaining gap per call. Example: current 350, target 10
            // gives a gap of 340, so it steps (370-350)/8 = 2.5 to reach 352.5; current 10,
            // target 350 steps (-10-10)/8 = -2.5 to reach 7.5.
            dangqian_fangxaing += ((fangxiang < dangqian_fangxaing ? fangxiang+360 : fangxiang-360) - dangqian_fangxaing) / 8; // 当前方向 
        }
        else{
            // Eases one eighth of the gap per frame. Example: current 100, target 180 gives 110.
            dangqian_fangxaing += (fangxiang - dangqian_fangxaing) / 8; // 当前方向
        }

        // If the current heading crosses 0 or 360, both values shift by 360 so their gap stays the
        // same. Example: current 2, target -18 steps to -0.5, which becomes 359.5 with a target of
        // 342.
        if (dangqian_fangxaing < 0){
            dangqian_fangxaing += 360;
            fangxiang += 360;
        }

        if (dangqian_fangxaing > 360){
            dangqian_fangxaing -= 360;
            fangxiang -= 360;
        }

        if (fangxiang < 0){
            fangxiang += 360;
        }

        if (fangxiang > 360){
            fangxiang -= 360;
        }

        // At the default sudu of 0.18 and a scale of 60, the forward speed along the eased heading
        // is 10.8 units per second.
        Vector3 eulerAngles1 = transform.eulerAngles;
        eulerAngles1.y = dangqian_fangxaing;
        transform.eulerAngles = eulerAngles1;

        this.transform.Translate(0, 0, sudu*Config.MoveSpeedScale * Time.deltaTime); // 前进

        // Forward motion uses the eased heading, but the player's ball is shown at its exact input
        // angle.
        if(woshijuese == 1){ // 加上这行解决界面抖动
            eulerAngles1 = transform.eulerAngles;
            eulerAngles1.y = caozuo_jiaodu;
            transform.eulerAngles = eulerAngles1;
        }

        // Re-aligned after the yaw change so the tag's world rotation matches the camera again.
        xianshi_mingzi();
    }

    /// <summary>
    /// 触发进入
    /// </summary>
    protected void OnTriggerEnter(Collider collider){
        if (youxi.Zanting) { // 如果是暂停
            return;         
        }
        // Only balls tagged qiu push this one. The cd reset at the end still runs for any other
        // trigger.
        if(collider.gameObject.tag == "qiu"){
            // The effect is rotated to match the main camera.
            Instantiate(Resources.Load("texiao/zhuangji"), this.transform.position, GameObject.Find("Main Camera").transform.rotation);

            // Gives the yaw pointing from the other ball toward this one, so the push moves away
            // from it. RandomRange(0, 0) always adds 0. The sign fix below brings the result into
            // 0 to 360.
            tui_jiaodu = Mathf.Atan2(this.transform.position.x - collider.gameObject.transform.position.x, 
                                          this.transform.position.z - collider.gameObject.transform.position.z)/Mathf.PI*180 +RandomRange(0,0); // 弧度转角度

            if (tui_jiaodu < 0){
                tui_jiaodu += 360;
            }

            if (woshijuese == 1){
                // The push grows with the other ball's scale. Example: a hitter with no kills has
                // scale 3, which gives 0.45 for the player and 0.6 for an AI ball.
                tui_sudu = 0.15f * collider.transform.localScale.x;
                if (ui.shake_kaiqi) { ui.zhendong.zhendong(); }
            }
            else { 
                tui_sudu = 0.2f * collider.transform.localScale.x; 
            }

            // Every hit picks a new chase target.
            FindTarget(); // 寻找目标

            qiu.GetComponent<Animation>().Play("shouji");

            // 30 of the 101 possible values pass, so about a 30% chance to flee.
            if(RandomRange(0, 100) < 30){
                tao();
            }

            // Remembered for the flee heading and for kill credit in OnTriggerExit.
            gongjilaiyuan = collider.gameObject;

            // 撞击方向
            float zhuangji_jiajiao = Mathf.Abs(this.transform.eulerAngles.y - tui_jiaodu);
            // A small angle means the push runs along this ball's own heading, so the other ball
            // is behind it.
            if (zhuangji_jiajiao > 180){ zhuangji_jiajiao = 360 - zhuangji_jiajiao; } // 取0~180的夹角
            if (jiaodu_xianshi != null){
                Vector3 xianshi_jiaodu = jiaodu_xianshi.transform.localEulerAngles;
                xianshi_jiaodu.y = tui_jiaodu;
                jiaodu_xianshi.transform.localEulerAngles = xianshi_jiaodu;
            }
            // zhuangji_jiajiao is the angle between the heading and the push, 0 to 180 across the 0/360 wrap.
            // A head-on hit gives jiasudu near 1, and a hit at 90 degrees gives 0.5. At exactly
            // 180, the previous value is kept.
            if (zhuangji_jiajiao < 180){ jiasudu = (180 - zhuangji_jiajiao) / (180f); }

            // 攻击方的碰撞音效
            Yidong_Script yd = gongjilaiyuan.GetComponent<Yidong_Script>();
            // The collider must carry a Yidong_Script. When the player is the attacker and the
            // angle is below 75, the second sound plays at a volume of jiasudu, never below 0.4.
            if (yd.woshijuese == 1 && zhuangji_jiajiao < 75.0f){
                youxi.weibu_pengzhuang_yinxiao.volume = jiasudu;
                if (youxi.weibu_pengzhuang_yinxiao.volume < 0.4f) {
                    youxi.weibu_pengzhuang_yinxiao.volume = 0.4f;
                }

                youxi.weibu_pengzhuang_yinxiao.Play();
            }

            // 自己是 玩家（woshijuese==1）
            if (woshijuese == 1){
                // When the player is hit, an angle of 90 or more plays pengzhuang and one below 75
                // plays the other sound. Angles from 75 up to 90 play nothing.
                if (zhuangji_jiajiao >= 90){
                    // 撞击方向夹角 zhuangji_jiajiao >= 90 度：全部为"碰撞"大声音效
                    youxi.pengzhuang_yinxiao.volume = jiasudu;
                    if (youxi.pengzhuang_yinxiao.volume < 0.4f) {
                        youxi.pengzhuang_yinxiao.volume = 0.4f;
                    }

                    youxi.pengzhuang_yinxiao.Play();
                }
                else{
                    // 撞击方向夹角 zhuangji_jiajiao < 75 度：一种小声音
                    if (zhuangji_jiajiao < 75.0f) {

                        youxi.weibu_pengzhuang_yinxiao.volume = jiasudu;
                        if (youxi.weibu_pengzhuang_yinxiao.volume < 0.4f) {
                            youxi.weibu_pengzhuang_yinxiao.volume = 0.4f;
                        }

                        youxi.weibu_pengzhuang_yinxiao.Play();
                    }
                }
            }
        }

        // Runs on every unpaused trigger enter, whatever the tag.
        cd = 55;
    }

    /// <summary>
    /// 触发停留
    /// </summary>
    protected void OnTriggerStay(Collider collider){
        if (youxi.Zanting){ // 如果是暂停
            return;     
        }
        if (collider.gameObject.tag == "qiu"){
            // Up to 5 steps, each moving this ball away by one tenth of the offset on x and z, so
            // the distance grows 10% per step. Example: radii summing to 3 and a distance of 2
            // give 2.2, 2.42, 2.66, 2.93, then 3.22, which stops the loop. A zero offset causes no
            // movement.
            for (int i = 0; i < 5; ++i){

                Vector3 p = transform.position;
                p.x -= (collider.transform.position.x - this.transform.position.x) / 10;
                p.z -= (collider.transform.position.z - this.transform.position.z) / 10;
                transform.position = p;

                float dx = collider.transform.position.x - this.transform.position.x;
                float dz = collider.transform.position.z - this.transform.position.z;
                if (Mathf.Sqrt(dx * dx + dz * dz) > 
                    (collider.transform.localScale.x/2 + this.transform.localScale.x/2)){
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 触发退出
    /// </summary>
    protected void OnTriggerExit(Collider collider){
        if (youxi.Zanting) { // 如果是暂停
            return;
        }
        if (collider.gameObject.tag == "siwang"){
            // The dead state sends Move to the sinking branch, and disabling the collider stops
            // further triggers from this ball.
            zhuangtai = "siwang";
            this.GetComponent<SphereCollider>().enabled = false;

            // 死亡时清空文字
            if (mNameText != null)
            {
                mNameText.text = string.Empty;
            }

            // The loss sound and result window are skipped once youxi.yijingshengli is set.
            if (woshijuese == 1 && !youxi.yijingshengli){ // 如果是玩家角色
                youxi.luoshui_yinxiao.Play();
                youxi.ui.Zhixing("jiesuan_chuangkou");
            }

            if(gongjilaiyuan != null){ // 如果击杀方不为空 就执行下面的语句
                // The killer gains this ball's kills plus one. Example: a victim with 4 kills adds
                // 5, and daxiao_bianhua then grows the killer by 1.5.
                gongjilaiyuan.GetComponent<Yidong_Script>().jisha += (jisha + 1);

                Vector3 mingzi_suofang = gongjilaiyuan.GetComponent<Yidong_Script>().mingzi.transform.localScale;
                // The killer's name tag is counter-scaled with the killer's own scale.
                mingzi_suofang.x = 1f / (gongjilaiyuan.transform.localScale.x);
                mingzi_suofang.y = 1f / (gongjilaiyuan.transform.localScale.y);
                gongjilaiyuan.GetComponent<Yidong_Script>().mingzi.transform.localScale = mingzi_suofang;

                if (gongjilaiyuan.GetComponent<Yidong_Script>().woshijuese == 1){ // 如果是玩家 执行下面的语句
                    youxi.luoshui_yinxiao.Play();

                    // The popup shows the full gain, but youxi.jisha only goes up by one.
                    // jisha_jishi is set to 120.
                    youxi.ui.jisha_dengji.text = "+" +(jisha + 1); // 击杀数

                    Vector3 localPos = youxi.ui.jishadengji.transform.localPosition; // 击杀数
                    localPos.y = 0;
                    youxi.ui.jishadengji.transform.localPosition = localPos;

                    youxi.ui.jisha_jishi = 120; // 击杀等级计时
                    youxi.jisha++; // 击杀数
                    youxi.qiuti_bianda_yinxiao.Play();
                }
            }        

            // Counted once per death, on the trigger exit that sets the dead state.
            youxi.qiu_shuliang -= 1;
        }
    }

    /// <summary>
    /// 逃跑
    /// </summary>
    protected void tao(){
        zhuangtai = "tao";
        // Flees for 55 to 150 frames, both ends included.
        tao_cd = RandomRange(55, 150); // 设置随机时间
    }

    /// <summary>
    /// 大小变化
    /// </summary>
    protected void daxiao_bianhua(){    
        // Example: 10 kills give a scale of 6 on all three axes.
        float daxiao = 3 + (this.jisha * 0.3f);

        this.gameObject.transform.localScale = new Vector3(daxiao, daxiao, daxiao); // 最小尺寸
    }       

    /// <summary>
    /// 显示名字
    /// </summary>
    protected void xianshi_mingzi(){
        // Copies the main camera's world x and y rotation and keeps the tag's own z.
        Vector3 mingzi_ = mingzi.transform.eulerAngles;
        /// 名字角度 = 主相机角度
        mingzi_.x = youxi.zhuxiangji.transform.eulerAngles.x;
        mingzi_.y = youxi.zhuxiangji.transform.eulerAngles.y;
        /// 在名字名字身上修改角度 = 进行上述操作
        mingzi.transform.eulerAngles = mingzi_;
    }

    // ========== 动态AI称号 ==========
    private void SetAIGrade()
    {
        if (woshijuese != 1) // 只对AI设置
        {
            // Picks 0 to 4, one of the five sprites below. mAIGradeIcon must have an Image
            // component.
            int GradeIndex = UnityEngine.Random.Range(0, 5);
            Image iconImg = mAIGradeIcon.GetComponent<Image>();
            Sprite targetSprite = null;

            switch (GradeIndex)
            {
                case 0: targetSprite = youxi.ui.huizhang_qingtong; break;
                case 1: targetSprite = youxi.ui.huizhang_baiyin; break;
                case 2: targetSprite = youxi.ui.huizhang_huangjin; break;
                case 3: targetSprite = youxi.ui.huizhang_zuanshi; break;
                case 4: targetSprite = youxi.ui.huizhang_dashi; break;
            }

            iconImg.sprite = targetSprite;
        }
    }
}
