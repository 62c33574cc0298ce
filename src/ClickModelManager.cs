/*
 * Turns short taps on 3D colliders into UserModel events. Update runs a press cycle: on press it
 * skips touches over UI, resets the timer and raycasts from the camera on this object; while held
 * it adds frame time; on release, a press shorter than responseTime that hit a collider tagged for
 * a red packet or an animal posts "OnClickRedEnvelopes" or "ClickAnimalModel" to the shared
 * UserModel.
 */
using FenraTo.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickModelManager : MonoBehaviour {
    private Camera modelCamera;

    private UserModel mUserModel;

    /// <summary>
    /// 点击了哪个模型
    /// </summary>
    private Transform clickModel;

    /// <summary>
    /// 按压的事件
    /// </summary>
    private float pressTime;

    /// <summary>
    /// 反应时间
    /// </summary>
    private float responseTime = 0.2f;

    private void Start() {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        modelCamera = gameObject.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0)) {

            switch (Application.platform) {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                    // On phones the UI check uses the first touch's finger id; with no touch
                    // registered the check is skipped and the raycast goes ahead.
                    if (Input.touchCount > 0 && EventSystem.current != null) {
                        if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                            // Returning leaves clickModel null, since every release clears it, so
                            // the later release of this press fires nothing.
                            return;
                        }
                    }
                    break;
                default:
                    if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) {
                        return;
                    }
                    break;
            }

            //点击屏幕一刹那 ray不为null
            clickModel = null;
            pressTime = 0;

            Ray mRay = modelCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit mRayHit;
            if (Physics.Raycast(mRay, out mRayHit)) {
                clickModel = mRayHit.transform;
            }
        }
        else if (Input.GetMouseButton(0)) {
            // The else-if chain means the press frame itself adds no time; e.g. held 0.15 s counts
            // as a tap, 0.25 s does not.
            pressTime += Time.deltaTime;
        }
        else if (Input.GetMouseButtonUp(0)) {
            //松开的一瞬间
            if (responseTime > pressTime && clickModel != null) {
                if (clickModel.tag == "RedPacketBoxCollider") {
                    DebugManager.Log("点击了红包", false);
                    // The red-packet event is posted only when the network check passes.
                    if (GetDeviceInformation.CheckNetWokerAndTips()) {
                        mUserModel.UpdateValue("OnClickRedEnvelopes", transform.name);
                    }
                }

                if (clickModel.tag == "AnimalBoxCollider") {
                    DebugManager.Log("点击了动物模型！ name:" + clickModel.name, false);
                    // PlayerStateManager parses this value with int.Parse, so an animal collider's
                    // name must be a number such as "2" to pick an animation.
                    mUserModel.UpdateValue("ClickAnimalModel", clickModel.name);

                }
            }
            // Cleared after every release, tap or not, so an old hit never carries into the next
            // press.
            clickModel = null;
        }
    }
}
