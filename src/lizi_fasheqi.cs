/*
 * Spawns copies of duixiang at fixed intervals until its lifetime shouming runs out. It adds a
 * lizi to each copy and passes on the speed, drag, spin, fade, growth and life settings. Each copy
 * is turned by a random Z angle within hudu.
 */
using UnityEngine;

public class lizi_fasheqi : MonoBehaviour
{
	public float shouming;//寿命
	public float jianxi;//间息
	public float hudu;//扩散角，大于360的就是360
	public float zizhuan;//自转
	float shijian;
	public GameObject duixiang;//能发射的对象
	public float sudu;//相继子弹受到的初速度
	public float zuli;//阻力
	public float duixiang_zizhuan;//对象自转
	public float touming;
	public float hp;
	public float bianda;
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame

	void FixedUpdate ()
	{
		shouming-=Time.deltaTime;
		shijian+=Time.deltaTime;
		if(shijian>jianxi)
		{
			// Subtracting keeps the leftover time: with jianxi 0.1 and 0.12 built up, one copy
			// spawns and 0.02 carries over.
			shijian-=jianxi;
			GameObject fashe_duixiang=Instantiate(duixiang,transform.position,transform.rotation);
			fashe_duixiang.AddComponent<lizi>();
			fashe_duixiang.GetComponent<lizi>().hp=hp;
			fashe_duixiang.GetComponent<lizi>().sudu=sudu;
			fashe_duixiang.GetComponent<lizi>().zuli=zuli;
			fashe_duixiang.GetComponent<lizi>().bianda=bianda;
			fashe_duixiang.GetComponent<lizi>().duixiang_zizhuan=duixiang_zizhuan;
			fashe_duixiang.GetComponent<lizi>().touming=touming;
			if(hudu>360.0f){hudu=360.0f;}
			fashe_duixiang.gameObject.transform.Rotate(0,0,Random.Range(-hudu/2,hudu/2));
		}
		if(shouming<=0)
		{
			Destroy(gameObject);
		}
		if(zizhuan!=0)
		{
			gameObject.transform.Rotate(0,0,zizhuan);
		}
	}
}
