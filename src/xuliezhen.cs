/*
 * Plays a frame animation by swapping the child quad's texture from a, one frame every zhenlv
 * milliseconds. After cishu full loops it destroys itself.
 */
using UnityEngine;

public class xuliezhen : MonoBehaviour 
{
	public GameObject pian;
	public float shijian;
	public Texture[] a=new Texture[30];
	public int cishu;
	public float zhenlv;//毫秒播一次
	public int shuliang=30;
	public int dangqian_bianhao;
	
	// Use this for initialization
	void Start () 
	{
		pian=gameObject.transform.Find("pian").gameObject;
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		// Kept in milliseconds to match zhenlv.
		shijian+=Time.deltaTime*1000;
		if(shijian>zhenlv)
		{
			shijian-=zhenlv;
			dangqian_bianhao+=1;
			if(dangqian_bianhao>=shuliang)
			{
				dangqian_bianhao=0;
				cishu-=1;
				if(cishu<=0)
				{
					Destroy(gameObject);
				}
			}
			pian.GetComponent<MeshRenderer>().material.mainTexture=a[dangqian_bianhao];
		}
	}
	public void bofang()
	{
		gameObject.SetActive(true);
		shijian=0;
		dangqian_bianhao=0;
	}
}
