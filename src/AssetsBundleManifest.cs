/*
 * Holds a map from bundle path to hash and byte size, and converts it to and from a JSON array of
 * {path, size, hash} objects. ToJson writes the array that Serialize reads back, with size written
 * as a quoted string and parsed to long when read.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Assets包资源清单
/// </summary>
public class AssetsBundleManifest
{
    #region 数据结构

    /// <summary>
    /// assetbundle资源信息
    /// </summary>
    public class BundleInfo
    {
        public string hash;
        public long size;

        public BundleInfo(string _hash, long _size)
        {
            hash = _hash;
            size = _size;
        }
    }

    #endregion


    /// <summary>
    /// Keyed by bundle path. Serialize empties it and then refills it.
    /// </summary>
    public Dictionary<string, BundleInfo> ResHashValues = new Dictionary<string, BundleInfo>();

    public AssetsBundleManifest()
    {
    }

    /// <summary>
    /// 清单描述文件gen过程调用
    /// </summary>
    public string ToJson()
    {
        string curjson = "[";
        if (ResHashValues.Count > 0)
        {
            foreach (var kvp in ResHashValues)
            {
                //单个assetbundle描述
                curjson += "{\"path\":\"" + kvp.Key + "\",";
                curjson += "\"size\":\"" + kvp.Value.size + "\",";
                curjson += "\"hash\":\"" + kvp.Value.hash + "\"},";
            }
            // Removes the comma after the last object. This step is skipped when the map is empty,
            // so the result is then "[]".
            curjson = curjson.Remove(curjson.Length - 1);
        }
        curjson += "]";
        return curjson;
    }

    /// <summary>
    /// 解析Json
    /// </summary>
    /// <param name="json"></param>
    public void Serialize(string json)
    {
        ResHashValues.Clear();
        JsonData jd = JsonMapper.ToObject(json);
        for (int i = 0; i < jd.Count; i++)
        {
            // A repeated path makes Dictionary.Add throw, and a size that is not numeric makes
            // long.Parse throw.
            ResHashValues.Add(jd[i]["path"].ToString(), new BundleInfo(jd[i]["hash"].ToString(), long.Parse(jd[i]["size"].ToString())));
        }
    }
}
