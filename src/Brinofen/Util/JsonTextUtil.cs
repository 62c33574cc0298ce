/*
 * Stores JSON records in a local text file, one per line, and adds, finds, replaces or removes
 * them by matching field values. The public overloads wrap one key/value pair or a TextKeys array
 * and hand it to DeleteData, ModifyData or FindDatas. Each of these reads the lines through
 * ReadText, validates the keys with KeyExistence and compares every record field by field. Changes
 * are made by deleting the file and appending the kept or replaced lines back one at a time
 * through Write, in their old order.
 */
using System.Collections.Generic;
using LitJson;
using FenraTo.UI;
using System.IO;

namespace Brinofen.Util
{
    /// <summary>
    /// All methods are static and keep no state; each call reopens the file, so the file is the
    /// only state between calls.
    /// </summary>
    public class JsonTextUtil
    {
        /// <summary>
        /// 添加一条数据
        /// </summary>
        /// <param name="textPath">本地txt路径</param>
        /// <param name="newData">要添加的新数据</param>
        public static void Add(string textPath, string newData)
        {
            // Appends without reading the file first, so adding the same record twice leaves two
            // equal lines.
            Write(textPath, newData);
            DebugManager.Log("JsonTextUtil/DeleteData/添加一条数据成功！ textPath：" + textPath);
        }

