/*
 * Keeps a fixed pool of falling red-packet objects and releases a few at a time. Start finds the
 * nest areas and the six hidden templates under Items, clones 250 inactive copies into
 * deathRedPacket (200 of the first template, 10 of each other), then calls Show every 0.12 s. Show
 * moves one to three objects from the front of that list into nowRedPacket, places them over a
 * random nest and sets up their Ef_Move; Ef_Move drops each one and calls Hide once it passes its
 * lower bound, which returns it to the end of deathRedPacket.
 */
using System.Collections.Generic;
using UnityEngine;

public class EF_RedPacket : MonoBehaviour {
    /// <summary>
    /// 父物体
    /// </summary>
    private Transform parent;

    /// <summary>
    /// Templates found under Items in Start; they stay inactive and are only cloned, never shown
    /// themselves.
    /// </summary>
    private GameObject RedPacketPrefab01; private GameObject RedPacketPrefab02; private GameObject RedPacketPrefab03; private GameObject RedPacketPrefab04; private GameObject RedPacketPrefab05; private GameObject RedPacketPrefab06;

    /// <summary>
    /// 生成多少红包
    /// </summary>
    private int RedPacketPrefab01maxCount = 200; private int RedPacketPrefab02maxCount = 10; private int RedPacketPrefab03maxCount = 10; private int RedPacketPrefab04maxCount = 10; private int RedPacketPrefab05maxCount = 10; private int RedPacketPrefab06maxCount = 10;

    /// <summary>
    /// 存储死亡的红包
    /// </summary>
    private List<GameObject> deathRedPacket = new List<GameObject>();

    /// <summary>
    /// 存储显示的红包
    /// </summary>
    private List<GameObject> nowRedPacket = new List<GameObject>();

    /// <summary>
    /// 计时器
    /// </summary>
    private float rate = 0.12f;

    /// <summary>
    /// 最小数量
    /// </summary>
    private int generateMinimumNumber = 2;

    /// <summary>
    /// 最大数量
    /// </summary>
    private int generateMaxNumber = 3;

    /// <summary>
    /// 生成红包的存储地点
    /// </summary>
    private List<Transform> nestArr = new List<Transform>();


    /// <summary>
    /// Per-frame Y step handed to Ef_Move; both are negative, so packets move down along their own
    /// Y axis.
    /// </summary>
    private float smallSpeed = -0.01f;
    private float maxSpeed = -0.02f;

    // Use this for initialization
    void Start() {
        // Every direct child of Nests becomes a spawn area; its local position is the centre and
        // its local scale the size.
        foreach (Transform obj in transform.Find("Nests")) {
            nestArr.Add(obj);
        }
        parent = transform.Find("Items");
        RedPacketPrefab01 = transform.Find("Items/RedPacketPrefab1").gameObject;
        RedPacketPrefab02 = transform.Find("Items/RedPacketPrefab2").gameObject;
        RedPacketPrefab03 = transform.Find("Items/RedPacketPrefab3").gameObject;
        RedPacketPrefab04 = transform.Find("Items/RedPacketPrefab4").gameObject;
        RedPacketPrefab05 = transform.Find("Items/RedPacketPrefab5").gameObject;
        RedPacketPrefab06 = transform.Find("Items/RedPacketPrefab6").gameObject;
        // Templates are switched off before cloning, so each clone made in Create starts inactive
        // too.
        RedPacketPrefab01.SetActive(false);
        RedPacketPrefab02.SetActive(false);
        RedPacketPrefab03.SetActive(false);
        RedPacketPrefab04.SetActive(false);
        RedPacketPrefab05.SetActive(false);
        RedPacketPrefab06.SetActive(false);
        // Create must run before the first Show, which InvokeRepeating schedules at once with no
        // delay.
        Create();
        InvokeRepeating("Show", 0, rate);
    }

