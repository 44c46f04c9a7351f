// Stands in for the document-vault server's web service entities (Autodesk.Connectivity.WebServices): files (one
// entity per version), folders, associations, property definitions and values, transfer tickets and headers, the
// signed-in user and workgroup. Plain data; the services (DocumentService.cs) fill them in.
using System;

namespace Autodesk.Connectivity.WebServices
{
    public enum FileClassification { None, DesignVisualization }

    public enum CheckoutFileOptions { None, Master }

    public enum AssociationType { None, Dependency, Attachment }

    public enum FileAssociationTypeEnum { None, Dependency, Attachment, All }

    public enum Compression { None }

    public enum BlockingState { None }

    public enum DataType { String, Numeric, DateTime, Bool }

    // One version of a file. Id names the version, MasterId the file through all its versions.
    [Serializable]
    public class File
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public string Name { get; set; }
        public int VerNum { get; set; }
        public int MaxCkInVerNum { get; set; }
        public long FolderId { get; set; }
        public bool CheckedOut { get; set; }
        public long CkOutUserId { get; set; }
        public string CkOutSpec { get; set; }
        public string CkOutMach { get; set; }
        public string Comm { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModDate { get; set; }
        public DateTime CkInDate { get; set; }
        public string CreateUserName { get; set; }
        public long CreateUserId { get; set; }
        // The version's name: its number.
        public string VerName { get; set; }
        public int Cksum { get; set; }
        public long FileSize { get; set; }
        public bool Cloaked { get; set; }
        public bool Locked { get; set; }
        public bool Hidden { get; set; }
        public FileClassification FileClass { get; set; }
        public FileCat Cat { get; set; }
        // No life cycles are kept here: every file stands in state 0 with no name.
        public FileLfCyc FileLfCyc { get; set; } = new FileLfCyc();
        // Every version carries its file's revision record: no scheme (0) and an empty label until one is set.
        public FileRev FileRev { get; set; }
    }

    // A file's revision: its label under its scheme, and the last version (MaxFileId) and last released version
    // (MaxConsumeFileId; no life cycles release anything here, so it stays 0) carrying it.
    [Serializable]
    public class FileRev
    {
        public long RevId { get; set; }
        public string Label { get; set; }
        public long RevDefId { get; set; }
        public long MaxFileId { get; set; }
        public long MaxConsumeFileId { get; set; }
    }

    // The next labels a file may take under a scheme.
    public class RevNumInfo
    {
        public long MasterId { get; set; }
        public string[] Items { get; set; }
    }

    // The latest files of one folder.
    public class FileArray
    {
        public File[] Files { get; set; }
    }

    [Serializable]
    public class FileCat
    {
        public long CatId { get; set; }
        public string CatName { get; set; }
    }

    [Serializable]
    public class FolderCat
    {
        public long CatId { get; set; }
        public string CatName { get; set; }
    }

    [Serializable]
    public class FileLfCyc
    {
        public long LfCycStateId { get; set; }
        public string LfCycStateName { get; set; } = string.Empty;
    }

    [Serializable]
    public class FolderLfCyc
    {
        public long LfCycStateId { get; set; }
    }

    [Serializable]
    public class Folder
    {
        public long Id { get; set; }
        public long ParId { get; set; }
        public string Name { get; set; }
        // The vault path, "$/A/B".
        public string FullName { get; set; }
        // The folder's path on a replicated file share (none here).
        public string FullUncName { get; set; }
        public bool IsLib { get; set; }
        public bool Cloaked { get; set; }
        public bool Locked { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateUserName { get; set; }
        public FolderCat Cat { get; set; }
        public FolderLfCyc LfCyc { get; set; }
    }

    // A transfer ticket or a file's bytes.
    public class ByteArray
    {
        public byte[] Bytes { get; set; }
    }

    // A dependency or attachment to record at check-in: the child version and where it is expected.
    public class FileAssocParam
    {
        public long CldFileId { get; set; }
        public string ExpectedVaultPath { get; set; }
        public string RefId { get; set; }
        public string Source { get; set; }
        public AssociationType Typ { get; set; }
    }

    [Serializable]
    public class FileAssoc
    {
        public File ParFile { get; set; }
        public File CldFile { get; set; }
        public string RefId { get; set; }
        public string Source { get; set; }
        public AssociationType Typ { get; set; }
        public string ExpectedVaultPath { get; set; }
    }

    // The associations found for one asked file.
    public class FileAssocArray
    {
        public FileAssoc[] FileAssocs { get; set; }
    }

    [Serializable]
    public class PropDef
    {
        public long Id { get; set; }
        public string SysName { get; set; }
        public string DispName { get; set; }
        public DataType Typ { get; set; }
        public object DfltVal { get; set; }
    }

    [Serializable]
    public class PropDefInfo
    {
        public PropDef PropDef { get; set; }
        public string[] EntClassIds { get; set; }
    }

    public class PropInst
    {
        public long EntityId { get; set; }
        public long PropDefId { get; set; }
        public object Val { get; set; }
    }

    public class PropInstParam
    {
        public long PropDefId { get; set; }
        public object Val { get; set; }
    }

    public class PropInstParamArray
    {
        public PropInstParam[] Items { get; set; }
    }

    public class FileTransferHeader
    {
        public Guid Identity { get; set; }
        public string Extension { get; set; }
        public string Vault { get; set; }
        public Compression Compression { get; set; }
        public long UncompressedSize { get; set; }
        public bool IsComplete { get; set; }
    }

    // A bill of materials sent with a file (not kept here).
    public class BOM
    {
    }

    [Serializable]
    public class User
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class Group
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class GroupInfo
    {
        public Group Group { get; set; }
        public User[] Users { get; set; }
        public Group[] Groups { get; set; }
    }

    public class Permis
    {
        public long Id { get; set; }
        public string Descr { get; set; }
    }

    public class AccessPermis
    {
        public long Id { get; set; }
        public bool Val { get; set; }
    }

    // Who (a user or group id) may do what on an item in a life cycle state.
    public class ACE
    {
        public long UserGrpId { get; set; }
        public AccessPermis[] PermisArray { get; set; }
    }

    public class ACL
    {
        public long Id { get; set; }
        public ACE[] ACEArray { get; set; }
    }

    public class Session
    {
        public User User { get; set; }
    }

    public enum ReplicationState { Local, Replicated }

    public class Wkgrp
    {
        public long Id { get; set; }
        public string Name { get; set; }
        // One workgroup, not replicated.
        public ReplicationState ReplState { get; set; }
    }
}
