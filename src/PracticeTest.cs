/*
 * MyHighLight switches an object's flashing highlight on and off with configurable colours and
 * frequency. PracticeTest alternates between two enemy-table-info broadcasts on each click.
 */
using UnityEngine;

public class MyHighLight : HighlightableObject
{
    public float flashingDelay;
    public Color flashingStartColor = new Color(0f, 0.35f, 1f, 1f);
    public Color flashingEndColor = new Color(0f, 0.8f, 1f, 0.3f);
    public float flashingFrequency = 0.75f;
    bool isHighLight = false;

    public void beginLight()
    {
        isHighLight = true;
        // The occluder is off while flashing and back on after endLight.
        OccluderOff();
        FlashingOn(flashingStartColor, flashingEndColor, flashingFrequency);
    }

    public void endLight()
    {
        isHighLight = false;
        OccluderOn();
        FlashingOff();
    }
}

public class PracticeTest : MonoBehaviour {

    bool flag;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void testAction(bool b)
    {
        Debug.Log("testAction " + b);
    }

    void OnClick()
    {
        // Odd clicks send an empty id and 0; even clicks send the fixed id and 88.
        flag = !flag;
        if (flag)
        {
            Messenger.Broadcast<string, int>("server_notify_enemy_table_info_2", "", 0);
        }
        else
        {
            Messenger.Broadcast<string, int>("server_notify_enemy_table_info_2", "53be1454fa77e06c078c9ce7", 88);
        }

    }
}
