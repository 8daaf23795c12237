/*
 * Drives a pivot transform and an orbit camera controller from EasyTouch gestures: one-finger
 * swipes pan the pivot across the ground plane relative to the main camera's facing, two-finger
 * pinches change the orbit distance and vertical angle, and two-finger twists change the
 * horizontal angle. Each frame Update clamps the pivot into a rectangle whose edges widen as the
 * orbit distance shrinks, and lowers the pan speed to match. Handlers are subscribed in OnEnable
 * and removed in OnDisable and OnDestroy. Start must run before Update, because the bound
 * recalculation works from the values captured there.
 */
using UnityEngine;

[AddComponentMenu("SmallJoystick/TouchCamera")]
public class TouchCamera : MonoBehaviour {
    public float boundXLeft;
    public float boundXRight;
    public float boundZTop;
    public float boundZBottom;
    /// <summary>
    /// Snapshot of the inspector bounds taken in Start; the bound recalculation always offsets from
    /// these, so the widening does not build up frame after frame.
    /// </summary>
    private float initboundXLeft;
    private float initboundXRight;
    private float initboundZTop;
    private float initboundZBottom;

    public float NearOffset = 5;
    private float initMoveSpeed;
    private Camera cam;
    public Transform center;
    public bool CanTouch = true;

    public bool useTwist = true;
    public float moveSpeed = 5;
    public bool moreNearCamera = true;
    public bool AutoRestoreCamera = true;
    public MouseOrbit orb;

    private Vector3 deltaPosition;
    private Vector3 rotation;
    private bool newPivot;

    private Vector3 tempVec;
    private Vector3 pos;
    private float temp;

    public float zoomOutdis;
    private bool twisting = false;
    /// <summary>
    /// Static, so it is shared by every instance and readable elsewhere; swipe start, each swipe
    /// and each pinch set it, and only swipe end clears it.
    /// </summary>
    public static bool Swiping = false;
    void Start()
    {
        cam = Camera.main;
        initboundXLeft = this.boundXLeft;
        initboundXRight = this.boundXRight;
        initboundZTop = this.boundZTop;
        initboundZBottom = this.boundZBottom;
        initMoveSpeed = this.moveSpeed;
    }

    void OnEnable()
    {
        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_Twist += On_Twist;
        EasyTouch.On_TwistEnd += On_TwistEnd;
        EasyTouch.On_SwipeStart += On_SwipeStart;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;

        EasyTouch.On_Swipe -= On_Swipe;

        EasyTouch.On_SwipeStart -= On_SwipeStart;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;

        EasyTouch.On_Twist -= On_Twist;
        EasyTouch.On_TwistEnd -= On_TwistEnd;
    }
    void On_Swipe(Gesture gesture)
    {
        TouchCamera.Swiping = true;
        // The flag is set before this check, so even a blocked swipe marks it; returning while
        // twisting keeps a twist from also panning, and returning at timeScale 0 avoids the
        // division below.
        if (twisting || Time.timeScale == 0 || DialogUIManager._instance.showing || DynamicMovieCameraManager._instance.processing)
        {
            return;
        }
        GameCircleMenu._instance.HideTowerMenu();
        GameCircleMenu._instance.HideBuildMenu();

        if (gesture.touchCount == 1 && CanTouch)
        {
            // Forward is flattened to the XZ plane and normalized so pan speed does not depend on
            // camera pitch; dividing by timeScale cancels the scaling in deltaTime, so at
            // timeScale 0.5 the pan matches normal speed.
            tempVec = cam.transform.forward;
            tempVec.y = 0;
            tempVec = tempVec.normalized;
            center.Translate(-gesture.deltaPosition.y * Time.deltaTime * tempVec * moveSpeed * 0.5f / Time.timeScale, Space.World);

            tempVec = cam.transform.right;
            tempVec.y = 0;
            tempVec = tempVec.normalized;
            center.Translate(-gesture.deltaPosition.x * Time.deltaTime * tempVec * moveSpeed * 0.5f / Time.timeScale, Space.World);

            if (AutoRestoreCamera)
            {
                // Example: a delta of (6, -9) gives 2 + 3 = 5, passed to the orbit distance call
                // and added to orb.y.
                temp = Mathf.Abs(gesture.deltaPosition.x) / 3 + Mathf.Abs(gesture.deltaPosition.y) / 3;
                orb.SetCameraDisDelta(temp);
                orb.y += temp;
            }

        }
    }
    void On_SwipeStart(Gesture g)
    {
        TouchCamera.Swiping = true;
    }
    void On_SwipeEnd(Gesture g)
    {
        TouchCamera.Swiping = false;
    }
    void Update()
    {
        // While paused, neither clamping nor the bound update runs.
        if (Time.timeScale == 0)
        {
            return;
        }
        pos.x = this.center.position.x;
        pos.z = this.center.position.z;
        pos.y = this.center.position.y;
        // Only x and z are clamped; the pivot's height is kept.
        pos.x = Mathf.Clamp(pos.x, boundXLeft, boundXRight);
        pos.z = Mathf.Clamp(pos.z, boundZBottom, boundZTop);

        this.center.position = pos;

        RecalulateBoundByDistance();
    }

