/*
 * Pressing A starts a download of the fixed model name through the ModelsUpdate singleton and logs
 * the finished volume on each progress callback.
 */
using Mx;
using Brinofen.Common;
using UnityEngine;

public class TestUpdateModels : MonoBehaviour
{
    private static UpdateModelsCallBack bj;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            TestCheckRes();
        }
    }


    void TestCheckRes()
    {
        Debug.Log("开始检测模型资源");
        string name = "A0017";
        MonoSingleton<ModelsUpdate>.Instance.Download(name,  (error, modelName, finish, volume, finishVolume) =>
        {
            Debug.Log(finishVolume);
        });

    }
}
