/*
 * Saves and restores the runtime state of one scene object: its transform, enabled flag, push/pull
 * activity, rigidbody kinematic flag, and construction state when an SFConstruction is present.
 * GetSaveData refreshes and returns this component's single DynamicSaveData record, and LoadData
 * applies a stored one. LoadData sets a loaded flag so that Start then skips applying
 * startDisabled.
 */
using UnityEngine;

public class DynamicSave : MonoBehaviour
{
    [HideInInspector]
    public DynamicSaveData data;
    public int id;
    public bool startDisabled;
    private PullPushable pullPushable;
    private Rigidbody rigid;
    private SFConstruction construct;
    private SFElevator elevator;
    private SFMovingPlatform movingPlatform;
    private bool loaded;
    // Start is called before the first frame update
    public void Start()
    {
        data = new DynamicSaveData();
        data.id = id;

        pullPushable = GetComponent<PullPushable>();
        construct = GetComponent<SFConstruction>();
        rigid = GetComponent<Rigidbody>();

        // Only when LoadData has not run does the object take its startDisabled setting, and the
        // record notes the result.
        if (!loaded)
        {
            gameObject.SetActive(!startDisabled);
            data.savedEnabled = !startDisabled;
        }
    }

    public void LoadData(DynamicSaveData d)
    {
        loaded = true;

        construct = GetComponent<SFConstruction>();
        elevator = GetComponent<SFElevator>();
        movingPlatform = GetComponent<SFMovingPlatform>();

        // With an SFConstruction, position and rotation go into the elevator's or moving
        // platform's saved fields instead of the transform, and an elevator wins if both exist.
        // Without one, the transform is set directly.
        if (construct != null)
        {
            construct.currentState = d.sfSavedState;
            construct.sf_enabled = d.sfSavedEnabled;
            construct.constructSaved = d.constructSaved;

            if (elevator != null)
            {
                elevator.savedPosition = new Vector3(d.savedPositionX, d.savedPositionY, d.savedPositionZ);
                // The four floats are passed to the Quaternion constructor in x, y, z, w order,
                // matching how GetSaveData stores them.
                elevator.savedRotation = new Quaternion(d.savedRotationX, d.savedRotationY, d.savedRotationZ, d.savedRotationW);
            }

            else if (movingPlatform != null)
            {
                movingPlatform.savedPosition = new Vector3(d.savedPositionX, d.savedPositionY, d.savedPositionZ);
                movingPlatform.savedRotation = new Quaternion(d.savedRotationX, d.savedRotationY, d.savedRotationZ, d.savedRotationW);
            }
        }

        else {
            transform.position = new Vector3(d.savedPositionX, d.savedPositionY, d.savedPositionZ);
            transform.rotation = new Quaternion(d.savedRotationX, d.savedRotationY, d.savedRotationZ, d.savedRotationW);
        }

        // The enabled state is applied after the transform and copied into the record, so the next
        // save keeps it unless SetEnabledAfterSave changes it.
        gameObject.SetActive(d.savedEnabled);
        data.savedEnabled = d.savedEnabled;
        data.id = id;

        pullPushable = GetComponent<PullPushable>();
        if (pullPushable != null)
            pullPushable.active = d.pullPushActive;
        
        rigid = GetComponent<Rigidbody>();
        if (rigid != null)
            rigid.isKinematic = d.isKinematic;
    }

    /// <summary>
    /// GetSaveData never reads the enabled flag from the object, so this method, Start and LoadData
    /// are what decide the saved value.
    /// </summary>
    public void SetEnabledAfterSave(bool b)
    {
        data.savedEnabled = b;
    }

    /// <summary>
    /// Position and rotation are always taken from the transform, even for construction objects
    /// whose load path writes them elsewhere.
    /// </summary>
    public DynamicSaveData GetSaveData()
    {
        data.savedPositionX = transform.position.x;
        data.savedPositionY = transform.position.y;
        data.savedPositionZ = transform.position.z;

        data.savedRotationX = transform.rotation.x;
        data.savedRotationY = transform.rotation.y;
        data.savedRotationZ = transform.rotation.z;
        data.savedRotationW = transform.rotation.w;

        if (pullPushable != null)
            data.pullPushActive = pullPushable.active;

        if (rigid != null)
            data.isKinematic = rigid.isKinematic;

        if (construct != null)
        {
            data.sfSavedState = construct.currentState;
            data.sfSavedEnabled = construct.sf_enabled;
            // Set only when an SFConstruction exists; LoadData hands this flag back to the
            // construction.
            data.constructSaved = true;
        }

        return data;
    }
}
