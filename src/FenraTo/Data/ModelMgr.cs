/*
 * Keeps one shared instance of each data model type. GetModel returns the cached model for T, or
 * creates and caches one on the first request. So all callers asking for the same type get the
 * same object.
 */
using System.Collections.Generic;
using System;

namespace FenraTo.Data
{
    public class ModelMgr
    {
        protected static ModelMgr mInstance;

        /// <summary>
        /// ModelMgr类的对象（单例）
        /// </summary>
        private ModelMgr()
        {
            dictionary = new Dictionary<string, BaseModel>();
        }

        public static ModelMgr Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ModelMgr();
                }
                return mInstance;
            }
        }


        private void OnDestroy()
        {
            dictionary.Clear();
            dictionary = null;
        }

        /// <summary>
        /// 储存获取查询到的数据模型
        /// </summary>
        private Dictionary<string, BaseModel> dictionary;

        /// <summary>
        /// 获取数据模型方法
        /// </summary>
        /// <typeparam name="T">数据模型类名</typeparam>
        /// <returns>数据模型</returns>
        public T GetModel<T>() where T : BaseModel
        {
            Type type = typeof(T);
            // The cache key is the simple type name, so two model types with equal names in
            // different namespaces share one entry.
            if (dictionary.ContainsKey(type.Name))
            {
                return dictionary[type.Name] as T;
            }
            else
            {
                // Activator needs a public parameterless constructor on T and throws when there is
                // none.
                T model = Activator.CreateInstance(type) as T;
                dictionary.Add(type.Name, model);
                return model;
            }
        }
    }
}
