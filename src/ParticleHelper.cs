/*
 * Singleton that moves a particle object from one transform to another along a weaving path
 * instead of a straight line. StartSineLerp fixes the start point and two side points offset by
 * the amplitude. Each frame, Update eases progress toward 1 while a sine wave swings the object
 * between two lerped lines. The end transform's position is re-read every frame, so a moving
 * target is followed. When eased progress passes 0.98, the particle system is stopped.
 */
using UnityEngine;

public class ParticleHelper : MonoBehaviour
{
    public static ParticleHelper instance = null;

    Vector3 start;
    Transform end;
    Vector3 startPoint1;
    Vector3 startPoint2;
    Vector3 endPoint1;
    Vector3 endPoint2;
    float t;
    float smallT;
    float overallTime;
    Transform moveObj;
    float sinSpeed;
    float a;
    float b;
    public delegate void del();
    private bool stop = true;

    private void Awake()
    {
        // A second instance destroys its whole GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!stop)
        {
            t += Time.deltaTime;
            smallT += Time.deltaTime * sinSpeed;
            float sinT = Mathf.Sin(smallT);
            float x = t / overallTime;
            // Eases the time fraction. Halfway through, 0.5^0.7 ≈ 0.616, times 1.5 gives 0.92 rad,
            // and its sine ≈ 0.80. x passes 0.98 when the fraction is about 0.88, so the move ends
            // before moveTime has fully elapsed.
            x = Mathf.Sin(Mathf.Pow(x, 0.7f) * 1.5f);
            b = Vector3.Magnitude(start - end.position);
            endPoint1 = CalculatePoint(start, end.position, a, b);
            endPoint2 = CalculatePoint(start, end.position, -a, b);
            // (sinT + 1) / 2 maps the sine into [0, 1], blending between two lines that each run
            // from one side of the start to the opposite side of the end.
            moveObj.position = Vector3.Lerp(Vector3.Lerp(startPoint1, endPoint2, x), Vector3.Lerp(startPoint2, endPoint1, x), (sinT + 1) / 2);

            if (x > 0.98f)
            {
                EndSineLerp();
            }
        }
    }

    /// <summary>
    /// Returns v2 pushed sideways by d along the direction (v2 - v1) rotated 90 degrees, when m is
    /// the distance between the points; z is always 0. For example, v1 (0,0), v2 (2,0), d 1 and m 2
    /// give (2, 1).
    /// </summary>
    private Vector3 CalculatePoint(Vector3 v1, Vector3 v2, float d, float m) //distance and magnitude
    {
        return new Vector3(v1.x + (m * (v2.x - v1.x) - d * (v2.y - v1.y)) / m, v1.y + (m * (v2.y - v1.y) + d * (v2.x - v1.x)) / m, 0);
    }

    //Start lerping around a curve instead of a line
    public void StartSineLerp(Transform obj, Transform ending, Transform starting, float amplitude = 5f, float moveTime = 1f, float sinTime = 1f)
    {
        t = 0;
        smallT = 0;
        moveObj = obj;
        overallTime = moveTime;
        sinSpeed = sinTime;
        b = Vector3.Magnitude(starting.position - ending.position);
        a = amplitude;
        // Coincident points would make CalculatePoint divide by zero, so the call returns without
        // starting the move or the particles.
        if (b == 0)
        {
            return;
        }

        moveObj.gameObject.SetActive(true);
        moveObj.gameObject.GetComponent<ParticleSystem>().Play();
        start = starting.position;
        end = ending;
        // The arguments are swapped relative to Update, so these two points sit beside the start,
        // one on each side.
        startPoint1 = CalculatePoint(ending.position, starting.position, a, b);
        startPoint2 = CalculatePoint(ending.position, starting.position, -a, b);

        stop = false;
    }

    private void EndSineLerp()
    {
        moveObj.gameObject.GetComponent<ParticleSystem>().Stop();
        stop = true;
    }
}
