/*
 * Moves one spawned particle each physics step. It counts down its life hp, moves along local Y
 * with decaying speed, grows, spins its child "pian" and fades it. Start picks which colour
 * property to fade from the child's shader name.
 */
using UnityEngine;

public class lizi : MonoBehaviour {
	public GameObject pian;
	public int caizhi_leixing;//1的是普通，2的是粒子
	public float sudu;
	public float zuli;
	public float duixiang_zizhuan;
	public float toumingdu;
	public float touming;
	public float hp;
	public float bianda;
	// Use this for initialization
	void Start () {
		pian=gameObject.transform.Find("pian").gameObject;
		if(pian.GetComponent<MeshRenderer>().material.shader.name=="Legacy Shaders/Transparent/Diffuse")
		{
			caizhi_leixing=1;
		}else{
			caizhi_leixing=2;
		}
		toumingdu=1.0f;
	}
	public void chushihua(float sudu,float zuli,float zizhuan,float touming,float hp,float bianda)
	{
		this.sudu=sudu;
		this.zuli=zuli;
		duixiang_zizhuan=zizhuan;
		this.touming=touming;
		this.hp=hp;
		this.bianda=bianda;
	}
	// Update is called once per frame
	void FixedUpdate ()
	{
		hp-=Time.deltaTime;
		// Unity destroys the object at the end of the frame, so the rest of this step still runs.
		if(hp<=0){Destroy(gameObject);}
		if (sudu!=0)
		{
			transform.Translate (0, sudu * Time.deltaTime*Config.MoveSpeedScale, 0);
			// Speed is multiplied by zuli each step, so 10 with zuli 0.9 becomes 9 and then 8.1.
			sudu *= zuli;
		}
		if(bianda!=0)
		{
			transform.localScale+=new Vector3(bianda,bianda,bianda);
		}
		if(duixiang_zizhuan!=0)
		{
			pian.gameObject.transform.Rotate(0,0,duixiang_zizhuan);
		}
		if(touming!=0)
		{
			toumingdu-=touming;
			// Type 2 fades _TintColor on a mid-grey base, and type 1 fades _Color on white.
			if(caizhi_leixing==2)
			{
				pian.GetComponent<MeshRenderer>().material.SetColor ("_TintColor",new Color (0.5f, 0.5f, 0.5f, toumingdu));
			}else{
				pian.GetComponent<MeshRenderer>().material.SetColor ("_Color",new Color (1, 1, 1, toumingdu));
			}
		}
	}
}