    /// <summary>
    /// Shifts the pivot 4 world units; the next Update still clamps it into the current bounds.
    /// </summary>
    public void CameraToUpBound()
    {
        center.transform.position += new Vector3(0, 0, 4);
    }
    public void CameraToBottomBound()
    {
        center.transform.position += new Vector3(0, 0, -4);
    }
    public void CameraLeftUpBound()
    {
        center.transform.position += new Vector3(-4, 0, 0);
    }
    public void CameraToRightBound()
    {
        center.transform.position += new Vector3(4, 0, 0);
    }
    private void RecalulateBoundByDistance()
    {
        // Example: farLimit 20, nearLimit 5, distance 5 gives 1, so delta equals NearOffset (5),
        // each bound moves out by 5 and moveSpeed drops by 4.5; at distance 20 the initial bounds
        // and speed return.
        float intervalPercent = (orb.farLimit - orb.distance) / (orb.farLimit - orb.nearLimit);
        float delta = intervalPercent * NearOffset;
        boundXLeft = initboundXLeft - delta;
        boundXRight = initboundXRight + delta;
        boundZTop = initboundZTop + delta;
        boundZBottom = initboundZBottom - delta;

        moveSpeed = initMoveSpeed - 4.5f * (delta / 5);
    }

    void On_PinchIn(Gesture gesture)
    {
        TouchCamera.Swiping = true;
        if (Time.timeScale == 0 || DynamicMovieCameraManager._instance.processing || DialogUIManager._instance.showing)
        {
            return;
        }
        // two finger touch : <b>Pinch</b> action.<br />
        if (gesture.touchCount == 2 && CanTouch)
        {
            // Scaled by frame time and pan speed and unscaled by timeScale; with moreNearCamera
            // the distance gets a third of it and orb.y changes only once distance has reached
            // farLimit.
            float temp = Time.deltaTime * gesture.deltaPinch * moveSpeed / Time.timeScale;
            if (moreNearCamera)
            {
                this.orb.SetCameraDisDelta(temp / 3);
                if (orb.distance >= orb.farLimit)
                {
                    this.orb.y += temp;
                }
            }
            else
            {
                this.orb.y += temp;
            }
        }
    }

    void On_PinchOut(Gesture gesture)
    {
        TouchCamera.Swiping = true;
        if (Time.timeScale == 0 || DynamicMovieCameraManager._instance.processing || DialogUIManager._instance.showing)
        {
            return;
        }
        // two finger touch : <b>Pinch</b> action.<br />
        if (gesture.touchCount == 2 && CanTouch)
        {
            float temp = Time.deltaTime * gesture.deltaPinch * moveSpeed / Time.timeScale;

            if (moreNearCamera)
            {
                // Mirror of pinch-in: orb.y is lowered only while above yMinLimit or once distance
                // is at nearLimit.
                this.orb.SetCameraDisDelta(-temp / 3);
                if (this.orb.y > orb.yMinLimit || orb.distance <= orb.nearLimit)
                {
                    this.orb.y -= temp;
                }
            }
            else
            {
                this.orb.y -= temp;
            }
        }
    }

    void On_Twist(Gesture gesture)
    {
        if (!useTwist)
        {
            // Clearing here keeps a disabled twist from blocking swipes.
            twisting = false;
            return;
        }
        // two finger touch : <b>Twist</b> action.<br />
        if (gesture.touchCount == 2 && CanTouch)
        {
            twisting = true;
            // Unlike pinch and swipe, this amount is not divided by timeScale.
            float temp = Time.deltaTime * gesture.twistAngle * moveSpeed * 15;
            this.orb.x += temp;
        }
    }
    void On_TwistEnd(Gesture gesture)
    {
        // Clearing the flag lets one-finger swipes pan again.
        twisting = false;
    }
}
