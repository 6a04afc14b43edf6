/*
 * Each frame sets local Y to -(2 - height/width) × 380 + 578. For example, 1920 by 1080 portrait
 * gives about 494.
 */
using UnityEngine;
/// <summary>
/// 安卓屏幕自适应
/// </summary>
public class Zishiying_Script : MonoBehaviour {

    protected float jishu;

    void Update()
    {
        float height = Screen.height;
        float width = Screen.width;
        float ratio = height / width;
        Vector3 orgpos = transform.localPosition;
        transform.localPosition = new Vector3(orgpos.x, -(2- ratio) * 380 + 578f, orgpos.z);
    }
}
