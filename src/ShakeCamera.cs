using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera for a short time by an offset that is taken off again, so a camera moved
/// meanwhile keeps its new place.
/// </summary>
public class ShakeCamera : MonoBehaviour
{
    public float shakeTime = 0.3f;

    public float amount = 0.2f;

    private float endTime;

    private bool shaking;

    private Vector3 offset;

    public void ShakeIt()
    {
        endTime = Time.time + shakeTime;
        if (!shaking)
        {
            shaking = true;
            StartCoroutine(Shake());
        }
    }

    public void ShakeIt(float chance)
    {
        if (Random.Range(0f, 1f) < chance)
        {
            ShakeIt();
        }
    }

    IEnumerator Shake()
    {
        while (Time.time < endTime)
        {
            transform.localPosition -= offset;
            offset = new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            transform.localPosition += offset;
            yield return null;
        }
        transform.localPosition -= offset;
        offset = Vector3.zero;
        shaking = false;
    }
}
