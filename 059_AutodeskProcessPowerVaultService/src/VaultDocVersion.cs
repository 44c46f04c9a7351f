/*
 * Presents one Vault file version as a DocVersion. It holds a single FileWrapper and reads every
 * property through it, so all properties reflect the same wrapped file.
 */
using System;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
  public class VaultDocVersion : DocVersion
  {
    private FileWrapper m_wrap;
    internal VaultDocVersion(Autodesk.Connectivity.WebServices.File vf, ACL stateACL)
    {
      // Wraps the raw file together with the state ACL, passing empty strings and null for the
      // remaining wrapper arguments.
      m_wrap = new FileWrapper(vf, stateACL, String.Empty, String.Empty, null);
    } 
    internal VaultDocVersion(FileWrapper wrap)
    {
      m_wrap = wrap;
    }
    public string Name
    {
      // The version number as text, for example VerNum 3 gives "3".
      get { return m_wrap.File.VerNum.ToString(); }
    }
    public bool IsCloaked
    {
      get { return m_wrap.IsCloaked; }
    }
    public DateTime CreatedTime
    {
      get { return m_wrap.CheckedInTime; }
    }
    public string CreatedBy
    {
      get { return m_wrap.File.CreateUserName; }
    }
    public string Comments
    {
      get { return m_wrap.Comments; }
    }
    public DocFile Document
    {
      // A new VaultDocFile is made on each read, but it shares this version's wrapper.
      get { return new VaultDocFile(m_wrap); }
    }
    public Autodesk.Connectivity.WebServices.File File
    {
      get { return m_wrap.File; }
    }
  }
}
