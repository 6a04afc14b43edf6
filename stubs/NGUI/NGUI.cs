// Stand-in for the NGUI plug-in: a small working replacement with the members that the project calls
// (NGUITools.AddChild, UIPanel, UIWidget, UIAnchor, UICamera, UIAtlas). Not NGUI's code.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public int depth;
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset;
}

public class UIAtlas : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
    public bool allowMultiTouch = true;

    /// <summary>The Camera of the first active UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera first = FindObjectsOfType<UICamera>().FirstOrDefault();
            return first == null ? null : first.GetComponent<Camera>();
        }
    }
}

public static class NGUITools
{
    /// <summary>A new child of parent that carries T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        var child = new GameObject(typeof(T).Name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    /// <summary>An instance of prefab placed under parent at its origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = Object.Instantiate(prefab);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        return child;
    }
}
