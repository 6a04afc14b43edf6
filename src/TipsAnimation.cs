/*
 * Plays a sprite sequence on an Image after a delay whenever the object is enabled. Each frame is
 * held for the matching entry in speed, and the sequence loops forever when repeat is set.
 * Disabling clears the playing flag so the next enable starts it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class TipsAnimation : MonoBehaviour
{
    [SerializeField]
    public Sprite[] animation_Clip;

    [SerializeField]
    private float[] speed;

    [SerializeField]
    private bool repeat;

    private bool isPlayAnimation;

    private Image img;

    [SerializeField]
    private float delay = 0.5f;

    void Start()
    {
        // On first activation OnEnable runs before Start, but the coroutine waits for delay before
        // touching img, so img is set by then.
        img = GetComponent<Image>();
    }

    void OnEnable()
    {
        PlayAnimation();
    }

    void OnDisable()
    {
        isPlayAnimation = false;
    }

    public void PlayAnimation()
    {
        Debug.Log(gameObject.activeInHierarchy);

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // This flag prevents a second coroutine from starting while one is already playing.
        if(isPlayAnimation)
        {
            return;
        }
        isPlayAnimation = true;
   
        StopAllCoroutines();

        Play();

    }

    void Play()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
             

        StartCoroutine(animation());

    }

    IEnumerator animation()
    {
        yield return new WaitForSeconds(delay);

        if (repeat)
        {
            while (true)
            {
             
                for (int i = 0; i < animation_Clip.Length; ++i)
                {
                    img.sprite = animation_Clip[i];
                    // speed needs at least as many entries as animation_Clip.
                    yield return new WaitForSeconds(speed[i]);
                }
            
                // This yield stops an empty clip list from looping forever within one frame.
                yield return null;
            }


        }
        else
        {
            for (int i = 0; i < animation_Clip.Length; ++i)
            {
                img.sprite = animation_Clip[i];
                yield return new WaitForSeconds(speed[i]);
            }

        }



    }
}
