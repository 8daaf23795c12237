/*
 * Runs the first-play tutorial for level 1 as a single coroutine, only while the first guide flag
 * is still zero. It locks most of the UI, then steps the player through building on the first
 * platform, starting a wave, using two skills, speeding the game up and pausing. Each step waits
 * by polling game state: the radial menu opening, an object tagged Ally, currentWave, usingSkill,
 * an object tagged SkillFx, and Time.timeScale. Only the final step sets the flag to 1 and saves,
 * so leaving partway means the tutorial runs again next time.
 */
using UnityEngine;
using System.Collections;

public class DynamicGuide : MonoBehaviour
{

    public GameObject SkillBar;

    public GameObject TopRightBar;

    public GameObject TopLeftBar;

    public GameObject TopBar;

    public GameObject arrowPoint;

    public GameObject arrowRoad;

    public GameObject[] infos;

    /// <summary>
    /// 相机
    /// </summary>
    public TouchCamera TC;

    public Transform cameraCenter;

    public GameObject platformParent;

    public GameObject firstPlatform;

    public GameObject[] Skills;

    public GameObject road;

    public GameObject pauseBt;

    public GameObject fastBt;

    public GameObject pauseCloseBt;


    private Color roadColor;

    // Use this for initialization
    IEnumerator Start()
    {
        // Both checks return before anything is disabled, so other levels and repeat plays keep
        // the full UI.
        if (PlayerData._intance.Guide[0] != 0)
        {
            yield break;
        }

        if (BigMapUI.lastSelectID != 1){
            yield break;
        }

        // Without the true argument only colliders on active objects are found; the later loop
        // passes true so every platform collider is restored.
        foreach (Collider s in platformParent.GetComponentsInChildren<Collider>())
        {
            s.enabled = false;
        }

        SkillBar.SetActive(false);
        TopRightBar.SetActive(false);
        SpawnManager.spawnManager.AllSpawnButton[0].SetActive(false);
        yield return null;
        yield return null;
        firstPlatform.GetComponent<BoxCollider>().enabled = true;
        // Camera touch control stays off until the first wave has been running for three seconds.
        TC.enabled = false;
        yield return new WaitForSeconds(0.3f);
        arrowPoint.SetActive(true);
        while (!CircularMenu._instance.menuIsActive)
        {
            yield return null;
        }
        // The yellow highlight on the second menu button is reapplied every 0.3 s until any object
        // tagged Ally exists.
        GameCircleMenu._instance.cat.buttonList[1].hilight = Color.yellow;
        yield return new WaitForSeconds(0.5f);
        while (GameObject.FindGameObjectWithTag("Ally") == null)
        {
            GameCircleMenu._instance.cat.buttonList[1].hilight = Color.yellow;
            yield return new WaitForSeconds(0.3f);
        }

        arrowPoint.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        SpawnManager.spawnManager.AllSpawnButton[0].SetActive(true);
        SpawnManager.spawnManager.AllSpawnButton[0].transform.Find("Circle").gameObject.SetActive(true);
        // The camera is recentred on a fixed point and set to distance 50 before the spawn step;
        // the same framing is reapplied after each skill is triggered.
        cameraCenter.position = new Vector3(10, 0, -5);
        Camera.main.GetComponent<MouseOrbit>().SetCameraDis(50);
        Camera.main.GetComponent<MouseOrbit>().ClampCamera();

        while (SpawnManager.spawnManager.currentWave < 1)
        {
            yield return null;
        }

        yield return new WaitForSeconds(3f);

        foreach (Collider s in platformParent.GetComponentsInChildren<Collider>(true))
        {
            s.enabled = true;
        }

        infos[0].SetActive(true);
        TC.enabled = true;

        yield return new WaitForSeconds(6f);
        infos[0].SetActive(false);

        yield return new WaitForSeconds(1f);
        infos[1].SetActive(true);

        // Continues only after infos[1] has been hidden by something outside this coroutine.
        while (infos[1].activeInHierarchy)
        {
            yield return null;
        }

        while (SpawnManager.spawnManager.currentWave < 2)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);
        SkillBar.SetActive(true);
        // The road's colour is captured before any road tween runs, so it can be restored after
        // each highlight.
        roadColor = road.GetComponent<Renderer>().material.color;

