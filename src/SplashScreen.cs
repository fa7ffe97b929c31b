/*
 * Plays the splash sequence the first time and otherwise goes straight to the menu. Every fade
 * runs on a TimeManager timer that changes alpha by a fixed amount on each physics step. On the
 * first pass the image fades in and then out, after which the menu appears and this panel fades
 * away. The splashShown flag on SplashScreenManager picks the branch, and both branches end by
 * deactivating this object and setting splashShown to true half a second later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    private float alpha;
    public Image img;
    private Image panel;
    public GameObject mainMenuDefault;
    public GameObject menu;

    // Start is called before the first frame update
    public void Start()
    {
        panel = GetComponent<Image>();

        alpha = 0;
        if (!SplashScreenManager.Instance.splashShown)
        {
            TimeManager.instance.StartTimer(3f,
                delegate
                {
                    // Alpha is added to rather than set, so where it ends depends on the fixed
                    // step. At 0.02 s, the 3 s fade-in takes about 150 steps and alpha climbs to
                    // about 1.5.
                    alpha += 0.01f;
                    img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
                },
                delegate
                {
                    TimeManager.instance.StartTimer(1.0f, delegate 
                    {
                        alpha -= 0.03f;
                        img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
                    }, delegate 
                    {
                        // Alpha is reset to 1 because it now drives the panel fade, after the
                        // image fade-out has pushed it down.
                        alpha = 1;
                        TimeManager.instance.StartTimer(2.0f,
                            delegate
                            {
                                alpha -= 0.01f;
                                panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, alpha);
                            },
                            delegate
                            {
                                gameObject.SetActive(false);
                                // This timer is held by TimeManager, not by this object, so it
                                // still fires after the object is deactivated.
                                TimeManager.instance.StartTimer(0.5f,
                                delegate
                                {
                                    SplashScreenManager.Instance.splashShown = true;
                                },
                                false);
                            }, 
                            false);
                        // These run right after the panel fade is scheduled, so the menu appears
                        // while the panel is still fading.
                        img.gameObject.SetActive(false);
                        menu.SetActive(true);
                        if(mainMenuDefault != null)
                        {
                            EventSystem.current.SetSelectedGameObject(mainMenuDefault);
                        }
                    },
                    false);
                },
                false);
        }
        else
        {
            // The flag is cleared here and set back to true by the timer below once the panel fade
            // has finished.
            SplashScreenManager.Instance.splashShown = false;

            alpha = 1;
            img.gameObject.SetActive(false);
            menu.SetActive(true);
            if (mainMenuDefault != null)
            {
                EventSystem.current.SetSelectedGameObject(mainMenuDefault);
            }

            TimeManager.instance.StartTimer(2f,
            delegate
            {
                alpha -= 0.01f;
                panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, alpha);
            },
            delegate
            {
                gameObject.SetActive(false);
                TimeManager.instance.StartTimer(0.5f,
                delegate
                {
                    SplashScreenManager.Instance.splashShown = true;
                },
                false);
            },
            false);
        }
    }
}
