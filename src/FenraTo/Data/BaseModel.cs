/*
 * Gives data models a change-notification event. A model raises valueUpdateEvent with the changed
 * key and the old and new values, and subscribers receive the model as sender. Either dispatch
 * overload does nothing while no handler is attached.
 */
using System;

namespace FenraTo.Data
{
    /// <summary>
    /// 数据类父类
    /// </summary>
    public class BaseModel
    {
        //自定义事件
        public event EventHandler<ValueUpdateEvenArgs> valueUpdateEvent;
        /// <summary>
        /// 数据模型更新事件
        /// </summary>
        /// <param name="key">变化属性</param>
        /// <param name="oldValue">旧数据</param>
        /// <param name="newValue">新数据</param>		
        public void DispatchValueUpdateEvent(string key, object oldValue, object newValue)
        {
            //没有对象注册事件时不派发
            if (valueUpdateEvent != null)
            {
                // Handlers run synchronously, in subscription order, before this call returns.
                valueUpdateEvent(this, new ValueUpdateEvenArgs(key, oldValue, newValue));
            }
        }
        /// <summary>
        ///  数据模型更新事件
        /// </summary>
        /// <param name="args">保存了发生事件对象的信息</param>
        public void DispatchValueUpdateEvent(ValueUpdateEvenArgs args)
        {
            if (valueUpdateEvent != null)
            {
                // The caller's args object goes to every handler as is, so a handler that changes
                // its settable properties affects the handlers after it.
                valueUpdateEvent(this, args);
            }
        }
    }

    /// <summary>
    /// 获取通过自定义事件传送的事件参数
    /// </summary>
    public class ValueUpdateEvenArgs : EventArgs
    {
        public ValueUpdateEvenArgs(string key, object oldValue, object newValue)
        {
            this.key = key;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>
        /// Leaves all three properties null for the caller to fill in.
        /// </summary>
        public ValueUpdateEvenArgs()
        {

        }

        /// <summary>
        /// 变化属性
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 旧数据
        /// </summary>
        public object oldValue { get; set; }

        /// <summary>
        /// 新数据
        /// </summary>
        public object newValue { get; set; }
    }
}
