/*
 * Lets the user nudge a Vector3 around a starting value with three sliders, one per axis, and
 * reports each change. InitComponent stores the starting value and sets each slider to a symmetric
 * default range chosen by ZalravikUIComponentMode. It then wires the min and max input fields and
 * the sliders. A slider move adds its value to the matching axis of the starting value, updates
 * the label and raises ChangeValueEvent with the whole vector. The min and max fields only reshape
 * a slider's range, which is always kept symmetric around zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Zalravik.Slam
{
    /// <summary>
    /// 定义一个UI显示和操作组件
    /// </summary>
    public class HiARUIComponentPR : MonoBehaviour
    {
        /// <summary>
        /// Picks the default slider half-width: 1 for POSITION, 30 for ROTATION. It must be set
        /// before InitComponent, because the reset reads it there, and it is read again whenever a
        /// range input is rejected.
        /// </summary>
        public COMPONENT_MODE ZalravikUIComponentMode;

        [SerializeField]
        private Text m_valueTet;

        [Header("X:")]
        [SerializeField]
        private InputField m_xMinInput;
        [SerializeField]
        private InputField m_xMaxInput;
        [SerializeField]
        private Slider m_xSlider;


        [Header("Y:")]
        [SerializeField]
        private InputField m_yMinInput;
        [SerializeField]
        private InputField m_yMaxInput;
        [SerializeField]
        private Slider m_ySlider;


        [Header("Z:")]
        [SerializeField]
        private InputField m_zMinInput;
        [SerializeField]
        private InputField m_zMaxInput;
        [SerializeField]
        private Slider m_zSlider;

        /// <summary>
        /// 改变数值的监听事件
        /// </summary>
        public event Action<Vector3> ChangeValueEvent;

        private const float m_INIT_POS_OFFSET = 1.0f;
        private const float m_INIT_ROT_OFFSET = 30f;

        /// <summary>
        /// The current vector is always the initial vector plus the three slider offsets; with an
        /// initial x of 2 and the x slider at 0.5, x becomes 2.5.
        /// </summary>
        private Vector3 m_curValue = Vector3.zero;
        private Vector3 m_initValue = Vector3.zero;


        /// <summary>
        /// 初始化数值
        /// </summary>
        /// <param name="pInitValue">P init value.</param>
        public void InitComponent(Vector3 pInitValue)
        {
            m_curValue = pInitValue;
            m_initValue = pInitValue;

            m_valueTet.text = m_curValue.ToString("F2");

            // Sliders are reset before the listeners are added, so setting their value to 0 here
            // raises no ChangeValueEvent.
            m_ResetSlider(m_xSlider, VALUE_SELECT.X);
            m_ResetSlider(m_ySlider, VALUE_SELECT.Y);
            m_ResetSlider(m_zSlider, VALUE_SELECT.Z);

            m_InitFieldAndSliderEvent(m_xMinInput, m_xMaxInput, m_xSlider, VALUE_SELECT.X);
            m_InitFieldAndSliderEvent(m_yMinInput, m_yMaxInput, m_ySlider, VALUE_SELECT.Y);
            m_InitFieldAndSliderEvent(m_zMinInput, m_zMaxInput, m_zSlider, VALUE_SELECT.Z);
        }

        /// <summary>
        /// 给UI设置监听
        /// </summary>
        /// <param name="pInputMin">P input min.</param>
        /// <param name="pInputMax">P input max.</param>
        /// <param name="pSlider">P slider.</param>
        /// <param name="pSelect">P select.</param>
        private void m_InitFieldAndSliderEvent(InputField pInputMin, InputField pInputMax, Slider pSlider, VALUE_SELECT pSelect)
        {
            // The min field keeps only a negative number; a non-number, zero or a positive entry
            // falls back to the mode's default. Entering -5 gives a range of -5 to 5 and rewrites
            // the fields to -5 and 5; entering 3 in POSITION mode gives -1 to 1.
            pInputMin.onEndEdit.AddListener((e) =>
            {
                float value = 0;
                bool parseSuccess = float.TryParse(e, out value);

                //monitor the min value To prevent beyond range
                if (!parseSuccess || value >= 0)
                {
                    switch (ZalravikUIComponentMode)
                    {
                        case COMPONENT_MODE.POSITION:
                            value = -m_INIT_POS_OFFSET;
                            break;
                        case COMPONENT_MODE.ROTATION:
                            value = -m_INIT_ROT_OFFSET;
                            break;
                    }
                }
                pSlider.minValue = value;
                pSlider.maxValue = -value;
                // Editing the min field puts the slider back to 0, unlike the max field. If the
                // slider was off centre, this fires the slider listener and returns that axis to
                // its initial value.
                pSlider.value = 0;

                pInputMin.text = value.ToString();
                pInputMax.text = (-value).ToString();
            });
            // The max field mirrors the min field: only a positive number is kept, and the range
            // becomes minus that value to that value. The slider value is left alone, so a
            // narrower range can clamp it, which moves the axis and fires the slider listener.
            pInputMax.onEndEdit.AddListener((e) =>
            {
                float value = 0;
                bool parseSuccess = float.TryParse(e, out value);

                //Monitoring input max value, to prevent out of range.
                if (!parseSuccess || value <= 0)
                {
                    switch (ZalravikUIComponentMode)
                    {
                        case COMPONENT_MODE.POSITION:
                            value = m_INIT_POS_OFFSET;
                            break;
                        case COMPONENT_MODE.ROTATION:
                            value = m_INIT_ROT_OFFSET;
                            break;
                    }
                }
                pSlider.minValue = -value;
                pSlider.maxValue = value;

                pInputMin.text = (-value).ToString();
                pInputMax.text = value.ToString();
            });

            // Each slider writes only its own axis, as an offset from the initial value, then
            // publishes the whole vector and refreshes the label with two decimals.
            pSlider.onValueChanged.AddListener((e) =>
            {
                switch (pSelect)
                {
                    case VALUE_SELECT.X:
                        m_curValue.x = m_initValue.x + e;
                        break;
                    case VALUE_SELECT.Y:
                        m_curValue.y = m_initValue.y + e;
                        break;
                    case VALUE_SELECT.Z:
                        m_curValue.z = m_initValue.z + e;
                        break;
                }
                if (ChangeValueEvent != null)
                {
                    ChangeValueEvent(m_curValue);
                }
                m_valueTet.text = m_curValue.ToString("F2");

            });
        }

        /// <summary>
        /// 初始化 Slider的显示
        /// </summary>
        /// <param name="pInitSlider">P init slider.</param>
        /// <param name="pSelect">P select.</param>
        private void m_ResetSlider(Slider pInitSlider, VALUE_SELECT pSelect)
        {

            // Sets a range of ±1 for POSITION or ±30 for ROTATION and centres the slider at zero
            // offset.
            switch (ZalravikUIComponentMode)
            {
                case COMPONENT_MODE.POSITION:
                    pInitSlider.minValue = -m_INIT_POS_OFFSET;
                    pInitSlider.maxValue = m_INIT_POS_OFFSET;
                    break;
                case COMPONENT_MODE.ROTATION:
                    pInitSlider.minValue = -m_INIT_ROT_OFFSET;
                    pInitSlider.maxValue = m_INIT_ROT_OFFSET;
                    break;
            }
            pInitSlider.value = 0;
        }

        /// <summary>
        /// Tells a shared slider listener which axis of the vector it drives.
        /// </summary>
        private enum VALUE_SELECT
        {
            X,
            Y,
            Z
        }

        public enum COMPONENT_MODE
        {
            POSITION,
            ROTATION
        }

    }
}
