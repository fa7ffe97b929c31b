/*
 * Shows a debug text readout of the active player's velocity, collision, motor and input state,
 * rebuilt every frame, plus a speed test driven by holding P. The player controller is fetched
 * lazily from GameSceneManager on the first update. At that point UpdateCollisionSpeed is
 * subscribed to the controller's surface-change event, which keeps the velocity from the moment of
 * the last surface change. The static Instance points at whichever DebugUI ran Awake last.
 */
using UnityEngine;
using UnityEngine.UI;



public class DebugUI : MonoBehaviour
{
    static DebugUI instance;

    public static DebugUI Instance { get { return instance; } }

    Vector3 _colVelocity;

    Transform player;
    PlayerControllerv1 controller;
    MagicForm magic;
    public Text text;

    Vector3 _initPosition, _lastPosition;
    float _initTime, _lastTime;
    bool _isSpeedTested;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Pressing P records the start position and time, and releasing it records the end and
        // marks the test as done. The result stays on screen until the next release overwrites it.
        if(Input.GetKeyDown(KeyCode.P))
        {
            _initPosition = player.position;
            _initTime = Time.time;
        } 
        else if(Input.GetKeyUp(KeyCode.P))
        {
            _lastPosition = player.position;
            _lastTime = Time.time;
            _isSpeedTested = true;
        }

        UpdateSpeedText();
    }

    void UpdateSpeedText()
    {
        // Runs once, while no controller is cached, so the event handler is added a single time
        // rather than every frame.
        if(controller == null)
        {
            controller = GameSceneManager.instance.GetActivePlayerController();
            player = controller.transform;
            controller.OnCollidedSurfaceChanged += UpdateCollisionSpeed;
            magic = player.GetComponent<MagicForm>();
        }
        text.text = "Speed X: " + Mathf.Round(controller.GetVelocity().x * 100.0f) / 100.0f + "\n" + "Speed Y: " + Mathf.Round(controller.GetVelocity().y * 100.0f) / 100.0f + "\n" +
                "Collided Against: " + controller.CollidingAgainst + "\n" + "Motor State: " + controller.CurrentState + "\n" +
                 "Collision Speed X: " + Mathf.Round(_colVelocity.x * 100.0f) / 100.0f + "\n" + "Collision Speed Y: " + Mathf.Round(_colVelocity.y * 100.0f) / 100.0f + "\n"
                + "Input Frozen: " + controller.FreezeInput + "\n" + "NormalizedXMovement" + controller.NormalizedXMovement + "\n" +
                "NormalizedYMovement" + controller.NormalizedYMovement + "\n";

        if (_isSpeedTested)
            text.text += "Speed Test Result: " + (_lastPosition - _initPosition) / (_lastTime - _initTime) + " in " + Mathf.Round(_lastTime - _initTime) + " secs \n";

        // The magic form lines appear only while that component exists on the player and reports
        // itself active.
        if (magic != null && magic.IsActive)
            text.text += "Distance from: " + magic._distance + "\n" + "Remaining Energy: " + magic.energy + "\n";
    }

    void UpdateCollisionSpeed(Collider col)
    {
        _colVelocity = controller.GetVelocity();
    }
}