        /// <summary>
        /// 从本地表删除数据
        /// </summary>
        /// <param name="textPath">本地txt路径</param>
        /// <param name="key">关键字</param>
        /// <param name="value">key对应的value</param>
        public static void Delete(string textPath,string key,string value)
        {
            // A single pair becomes a one-element array so both overloads share the matching code;
            // Value is turned into a JSON string before it is compared.
            TextKeys keys = new TextKeys();
            keys.Key = key;
            keys.Value = value;

            TextKeys[] tkeys = new TextKeys[] { keys };
            DeleteData(textPath, tkeys);
        }
        /// <summary>
        /// With several keys a record is removed only when all of them match; with no keys every
        /// record matches, so the file ends up deleted.
        /// </summary>
        public static void Delete(string textPath, params TextKeys[] keys)
        {
            DeleteData(textPath,keys);
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="textPath">本地txt路径</param>
        /// <param name="newData">新的数据</param>
        /// <param name="key">关键字</param>
        /// <param name="value">key对应的value</param>
        public static void Modify(string textPath,string newData, string key, string value)
        {
            TextKeys keys = new TextKeys();
            keys.Key = key;
            keys.Value = value;

            TextKeys[] tkeys = new TextKeys[] { keys };
            ModifyData(textPath,newData,tkeys);
        }
        /// <summary>
        /// Each record that matches all keys is replaced by newData at its own position.
        /// </summary>
        public static void Modify(string textPath, string newData, params TextKeys[] keys)
        {
            ModifyData(textPath,newData, keys);
        }

        /// <summary>
        /// 查找符合条件的数据
        /// </summary>
        /// <param name="textPath">本地txt路径</param>
        /// <param name="key">关键字</param>
        /// <param name="value">key对应的value</param>
        public static List<string> Finds(string textPath, string key, string value)
        {
            TextKeys keys = new TextKeys();
            keys.Key = key;
            keys.Value = value;

            TextKeys[] tkeys = new TextKeys[] { keys };
            return FindDatas(textPath,tkeys);
        }
        /// <summary>
        /// Returns null when the file is missing or empty or the keys fail KeyExistence, and an
        /// empty list when nothing matches, so callers must test for both.
        /// </summary>
        public static List<string> Finds(string textPath, params TextKeys[] keys)
        {
            return FindDatas(textPath, keys);
        }

        /// <summary>
        /// 读取本地文本
        /// </summary>
        /// <param name="textPath">本地txt路径</param>
        /// <returns>返回读取到的本地表数据</returns>
        public static List<string> Read(string textPath)
        {
            return ReadText(textPath);
        }

        public static void DeleteText(string textPath)
        {
            if (File.Exists((textPath)))
            {
                File.Delete(textPath);
            }
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        private static void Write(string textPath,string newData)
        {
            StreamWriter sw = null;
            if (!File.Exists(textPath))
            {
                sw = File.CreateText(textPath);
            }
            else
            {
                sw = File.AppendText(textPath);
            }
            // newData is followed by an extra newline, so each record is written as its line plus
            // an empty line; ReadText skips empty lines, so these never count as records.
            sw.WriteLine(newData + '\n');
            sw.Close();
            sw.Dispose();
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        private static void DeleteData(string textPath, params TextKeys[] keys)
        {
            List<string> datas = ReadText(textPath);
            // A missing or empty file means there is nothing to delete, and the file is left
            // untouched.
            if (datas == null || datas.Count == 0)
            {
                return;
            }
            if (!KeyExistence(datas, keys))
            {
                DebugManager.LogWarning("JsonTextUtil/DeleteData/删除数据失败！keys不合法！");
                return;
            }
            // The file is removed and only non-matching lines are written back; if every record
            // matches, no Write runs and the file stays deleted.
            DeleteText(textPath);
            for (int i = 0; i < datas.Count; i++)
            {
                string data = datas[i];
                bool state = true;
                JsonData jsonData = JsonMapper.ToObject(data);
                for (int j = 0; j < keys.Length; j++)
                {
                    // Any differing key clears state, so a record matches only when all keys
                    // agree: keys id="1" and type="a" match {"id":"1","type":"a"} but not
                    // {"id":"1","type":"b"}.
                    if (!jsonData[keys[j].Key].Equals((JsonData)keys[j].Value))
                    {
                        state = false;
                    }
                }
                if (!state)
                {
                    Write(textPath,data);
                }
            }
            DebugManager.Log("JsonTextUtil/DeleteData/删除数据完成！");
        }
        /// <summary>
        /// 修改数据
        /// </summary>
        private static void ModifyData(string textPath, string newData, params TextKeys[] keys)
        {
            // With no file, an empty file or no matching record, newData is appended, so Modify
            // also inserts. Keys that FindDatas refuses are refused below.
            if (!File.Exists(textPath))
            {
                Write(textPath, newData);
                return;
            }
            List<string> datas = FindDatas(textPath,keys);
            // FindDatas returns null both for a file without records and for refused keys;
            // re-reading the file tells the two apart, so only the empty file reaches the append
            // here.
            if (datas == null ? ReadText(textPath).Count == 0 : datas.Count == 0)
            {
                Write(textPath, newData);
                return;
            }
            List<string> list = ReadText(textPath);
            if (!KeyExistence(list, keys))
            {
                DebugManager.LogWarning("JsonTextUtil/ModifyData/修改数据失败！keys不合法！");
                return;
            }
            // Matching lines are swapped for newData rather than dropped, so three matches leave
            // three copies of newData.
            DeleteText(textPath);
            for (int i = 0; i < list.Count; i++)
            {
                string data = list[i];
                bool state = true;
                JsonData jsonData = JsonMapper.ToObject(data);
                for (int j = 0; j < keys.Length; j++)
                {
                    if (!jsonData[keys[j].Key].Equals((JsonData)keys[j].Value))
                    {
                        state = false;
                    }
                }
                if (state)
                {
                    Write(textPath, newData);
                }
                else
                {
                    Write(textPath,data);
                }
            }
        }
        /// <summary>
        /// 查找数据
        /// </summary>
        private static List<string> FindDatas(string textPath, params TextKeys[] keys)
        {
            List<string> list = new List<string>();
            List<string> datas = ReadText(textPath);
            if (datas == null || datas.Count == 0)
            {
                return null;
            }
            if (!KeyExistence(datas, keys))
            {
                DebugManager.LogWarning("JsonTextUtil/FindDatas/查找数据失败！keys不合法！");
                return null;
            }
            for (int i = 0; i < datas.Count; i++)
            {
                string data = datas[i];
                bool state = true;
                JsonData jsonData = JsonMapper.ToObject(data);
                for (int j = 0; j < keys.Length; j++)
                {
                    if (!jsonData[keys[j].Key].Equals((JsonData)keys[j].Value))
                    {
                        state = false;
                    }
                }
                if (state)
                {
                    list.Add(data);
                }
            }
            return list;
        }
        /// <summary>
        /// 读取本地表
        /// </summary>
        private static List<string> ReadText(string textPath)
        {
            List<string> list = new List<string>();
            StreamReader sr = null;
            if (File.Exists(textPath))
            {
                sr = File.OpenText(textPath);
            }
            else
            {
                DebugManager.LogWarning("JsonTextUtil/ReadText/读取表不存在！ textPath："+ textPath);
                return null;
            }
            string data;
            while ((data = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(data))
                {
                    list.Add(data);
                }
            }
            sr.Close();
            sr.Dispose();
            return list;
        }

        /// <summary>
        /// Returns false when any key is null or empty, or any record lacks any key or holds null
        /// for it, so one record without the field blocks the whole call: records {"id":"1"} and
        /// {"name":"x"} with key id give false. An empty key array gives true.
        /// </summary>
        private static bool KeyExistence(List<string> datas,TextKeys[] keys)
        {
            bool state = true;

            for (int i = 0; i < datas.Count; i++)
            {
                JsonData jsonData = JsonMapper.ToObject(datas[i]);
                for (int j = 0; j < keys.Length; j++)
                {
                    string key = keys[j].Key;
                    if (string.IsNullOrEmpty(key))
                    {
                        state = false;
                    }
                    else if (!jsonData.ContainsKey(key) || jsonData[key] == null)
                    {
                        state = false;
                    }
                }
            }

            return state;
        }
    }

    /// <summary>
    /// Key must name a field present in every record; Value is matched against that field as a
    /// string.
    /// </summary>
    public class TextKeys
    {
        public string Key;
        public string Value;
    }
}
