/*
 * Saves and loads a small settings record for the player: character colour, sound, music, shake, a
 * win count and a name. It keeps it in a text file under the persistent data path. On Awake it
 * finds the game and UI objects, clears the buffer, then parses the file, or creates an empty file
 * and sets defaults in memory if none exists. LoadDetailsFromGame copies the live values from
 * those objects and overwrites the file with one underscore-separated line: five integers followed
 * by the name.
 */
using System.IO;
using UnityEngine;

public class Jilu_Script : MonoBehaviour {

	protected Youxi_Script youxi;
	protected UIScript ui;

	protected FileInfo wenjianliu;
	protected StreamWriter sw;

	public string mSaveFileInfoPath;

	public string chucunneirong;

	public int[] dangqianjilu;

	public int jilu_juese_yanse;
	public int jilu_sound;
	public int jilu_music;
	public int jilu_shake;
	public int jilu_duanwei;
	public string dangqian_jilu_mingzi;

	protected string baocun_shuju;

	protected string duqu_neirong;

	public int jiluchangdu = 5;



	void Awake(){
		// SaveDetails fills indexes 0 through 4, so jiluchangdu must be at least five.
		dangqianjilu = new int[jiluchangdu];
		mSaveFileInfoPath = Application.persistentDataPath + "//jilu.cun";
		// Init looks up the objects named "youxi" and "CanvasRoot" by name, so both must exist
		// when this Awake runs.
		Init ();
		InitCurSaveDetails ();
	}

	protected void Init(){
		youxi = GameObject.Find ("youxi").GetComponent<Youxi_Script> ();
		ui = GameObject.Find ("CanvasRoot").GetComponent<UIScript> ();
	}

	public void InitCurSaveDetails() {

		for(int i = 0; i < dangqianjilu.Length; i++){
			dangqianjilu [i] = 0;
		}

		wenjianliu = new FileInfo(mSaveFileInfoPath);
		if (!wenjianliu.Exists) {
			// CreateText makes an empty file and the handle is closed at once; the defaults live
			// only in memory until SaveDetails writes them.
			wenjianliu.CreateText ().Close ();
			CreateDetails ();
		} else {
			LoadDetailsFromPath (mSaveFileInfoPath);
		}

	}

	//保存进度记录到文件
	protected void SaveDetails(){
		dangqianjilu [0] = jilu_juese_yanse;
		dangqianjilu [1] = jilu_sound;
		dangqianjilu [2] = jilu_music;
		dangqianjilu [3] = jilu_shake;
		dangqianjilu [4] = jilu_duanwei;
		baocun_shuju = string.Empty;
		// Values 2, 1, 0, 1, 7 join as "2_1_0_1_7" before the name is appended.
		for(int i = 0; i < jiluchangdu; i++){
			if (i == 0) {
				baocun_shuju = string.Empty + dangqianjilu [0];
			} else {
				baocun_shuju = baocun_shuju + "_" + dangqianjilu [i];
			}
		}
		// The name is written raw, so a name containing "_" adds fields and shifts nothing
		// earlier; on load everything after the fifth "_" is the name.
		baocun_shuju = baocun_shuju + "_" + dangqian_jilu_mingzi;
		// Passing false overwrites the file instead of appending.
		sw = new StreamWriter(mSaveFileInfoPath, false);
		sw.Flush();
		sw.Write(baocun_shuju);
		sw.Close();
		sw.Dispose();
	}

	//从文件中弄取出进度记录
	protected void LoadDetailsFromPath(string path) {
		duqu_neirong = File.ReadAllText (path);
		// For a short file, such as the empty one created on first run, CreateDetails also
		// replaces the text with the default record. The split below then yields 0, 1, 1, 0, 0 and
		// the default name.
		if(duqu_neirong.Length < 4){
			CreateDetails ();
		}
		// Expects at least six fields; fewer, or a non-integer in the first five, throws during
		// parsing. The sixth field keeps the rest of the line, so a name may contain "_".
		string[] str = duqu_neirong.Split ('_', 6);
		jilu_juese_yanse = int.Parse(str[0]);
		jilu_sound = int.Parse(str[1]);
		jilu_music = int.Parse(str[2]);
		jilu_shake = int.Parse(str[3]);
		jilu_duanwei = int.Parse(str[4]);
		dangqian_jilu_mingzi = str [5];
	}


	// 创建存档
	protected void CreateDetails() {
		jilu_juese_yanse = 0;
		jilu_sound = 1;
		jilu_music = 1;
		jilu_shake = 0;
		jilu_duanwei = 0;
		dangqian_jilu_mingzi = "游客";
		duqu_neirong = "0_1_1_0_0_游客";
	}



	public void LoadDetailsFromGame(){
		// Each UI flag is stored as 1 or 0, and the win count goes into the duanwei slot.
		jilu_juese_yanse = youxi.dangqian_caizhi;
		if (youxi.ui.sound_kaiqi) {
			jilu_sound = 1;
		} else {
			jilu_sound = 0;
		}
		if (youxi.ui.music_kaiqi) {
			jilu_music = 1;
		} else {
			jilu_music = 0;
		}
		if (youxi.ui.shake_kaiqi) {
			jilu_shake = 1;
		} else {
			jilu_shake = 0;
		}
		jilu_duanwei = youxi.shengli_cishu;
		dangqian_jilu_mingzi = string.Empty + youxi.ui.juese_mingzi.text;

		SaveDetails ();
	}
}
