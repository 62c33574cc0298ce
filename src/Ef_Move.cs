using UnityEngine;

// 使物体移动
public class Ef_Move : MonoBehaviour {
    /// <summary>
    /// 是否显示
    /// </summary>
    public bool isShow;

    /// <summary>
    /// 红包脚本
    /// </summary>
    private EF_RedPacket eF_RedPacket;

    /// <summary>
    /// 进入旋转模式
    /// </summary>
    public float rotate;

    #region 移动速度属性
    /// <summary>
    /// y轴的边界值
    /// </summary>
    private float boundaryY = -5f;

    /// <summary>
    /// 移动速度
    /// </summary>
    public float speed = 1f;
    #endregion


    // Use this for initialization
    void Start() {
        eF_RedPacket = FindObjectOfType<EF_RedPacket>();
    }
    /// <summary>
    /// Moves by speed per frame, not per second, so fall rate depends on frame rate; speed is
    /// negative, so the packet falls.
    /// </summary>
    private void Update() {
        if (!isShow) {
            return;
        }

        transform.Translate(new Vector3(0, speed, 0));
        // Below local y -5 the packet returns itself to the pool and stops updating.
        if (transform.localPosition.y < boundaryY) {
            isShow = false;
            eF_RedPacket.Hide(transform.gameObject);
        }
        transform.Rotate(new Vector3(0, rotate, 0));
    }
}
