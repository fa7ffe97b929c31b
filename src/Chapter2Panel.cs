/*
 * Fades the attached Image by changing its alpha in timer callbacks: StartFadeIn subtracts 0.03
 * per callback for one second and then deactivates the object, and StartFadeOut adds 0.01 per
 * callback for three seconds. The total change depends on how many callbacks run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Chapter2Panel : MonoBehaviour
{
    private Image panel;
    private float alpha;

    

    void Start()
    {
        panel = GetComponent<Image>();
        alpha = panel.color.a;
    }


    public void StartFadeIn () {
	    
	    TimeManager.instance.StartTimer(1f, () =>
	    {
	        //fade in function
	        alpha -= .03f;
	        panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, alpha);

        }, () => { gameObject.SetActive(false); }, false);
    }

    public void StartFadeOut()
    {
        TimeManager.instance.StartTimer(3f, () =>
        {
            //tadeOut function
            alpha += .01f;
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, alpha);

        }, ()=>{}, false);
    }
}
