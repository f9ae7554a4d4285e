/*
 * Converts an XML file into a JSON string by building nested dictionaries from the element tree
 * and serializing them with LitJson under a single Table key. XmlToJsonStr loads the file and
 * hands its root element to GetXmlDict. GetXmlDict merges each node's attributes, gathered by
 * GetAttribute, with its children. Children are removed from the node as they are read, so the
 * loaded tree is emptied during conversion.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using LitJson;
using UnityEngine;

public class XmlToJson : MonoBehaviour
{
    /// <summary>
    /// xml转换为json  xml只能从一个父节点开始， //转换为dictionary的时候大家注意不要出现重复节点
    /// 改为支持重复节点  即：重复属性使用数组表示
    /// 
    /// 属性有属性特点的话看配置表的格式
    /// 当需要多个重复配置（不相关联）  用N+配置名词的格式
    /// 
    /// </summary>

    public static string XmlToJsonStr(string uri)
    {
        XmlDocument xd = new XmlDocument();
        // A null resolver stops the XmlDocument from fetching external resources such as DTDs
        // referenced by the file.
        xd.XmlResolver = null;
        //加载配置表的数据进去
        xd.Load(uri);
        //获取xml的跟节点
        XmlNode xn = xd.SelectSingleNode("xml");

        //k把节点转换为dictionary的结构并装成loadstr
        Dictionary<string, object> moreDict;
        // The document element must be named xml. Example: <xml><a>1</a><a>2</a><b>3</b></xml>
        // ends up as {"Table":{"a":["1","2"],"b":"3"}}.
        moreDict = GetXmlDict(xn);


        //nn为新的头标示
        string nn = "Table";
        //添加一个空的头结点为了能存住xml的形式并且正确的使用json的格式
        Dictionary<string, object> jsonDictConfig;
        jsonDictConfig = new Dictionary<string, object>();
        jsonDictConfig.Add(nn, moreDict);
        //LitJson转json的方式
        string loadStr = JsonMapper.ToJson(jsonDictConfig);
        return loadStr;
    }


    public static Dictionary<string, object> GetXmlDict(XmlNode root)
    {
            //获取节点下的所有属性
            Dictionary<string, object> attDict;
            attDict = GetAttribute(root);
        
            //无属性的
            if (!root.HasChildNodes && attDict.Count <= 0)
            {
                //目前看来有可能是使用的节点数据，因此目前优先级最高
                return attDict;
            }

            //无结点  有属性
            if (!root.HasChildNodes)
            {
                // Both childless cases return the attribute dictionary, empty when there are none:
                // <a x="1"/> gives {"x":"1"}.
                return attDict;
            }

            //对第一个节点进行判断
            XmlNode firstChildNode = root.FirstChild;


            // Only the first child's InnerText picks the branch for all children; a text of
            // exactly "{" or "[" logs an error and returns null.
            if (firstChildNode.InnerText.Length >= 1 && firstChildNode.InnerText[0] == '{' &&
                          firstChildNode.InnerText.Length==1)
            {
                Debug.LogError("出现问题1" + firstChildNode.InnerText);
                return null;
            }
            
            
            if (firstChildNode.InnerText.Length >= 1 && firstChildNode.InnerText[0] == '[' &&
                firstChildNode.InnerText.Length==1)
            {
                Debug.LogError("出现问题" + firstChildNode.InnerText);
                return null;
            }
            
            //有子集的类型（单节点为数据的情况）
            if ((firstChildNode.InnerText.Length==0 ||
                (firstChildNode.InnerText.Length >= 1 && firstChildNode.InnerText[0] != '{' &&
                firstChildNode.InnerText.Length >= 1 && firstChildNode.InnerText[0] != '[')))
            {
                // Flat branch, taken when the first child's text is empty or does not start with {
                // or [: every child is stored as its InnerText. A leaf such as <a>1</a> has a text
                // node child named #text and gives {"#text":"1"}.
                Dictionary<string, object> tempDict0 = new Dictionary<string, object>();
                foreach (var item in attDict)
                {
                    tempDict0.Add(item.Key, item.Value);
                }

                while (root.HasChildNodes)
                {
                    // A repeated name turns its value into a list: the first repeat wraps the
                    // stored value and the new text, later repeats append. An attribute sharing a
                    // child's name merges the same way.
                    if (tempDict0.ContainsKey(firstChildNode.Name))
                    {
                        
                        
                        if( tempDict0[firstChildNode.Name].GetType().ToString() == "System.Collections.Generic.List`1[System.Object]" )
                        {
                           List<object> listObj= (List<object> )tempDict0[firstChildNode.Name];
                           
                           listObj.Add(firstChildNode.InnerText);
                           
                           
                        }
                        else
                        {
                            object obj =tempDict0[firstChildNode.Name];
                            List<object> listObj = new List<object>();
                            listObj.Add(obj);
                            listObj.Add(firstChildNode.InnerText);
                            tempDict0[firstChildNode.Name] = listObj; 
                        }
                        
    
                        
                    }
                    else
                    {
                        tempDict0.Add(firstChildNode.Name, firstChildNode.InnerText);
                    }
                    // Removing the processed child makes the next one FirstChild; the loop stops
                    // once the node has no children left.
                    root.RemoveChild(firstChildNode);
                    firstChildNode = root.FirstChild;
                }
                return tempDict0;
            }
            else
            {
                // Recursive branch, taken when the first child's text starts with { or [ and is
                // longer than one character: each child becomes a nested dictionary.
                Dictionary<string, object> tempDict1 = new Dictionary<string, object>();
                foreach (var item in attDict)
                {
                    tempDict1.Add(item.Key, item.Value);
                }

                while (root.HasChildNodes)
                {
                    // Recursion runs before the duplicate check, so a dropped duplicate child is
                    // still emptied.
                    var subDict = GetXmlDict(firstChildNode);
                    if (tempDict1.ContainsKey(firstChildNode.Name))
                    {
                        // A duplicate name only logs an error; the first child with that name is
                        // kept.
                        Debug.LogError(" 出现重复"+ firstChildNode.Name);
                    }
                    else
                    {
                        tempDict1.Add(firstChildNode.Name, subDict);
                    }

                    root.RemoveChild(firstChildNode);
                    firstChildNode = root.FirstChild;
                }

                return tempDict1;
            }
    }

    /// <summary>
    /// 获取节点的属性
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private static Dictionary<string, object> GetAttribute(XmlNode node)
    {
        // XmlNode.Attributes is null for non-element nodes such as text, which then yield an empty
        // dictionary.
        Dictionary<string, object> attDict = new Dictionary<string, object>();
        //判断是否有属性，有就继续
        if (node.Attributes != null)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                attDict.Add(item.Name, item.Value);
            }
        }
        return attDict;
    }


}
