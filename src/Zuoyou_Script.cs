/*
 * Adds 1 to jizhong every fixed step while unpaused. A trigger tagged "bianjie" resets it to -1 on
 * each step of contact, so it counts up only once contact stops.
 */
using UnityEngine;

public class Zuoyou_Script : MonoBehaviour {

    protected Youxi_Script youxi;

    public int jizhong;

    void Awake()
    {
        youxi = GameObject.Find("youxi").GetComponent<Youxi_Script>();
    }

    public void OnTriggerStay(Collider collider)
    {
        if (youxi.Zanting)
            return;
        if (collider.gameObject.tag == "bianjie")
        {
            jizhong = -1;
        }
    }

    void FixedUpdate()
    {
        if (youxi.Zanting)
            return;
        jizhong++;
    }
}
