// Stand-in for the touch-gesture plug-in's EasyTouch: turns the touches (or the held mouse button) into
// swipe, pinch and twist events. A hidden updater object is created when a handler subscribes.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public delegate void GestureHandler(Gesture gesture);

    static GestureHandler swipe, swipeStart, swipeEnd, pinchIn, pinchOut, twist, twistEnd;
    static EasyTouch updater;

    public static event GestureHandler On_Swipe { add { Need(); swipe += value; } remove { swipe -= value; } }
    public static event GestureHandler On_SwipeStart { add { Need(); swipeStart += value; } remove { swipeStart -= value; } }
    public static event GestureHandler On_SwipeEnd { add { Need(); swipeEnd += value; } remove { swipeEnd -= value; } }
    public static event GestureHandler On_PinchIn { add { Need(); pinchIn += value; } remove { pinchIn -= value; } }
    public static event GestureHandler On_PinchOut { add { Need(); pinchOut += value; } remove { pinchOut -= value; } }
    public static event GestureHandler On_Twist { add { Need(); twist += value; } remove { twist -= value; } }
    public static event GestureHandler On_TwistEnd { add { Need(); twistEnd += value; } remove { twistEnd -= value; } }

    static void Need()
    {
        if (updater == null)
        {
            // A new world: handlers left by the objects of the old one are dropped.
            swipe = swipeStart = swipeEnd = pinchIn = pinchOut = twist = twistEnd = null;
            GameObject go = new GameObject("EasyTouch");
            DontDestroyOnLoad(go);
            updater = go.AddComponent<EasyTouch>();
        }
    }

    int lastCount;
    Vector2 lastPos;
    bool swiping;
    float lastDistance;
    float lastAngle;
    bool twisting;

    void Update()
    {
        int count = Input.touchCount;
        Vector2 p0 = Vector2.zero;
        Vector2 p1 = Vector2.zero;
        if (count > 0)
        {
            p0 = Input.GetTouch(0).position;
            if (count > 1)
                p1 = Input.GetTouch(1).position;
        }
        else if (Input.GetMouseButton(0))
        {
            count = 1;
            p0 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        if (count != 1 && swiping)
        {
            swiping = false;
            Raise(swipeEnd, Make(lastCount));
        }
        if (count != 2 && twisting)
        {
            twisting = false;
            Raise(twistEnd, Make(lastCount));
        }

        if (count == 1)
        {
            if (lastCount == 1)
            {
                Vector2 delta = new Vector2(p0.x - lastPos.x, p0.y - lastPos.y);
                if (!swiping && (delta.x != 0f || delta.y != 0f))
                {
                    swiping = true;
                    Raise(swipeStart, Make(1));
                }
                if (swiping)
                {
                    Gesture g = Make(1);
                    g.deltaPosition = delta;
                    Raise(swipe, g);
                }
            }
            lastPos = p0;
        }
        else if (count == 2)
        {
            float dx = p1.x - p0.x;
            float dy = p1.y - p0.y;
            float distance = (float)System.Math.Sqrt(dx * dx + dy * dy);
            float angle = (float)(System.Math.Atan2(dy, dx) * 180.0 / System.Math.PI);
            if (lastCount == 2)
            {
                if (distance < lastDistance)
                {
                    Gesture g = Make(2);
                    g.deltaPinch = lastDistance - distance;
                    Raise(pinchIn, g);
                }
                else if (distance > lastDistance)
                {
                    Gesture g = Make(2);
                    g.deltaPinch = distance - lastDistance;
                    Raise(pinchOut, g);
                }
                float turn = angle - lastAngle;
                if (turn > 180f)
                    turn -= 360f;
                if (turn < -180f)
                    turn += 360f;
                if (turn != 0f)
                {
                    twisting = true;
                    Gesture g = Make(2);
                    g.twistAngle = turn;
                    Raise(twist, g);
                }
            }
            lastDistance = distance;
            lastAngle = angle;
        }
        lastCount = count;
    }

    /// <summary>
    /// Gestures built here set only touchCount and the single delta of their event (deltaPosition,
    /// deltaPinch or twistAngle); unlike the plug-in's Gesture, no position, start position or
    /// picked object is filled.
    /// </summary>
    static Gesture Make(int touchCount)
    {
        Gesture g = new Gesture();
        g.touchCount = touchCount;
        return g;
    }

    static void Raise(GestureHandler handler, Gesture g)
    {
        if (handler != null)
            handler(g);
    }
}
