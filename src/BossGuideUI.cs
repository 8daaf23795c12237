/*
 * While this panel is shown, touch camera control is switched off; Close re-enables it and hides
 * the panel again.
 */
using UnityEngine;

public class BossGuideUI : MonoBehaviour
{

    private TouchCamera tc;

    void OnEnable()
    {
        transform.localScale = Vector3.one;
        tc = Camera.main.GetComponent<TouchCamera>();
        tc.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Close()
    {
        tc.enabled = true;
        gameObject.SetActive(false);
    }
}