        Skills[0].SetActive(true);
        Skills[0].transform.Find("Arrow").gameObject.SetActive(true);
        Skills[0].transform.Find("glow").gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        // usingSkill is polled every frame; once it is set, the skill's arrow and glow are hidden
        // and the road is flashed as the target.
        while (!ScreenSkillManager._instance.usingSkill)
        {
            yield return null;
        }
        Camera.main.GetComponent<MouseOrbit>().SetCameraDis(50);
        Camera.main.GetComponent<MouseOrbit>().ClampCamera();
        cameraCenter.position = new Vector3(10, 0, -5);
        Skills[0].transform.Find("Arrow").gameObject.SetActive(false);
        Skills[0].transform.Find("glow").gameObject.SetActive(false);

        road.GetComponent<Renderer>().material.color = roadColor;
        road.GetComponent<iTweenEvent>().Play();
        arrowRoad.SetActive(true);

        // Polls every 0.2 s until an object tagged SkillFx exists.
        while (GameObject.FindGameObjectWithTag("SkillFx") == null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        road.GetComponent<Renderer>().material.color = roadColor;
        road.GetComponent<iTweenEvent>().Stop();
        arrowRoad.SetActive(false);
        yield return new WaitForSeconds(8f);

        Skills[1].SetActive(true);
        Skills[1].transform.Find("Arrow").gameObject.SetActive(true);
        Skills[1].transform.Find("glow").gameObject.SetActive(true);

        while (!ScreenSkillManager._instance.usingSkill)
        {
            yield return null;
        }
        Camera.main.GetComponent<MouseOrbit>().SetCameraDis(50);
        Camera.main.GetComponent<MouseOrbit>().ClampCamera();
        cameraCenter.position = new Vector3(10, 0, -5);
        Skills[1].transform.Find("Arrow").gameObject.SetActive(false);
        Skills[1].transform.Find("glow").gameObject.SetActive(false);

        road.GetComponent<Renderer>().material.color = roadColor;
        road.GetComponent<iTweenEvent>().Play();
        arrowRoad.SetActive(true);

        while (GameObject.FindGameObjectWithTag("SkillFx") == null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        road.GetComponent<Renderer>().material.color = roadColor;
        road.GetComponent<iTweenEvent>().Stop();
        arrowRoad.SetActive(false);
        // After the second skill, the other three skill slots are shown without prompts.
        Skills[2].SetActive(true);
        Skills[3].SetActive(true);
        Skills[4].SetActive(true);

        yield return new WaitForSeconds(5f);
        TopRightBar.SetActive(true);
        // The pause button is hidden so the speed button is the only target of this step.
        pauseBt.SetActive(false);
        fastBt.transform.Find("Cir").gameObject.SetActive(true);
        fastBt.transform.Find("Hint").gameObject.SetActive(true);

        // A time scale of 2 or more counts as the speed button being pressed; dropping back to 1
        // or below counts as pressing it again, and reaching 0 below counts as pausing.
        while (Time.timeScale < 2)
        {
            yield return null;
        }

        fastBt.transform.Find("Hint").gameObject.SetActive(false);
        fastBt.transform.Find("Hint2").gameObject.SetActive(true);

        while (Time.timeScale > 1)
        {
            yield return null;
        }

        pauseBt.SetActive(true);
        fastBt.transform.Find("Cir").gameObject.SetActive(false);
        fastBt.transform.Find("Hint2").gameObject.SetActive(false);
        pauseCloseBt.transform.Find("Cir").gameObject.SetActive(true);
        pauseBt.transform.Find("Cir").gameObject.SetActive(true);
        pauseBt.transform.Find("Hint").gameObject.SetActive(true);

        while (Time.timeScale > 0)
        {
            yield return null;
        }
        pauseBt.transform.Find("Hint").gameObject.SetActive(false);
        pauseBt.transform.Find("Cir").gameObject.SetActive(false);
        // The only place the flag is written, so it is set only once every step has completed.
        PlayerData._intance.Guide[0] = 1;
        PlayerData._intance.SavePlayerData();
    }
}
