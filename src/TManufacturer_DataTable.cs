/*
 * Loads two CSV tables from Resources into shared maps: property rows keyed by integer ID, and
 * ammo rows keyed by name that list property IDs. LoadAllTable parses both once, guarded by
 * IsLoaded; TManufacturer_WeaponModifier copies rows out of PropsTable, so its per-weapon changes
 * leave the table as read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class TManufacturer_TPropertys
{
    public int            ID;                 // 属性ID
    public int            Price;              // 这一级别所需金额
    public int            Premium;              // 属性溢价
    public int            Quality;            // 属性质量
    /// <summary>
    /// TryRemove lowers Count and raises Price by Premium: Price 100, Premium 50, Count 2 becomes
    /// 150 and 1, then 200 and 0, when the ID leaves the pool.
    /// </summary>
    public int            Count ;              // 该道具溢价次数
    public string      ICON;		            // 图标
    public string      Name;               // 名字
    public string      Descr;              // 描述
}
    
public class TManufacturer_TElems
{
    public string            ID;                 // 弹药名称的KEY
    public List<int>         AllProps = new List<int>();           // 这个弹药所关联属性编号
}
    
/******************************************
 * 仿照普通网络游戏策划数据的制作
 * 这里主要讲游戏内各种道具的数据信息做读取
 * 解析从Excel输出的csv文件
 * 这里主要使用静态局加载
 ******************************************/
public class TManufacturer_DataTable : Singleton<TManufacturer_DataTable>
{
    /// <summary>
    /// Set even when an asset is missing, so a failed load is not retried.
    /// </summary>
    public bool IsLoaded;

    public Dictionary<string, TManufacturer_TElems> ElemsMap = new Dictionary<string, TManufacturer_TElems>();      // 生产商计算这个弹药
    public Dictionary<int, TManufacturer_TPropertys> PropsTable = new Dictionary<int, TManufacturer_TPropertys>();    // 生产商属性记录表
    /// <summary>
    /// Plain splits with no quoting, so a comma inside Name or Descr shifts later columns.
    /// </summary>
    private char _separator = ',';
    private char _separator1= '|';

    /**
     * 系统使用的TABLE一般都比较大
     * 使用 .net 自带的文件操作类
     * 主要是流操作
     */
    void parsePropTable()
    {
        // A missing asset returns with PropsTable left as it was.
        TextAsset thisTextAsset = Resources.Load("TextAssets/WeaponProp_Tbl", typeof(TextAsset)) as TextAsset;
        if (null == thisTextAsset)
        {
            return;
        }

        string[] rowInfo;
        MemoryStream stream = new MemoryStream(thisTextAsset.bytes);
        using (StreamReader sr = new StreamReader(stream))
        {
            // The first line is taken as the header and kept out of the data; an empty asset makes
            // ReadLine return null and this Split throw.
            string[] header = sr.ReadLine().Split(new char[] { _separator });
            string all = sr.ReadToEnd();
            // Rows are split on either line ending ("\r\n" or "\n"), whatever the platform newline.
            rowInfo = all.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        // 数据的解析工作，需要确定下文件的编码格式最好是utf-8
        for (int i = 0; i < rowInfo.Length; i++)
        {
            string line = rowInfo[i];
            // Skips blank rows such as the one after a trailing newline.
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }

            TManufacturer_TPropertys       newPropsData = new TManufacturer_TPropertys();
            // Needs at least eight columns or indexing throws; Convert.ToInt32 throws on
            // non-numeric fields, and Add throws on a repeated ID.
            string[] parms = line.Split(new char[] { _separator });

            newPropsData.ID = Convert.ToInt32(parms[0]);
            newPropsData.Price = Convert.ToInt32(parms[1]);
            newPropsData.Quality = Convert.ToInt32(parms[3]);
            // Column 2 is scaled by Quality: Quality 3 with a column value of 20 gives Premium 60.
            newPropsData.Premium = newPropsData.Quality * Convert.ToInt32(parms[2]);
            newPropsData.Count = Convert.ToInt32(parms[4]);
            newPropsData.ICON = parms[5];
            newPropsData.Name = parms[6];
            newPropsData.Descr = parms[7];
            PropsTable.Add(newPropsData.ID, newPropsData);
        }
    }
    
    void parseElemsTable()
    {
        TextAsset thisTextAsset = Resources.Load("TextAssets/WeaponElems_Tbl", typeof(TextAsset)) as TextAsset;
        if (null == thisTextAsset)
        {
            return;
        }

        string[] rowInfo;
        MemoryStream stream = new MemoryStream(thisTextAsset.bytes);
        using (StreamReader sr = new StreamReader(stream))
        {
            string[] header = sr.ReadLine().Split(new char[] { _separator });
            string all = sr.ReadToEnd();
            rowInfo = all.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        for (int i = 0; i < rowInfo.Length; i++)
        {
            string line = rowInfo[i];
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }

            TManufacturer_TElems        parseElem = new TManufacturer_TElems();
            string[] parms = line.Split(new char[] { _separator });
            // Column 0 is the ammo key and column 1 lists property IDs joined by '|':
            // AmmoX,101|105 gives IDs 101 and 105; further columns are ignored.
            parseElem.ID = parms[0];

            parseElem.AllProps = new List<int>();

            // An empty column 1 splits to one empty string, which Convert.ToInt32 rejects.
            string[] strProps = parms[1].Split(new char[] { _separator1 });
            parseElem.AllProps = new List<int>();
            for (int j=0; j < strProps.Length; ++j)
            {
                parseElem.AllProps.Add(Convert.ToInt32(strProps[j]));
            }

            // A repeated ammo key throws here, and a key with no row makes BuildAllProperties throw
            // later.
            ElemsMap.Add(parseElem.ID, parseElem);
        }
    }

    public void LoadAllTable()
    {
        if (false == IsLoaded)
        {
            parsePropTable();
            parseElemsTable();
            IsLoaded = true;
        }
    }
}
