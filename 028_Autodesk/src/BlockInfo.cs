/*
 * Holds a block's name, port count and image name, serialized as an XML block.
 */
using System;
using System.Xml.Serialization;

[Serializable()]
[XmlType("block")]
public class BlockInfo
{
  public string name;
  public int portCnt;
  public string imageName;

  public BlockInfo()
  {
    name = string.Empty;
    portCnt = 0;
    imageName = string.Empty;
  }
}
