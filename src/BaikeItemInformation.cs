/*
 * On an NGUI click, shows this list entry's item in BaiKeManager.
 */
using UnityEngine;

public class BaikeItemInformation : MonoBehaviour {
	public BaiKeItem baikeitem;
	void OnClick()
	{
        BaiKeManager._instance.ShowBaikeItem(baikeitem);
	}
}