    /// <summary>
    /// 创建所有红包预制体
    /// </summary>
    private void Create() {
        // Clones are appended in template order; with Show taking from the front and Hide
        // appending at the end, the pool cycles in that order.
        for (int i = 0; i < RedPacketPrefab01maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab01, parent);
            deathRedPacket.Add(go);
        }
        for (int i = 0; i < RedPacketPrefab02maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab02, parent);
            deathRedPacket.Add(go);
        }
        for (int i = 0; i < RedPacketPrefab03maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab03, parent);
            deathRedPacket.Add(go);
        }
        for (int i = 0; i < RedPacketPrefab04maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab04, parent);
            deathRedPacket.Add(go);
        }
        for (int i = 0; i < RedPacketPrefab05maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab05, parent);
            deathRedPacket.Add(go);
        }
        for (int i = 0; i < RedPacketPrefab06maxCount; i++) {
            GameObject go = Instantiate(RedPacketPrefab06, parent);
            deathRedPacket.Add(go);
        }
    }

    /// <summary>
    /// 展示所有红包
    /// </summary>
    private void Show() {
        // Nothing is released while every pooled object is on screen.
        if (deathRedPacket.Count == 0) {
            return;
        }
        // Integer Random.Range excludes its upper bound, so this is 1, 2 or 3.
        int number = Random.Range(1, 4);//每次发射数量
        // E.g. 2 left and a roll of 3 gives 1, so the loop below never reads past the end of the
        // list.
        if (deathRedPacket.Count < number) {//剩余数量不足发射数量
            number = 1;
        }
        for (int i = 0; i < number; i++) {
            GameObject go = deathRedPacket[0];//取出第一颗
            go.gameObject.SetActive(true);//打开
            go.transform.localPosition = GetPostion();//赋予位置
            go.transform.localEulerAngles = new Vector3(0, 90, 0);//赋予角度

            // Ef_Move is added on first use and reused afterwards; its fields are set again on
            // each release because the object is recycled.
            Ef_Move eF_Move = go.GetComponent<Ef_Move>();//检测是否已经存在
            if (eF_Move == null) {
                eF_Move = go.AddComponent<Ef_Move>();
            }
            //一对一赋值
            eF_Move.speed = Random.Range(smallSpeed, maxSpeed);
            // About half of the releases switch on the Trail child; Hide turns it back off.
            if (Random.Range(0, 2) == 1 && go.transform.Find("Trail") != null) {
                go.transform.Find("Trail").gameObject.SetActive(true);
            }
            // Setting isShow starts the fall in Ef_Move.Update.
            eF_Move.isShow = true;
            // Integer range: the spin per frame is -2, -1, 0 or 1 degrees about Y.
            eF_Move.rotate = Random.Range(-2, 2);

            // Always index 0, matching the element taken at the top of the loop.
            deathRedPacket.RemoveAt(0);//从总表剔除
            nowRedPacket.Add(go);//添加到表上
        }
    }

    /// <summary>
    /// 隐藏红包
    /// </summary>
    public void Hide(GameObject go) {
        // Called by Ef_Move; the object goes to the back of the queue and is reused after all the
        // others ahead of it.
        nowRedPacket.Remove(go);
        deathRedPacket.Add(go);

        if (go.transform.Find("Trail") != null) {
            go.transform.Find("Trail").gameObject.SetActive(false);
        }
        go.SetActive(false);
    }


    /// <summary>
    /// 获取生成的位置
    /// </summary>
    /// <returns></returns>
    private Vector3 GetPostion() {
        // A nest is chosen uniformly, then a point within half its X and Z scale on either side,
        // e.g. centre x 4 with scale 2 gives x from 3 to 5; Y stays at the nest's height.
        Transform t = nestArr[Random.Range(0, nestArr.Count)];
        Vector3 pos = t.transform.localPosition;
        Vector3 scale = t.transform.localScale;
        float posX = Random.Range(0, scale.x / 2);
        float posZ = Random.Range(0, scale.z / 2);
        int randomX = Random.Range(0, 2);
        int randomZ = Random.Range(0, 2);
        posX = randomX == 0 ? pos.x + posX : pos.x - posX;
        posZ = randomZ == 0 ? pos.z + posZ : pos.z - posZ;
        return new Vector3(posX, pos.y, posZ);
    }
}
