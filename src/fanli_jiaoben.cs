using UnityEngine;

/// <summary>
/// Has no behaviour; attaching it adds only an empty per-frame call.
/// </summary>
public class fanli_jiaoben : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		
	}
}
