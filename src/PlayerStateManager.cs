/*
 * Drives an Animator through one integer parameter, "Animatior", set from an EnumPlayerStateType
 * value. Keys 1 to 4 and "ClickAnimalModel" events from the shared UserModel pick an animation;
 * Update sends the state machine back to Animation01 whenever any other state on layer 0 has
 * played through once.
 */
using FenraTo.Data;
using FenraTo.UI;
using UnityEngine;

/// <summary>
/// 动作管理器，主要通过有动作的状态机去切换
/// 之前使用的动画退出状态机做法，有bug，不能达到循环播放一个动作。
/// </summary>
public class PlayerStateManager : MonoBehaviour {
    private UserModel mUserModel;
    private Animator animator;
    private bool isSwitch = true;

    void Start() {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
        animator = GetComponent<Animator>();
    }

    private void OnDestroy() {
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    // Update is called once per frame
    public void Update() {

        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            SetAnimation(EnumPlayerStateType.Animation01);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            SetAnimation(EnumPlayerStateType.Animation02);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            SetAnimation(EnumPlayerStateType.Animation03);
        }

        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            SetAnimation(EnumPlayerStateType.Animation04);
        }

        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

        // normalizedTime passes 1.0 after one full play of the current state, e.g. 1.2 is 20% into
        // a second loop; Animation01 is excluded so it can keep looping.
        if (state.normalizedTime > 1.0f && !state.IsName("Animation01")) {
            Debug.Log("切换动作");
            SetAnimation(EnumPlayerStateType.Animation01);
        }
    }

    /// <summary>
    /// 控制台点击
    /// </summary>
    /// <param name="intEnumPlayerStateType"></param>
    private void ClickAnimalModel(int intEnumPlayerStateType) {
        // For these two named models a click is ignored while Animation04 is playing.
        if (transform.name.Equals("Giant Panda") || transform.name.Equals("Giraffe")) {
            bool isFinish = animator.GetCurrentAnimatorStateInfo(0).IsName("Animation04");
            Debug.Log(isFinish);

            if (isFinish) {
                return;
            }
        }


        // Accepts 1 up to the number of enum members; with four members, 0 and 5 are dropped. The
        // check counts members, not their values.
        if (intEnumPlayerStateType > System.Enum.GetValues(typeof(EnumPlayerStateType)).Length || intEnumPlayerStateType < 1) {
            return;
        }

        SetAnimation((EnumPlayerStateType)intEnumPlayerStateType);
    }

    /// <summary>
    /// 设置 动画播放
    /// </summary>
    /// <param name="enumPlayerStateType"></param>
    public void SetAnimation(EnumPlayerStateType enumPlayerStateType) {
        animator.SetInteger("Animatior", (int)enumPlayerStateType);
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value) {
        switch (value.key) {
            case "ClickAnimalModel":
                string arg = (string)value.newValue;
                // The value is a collider name sent by ClickModelManager; int.Parse throws for a
                // name that is not a number.
                ClickAnimalModel(int.Parse(arg));
                break;
        }
    }
}
