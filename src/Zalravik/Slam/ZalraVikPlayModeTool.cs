/*
 * Loads a saved model position and rotation, applies them to m_modelRoot and lets two slider
 * panels adjust them live. A button writes the current pose back. Start returns early if either
 * value fails to load, which leaves the panels uninitialized and the save button unwired. Update
 * watches mouse presses and toggles the controller panel on three quick clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Zalravik.Slam
{
    public class ZalraVikPlayModeTool : MonoBehaviour
    {
        [SerializeField]
        private HiARUIComponentPR m_UIPos;
        [SerializeField]
        private HiARUIComponentPR m_UIRot;

        [SerializeField]
        private Button m_saveBtn;

        [SerializeField]
        private Transform m_controolerRoot;

        public GameObject m_modelRoot;

        private List<DateTime> m_clickList = new List<DateTime>();

        void Start()
        {
            //Load xml pos and rotation
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;

            // load position config.
            FileResult res_pos = ZalravikSlamDataXmlConfig.GetMoldelPosition();
            if (res_pos.status != FILE_STATUS.OK)
            {
                Debug.LogWarning(res_pos.message);
                return;
            }

            // On success the message field carries the value itself, so it is cast to the expected
            // type.
            pos = (Vector3)res_pos.message;

            // load rotation config.
            FileResult res_rot = ZalravikSlamDataXmlConfig.GetMoldelRotation();
            if (res_rot.status != FILE_STATUS.OK)
            {
                Debug.LogWarning(res_rot.message);
                return;
            }
            rot = (Quaternion)res_rot.message;

            // set model pos and rot with initial values taken from xml file.
            m_modelRoot.transform.position = pos;
            m_modelRoot.transform.rotation = rot;

            Debug.Log("xml position :" + pos + "    rotation:" + rot.eulerAngles);

            m_UIPos.InitComponent(pos);
            // The rotation panel works in Euler angles, and each change is turned back into a
            // quaternion below.
            m_UIRot.InitComponent(rot.eulerAngles);

            m_UIPos.ChangeValueEvent += (Vector3 e) =>
            {
                m_modelRoot.transform.position = e;
            };

            m_UIRot.ChangeValueEvent += (Vector3 e) =>
            {
                m_modelRoot.transform.rotation = Quaternion.Euler(e);
            };
            

            // add save button listenner, to store current model pos and rot in an xml.
            m_saveBtn.onClick.AddListener(() =>
            {
                // Saves the transform as it is now, which includes any slider edits, since both
                // change events write straight to it.
                ZalravikSlamDataXmlConfig.SetMoldelPosition(m_modelRoot.transform.position);
                ZalravikSlamDataXmlConfig.SetMoldelRotation(m_modelRoot.transform.rotation);
            });
        }

        void Update()
        {
            // Each press is time-stamped. The oldest stamp is dropped, at most one per frame, when
            // the TimeSpan's Milliseconds value since it exceeds 700. When three stamps are held
            // the panel toggles and the list empties, so presses at 0, 200 and 400 ms toggle it on
            // the third.
            if (Input.GetMouseButtonDown(0))
            {
                m_clickList.Add(System.DateTime.Now);
            }
            if(m_clickList.Count > 0)
            {
                if ((System.DateTime.Now - m_clickList[0]).Milliseconds > 700)
                {
                    m_clickList.RemoveAt(0);
                }
                if(m_clickList.Count == 3)
                {
                    m_controolerRoot.gameObject.SetActive(!m_controolerRoot.gameObject.activeSelf);
                    m_clickList.Clear();
                }
            }
            
        }
    }
}
