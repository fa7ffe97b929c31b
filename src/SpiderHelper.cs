using UnityEngine;

public class SpiderHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Evaluated once at Start. The object stays active only when the selected arachno option
        // is 0.
        gameObject.SetActive(OptionsManager.instance.GetSelectedArachno() == 0);
    }
}
