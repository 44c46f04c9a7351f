using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// Compare of a part with the same part of another project (the source, tempPrj) and merge of the differences
  /// the user selects. The plain part compares the drawing templates (*.dwt) and block drawings (*.dwg) kept beside
  /// its settings file; parts add their own kinds in their overrides.
  /// </summary>
  public abstract partial class Project
  {
    /// <summary>Lists the drawing templates that differ in diffs.SupportFileConflicts and the block drawings in diffs.BlockConflicts.</summary>
    public virtual void Compare(Project tempPrj, ProjectDiffs diffs)
    {
      Conflict templates = CompareDwt(tempPrj);
      if (null != templates && !diffs.SupportFileConflicts.ContainsKey(templates.Name))
        diffs.SupportFileConflicts.Add(templates.Name, templates);
      CompareBlocks(tempPrj, diffs);
    }

    /// <summary>Merges the selected differences; bCommit false leaves CommitMerge to the caller.</summary>
    public virtual void Merge(Project tempPrj, ProjectDiffs diffs, bool bCommit)
    {
      MergeDwt(tempPrj, diffs, diffs.SupportFileConflicts.Values);
      MergeBlocks(tempPrj, diffs);
      if (bCommit)
        CommitMerge(diffs);
    }

    /// <summary>Saves what the merge changed.</summary>
    public virtual void CommitMerge(ProjectDiffs diffs)
    {
      Save();
      diffs.WriteToLog(this.PartName + ": merge committed");
    }

    /// <summary>Lists the block drawings that differ in diffs.BlockConflicts.</summary>
    public void CompareBlocks(Project tempPrj, ProjectDiffs diffs)
    {
      foreach (Conflict c in CompareFolderFiles(tempPrj.ProjectDirectory, this.ProjectDirectory, "*.dwg", ConflictCategory.Block, diffs.IgnoreDeleted))
      {
        if (!diffs.BlockConflicts.ContainsKey(c.Name))
          diffs.BlockConflicts.Add(c.Name, c);
      }
    }

    public void MergeBlocks(Project tempPrj, ProjectDiffs diffs)
    {
      if (!SomethingSelected(diffs.BlockConflicts.Values))
        return;
      MergeFileConflicts(diffs, diffs.BlockConflicts.Values, ConflictCategory.Block);
    }

    /// <summary>The drawing templates that differ, as one conflict with a child per file; null when none differ.</summary>
    public Conflict CompareDwt(Project tempPrj)
    {
      List<Conflict> files = CompareFolderFiles(tempPrj.ProjectDirectory, this.ProjectDirectory, "*.dwt", ConflictCategory.Template, false);
      if (files.Count == 0)
        return null;
      return new Conflict()
      {
        Name = "Templates",
        Type = ConflictType.Modified,
        Category = ConflictCategory.Template,
        ChildConflicts = files.ToDictionary(x => x.Name),
      };
    }

    /// <summary>Merges the template conflicts among conflicts (those CompareDwt made) and marks them fixed.</summary>
    public void MergeDwt(Project tempPrj, ProjectDiffs diffs, IEnumerable<Conflict> conflicts)
    {
      foreach (Conflict c in conflicts)
      {
        if (c.Category != ConflictCategory.Template || c.Fixed || !c.Selected)
          continue;
        if (null == c.ChildConflicts)
        {
          MergeFileConflicts(diffs, new Conflict[] { c }, ConflictCategory.Template);
          continue;
        }
        MergeFileConflicts(diffs, c.ChildConflicts.Values, ConflictCategory.Template);
        c.Fixed = c.ChildConflicts.Values.All(x => x.Fixed);
      }
    }

    /// <summary>Whether any difference not yet merged is selected.</summary>
    public static bool SomethingSelected(IEnumerable<Conflict> conflicts)
    {
      return conflicts.Any(x => x.Selected && !x.Fixed);
    }

    /// <summary>Whether two files hold the same bytes.</summary>
    public static bool CompareFiles(string file1, string file2)
    {
      FileInfo info1 = new FileInfo(file1);
      FileInfo info2 = new FileInfo(file2);
      if (info1.Length != info2.Length)
        return false;
      return File.ReadAllBytes(file1).SequenceEqual(File.ReadAllBytes(file2));
    }

    /// <summary>Copies a file over another (its folder made); false when it cannot be written.</summary>
    public static bool CopyFile(string source, string target)
    {
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(source, target, true);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
      catch (UnauthorizedAccessException)
      {
        return false;
      }
    }

    /// <summary>Deletes a file; false when it cannot be deleted.</summary>
    public static bool DeleteFile(string file)
    {
      try
      {
        File.Delete(file);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
      catch (UnauthorizedAccessException)
      {
        return false;
      }
    }

    private static List<Conflict> CompareFolderFiles(string sourceDirectory, string targetDirectory, string pattern, ConflictCategory category, bool ignoreDeleted)
    {
      List<Conflict> conflicts = new List<Conflict>();
      if (Directory.Exists(sourceDirectory))
      {
        foreach (string source in Directory.GetFiles(sourceDirectory, pattern))
        {
          string name = Path.GetFileName(source);
          string target = Path.Combine(targetDirectory, name);
          if (!File.Exists(target))
            conflicts.Add(new FileConflict() { Name = name, Type = ConflictType.Added, Category = category, SourceName = source, TargetName = target });
          else if (!CompareFiles(source, target))
            conflicts.Add(new FileConflict() { Name = name, Type = ConflictType.Modified, Category = category, SourceName = source, TargetName = target });
        }
      }
      if (!ignoreDeleted && Directory.Exists(targetDirectory))
      {
        foreach (string target in Directory.GetFiles(targetDirectory, pattern))
        {
          string name = Path.GetFileName(target);
          if (!File.Exists(Path.Combine(sourceDirectory, name)))
            conflicts.Add(new FileConflict() { Name = name, Type = ConflictType.Deleted, Category = category, TargetName = target });
        }
      }
      return conflicts;
    }

    private static void MergeFileConflicts(ProjectDiffs diffs, IEnumerable<Conflict> conflicts, ConflictCategory category)
    {
      foreach (Conflict c in conflicts)
      {
        FileConflict fc = c as FileConflict;
        if (null == fc || fc.Category != category || fc.Fixed || !fc.Selected)
          continue;
        using (diffs.NewLogger(fc))
        {
          if (fc.Type == ConflictType.Deleted)
            fc.Fixed = DeleteFile(fc.TargetName);
          else
            fc.Fixed = CopyFile(fc.SourceName, fc.TargetName);
        }
      }
    }
  }
}
