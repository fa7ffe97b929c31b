/*
 * Rebuilds a dropdown of vsync labels from OptionsManager on every enable and selects the stored
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;
public class VsyncChanger : MonoBehaviour
{
    private Dropdown vsyncDrop;
    private void OnEnable()
    {
        vsyncDrop = GetComponent<Dropdown>();
        vsyncDrop.ClearOptions();
        vsyncDrop.AddOptions(OptionsManager.instance.GetVsyncString());
        vsyncDrop.value = OptionsManager.instance.GetSelectedVsync();
    }
    /// <summary>
    /// Forwards the chosen list position to OptionsManager as the new vsync setting.
    /// </summary>
    public void ValueChanged()
    {
        OptionsManager.instance.ChangeVsyncQuality(vsyncDrop.value);
    }
}
