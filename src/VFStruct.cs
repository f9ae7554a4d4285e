/*
 * Holds one file entry read from an XML node's file, md5 and size attributes, tagged with the id
 * of the resource set it came from.
 */
using System;
using System.Xml;

public struct VFStruct
{
    public string file;
    public string md5;
    public long size;
    public int resId;

    public VFStruct(XmlNode node, int resId)
    {
        this.file = node.Attributes["file"].Value;
        this.md5 = node.Attributes["md5"].Value;
        this.size = long.Parse(node.Attributes["size"].Value);
        this.resId = resId;
    }

    public Boolean IsNewerThan(VFStruct vf)
    {
        // Strictly greater, so entries with equal ids are not newer.
        return resId > vf.resId;
    }
}
