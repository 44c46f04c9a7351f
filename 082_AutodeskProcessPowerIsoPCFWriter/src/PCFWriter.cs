/*
 * Writes a piping model as a line-based text file. Header lines start at the left margin, detail
 * lines are indented by four spaces, and fields are separated by the four-space TAB. Nothing here
 * enforces an order of calls: every method appends to the one StreamWriter opened in the
 * constructor and flushed and closed in Dispose. Across several models, split-mark end connections
 * with equal centre points are paired, and GetSplittedPipe picks the pipes on either side of such
 * pairs. WriteComponents and ContinuationToPCF then rewrite those pipes' end-point coordinates
 * from pipe geometry. Multi-port valve subcomponents are kept out of the general component loops
 * and written separately.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.Iso.PCFWriter;

public class PCFWriter : IDisposable
{
    /// <summary>
    /// The single stream every method writes to; output buffered here is only guaranteed to be
    /// flushed when Dispose runs.
    /// </summary>
    private readonly StreamWriter m_writer;

    public PCFWriter(string path)
    {
        m_writer = File.CreateText(path);
    }

    public void WriteHeader(string line)
    {
        m_writer.WriteLine(line);
    }

    public void WriteSubline(string line)
    {
        // Null or empty lines are dropped rather than written as a bare indent, so a key-pair
        // whose key and value are both null writes nothing.
        if (!string.IsNullOrEmpty(line))
            m_writer.WriteLine(TAB + line);
    }

    /// <summary>
    /// Write an end point with its diameter and connection type.
    /// </summary>
    public void WriteEndPoint(IsoPoint3d point)
    {
        string coords = GetPointString(point.Point);
        string diameter = point.Diameter.ToDefaultStyle();
        // A null connection type still leaves a trailing TAB after the diameter, with no value
        // following it.
        string connectionType = point.ConnectionType ?? string.Empty;
        WriteSubline($"END-POINT{TAB}{coords}{TAB}{diameter}{TAB}{connectionType}");
    }

    /// <summary>
    /// Write a center point.
    /// </summary>
    public void WriteCenterPoint(IsoPoint3d point)
    {
        string coords = GetPointString(point.Point);
        WriteSubline("CENTRE-POINT" + TAB + coords);
    }

    public void WriteCOORDS(Point3d point)
    {
        string coords = GetPointString(point);
        WriteSubline("CO-ORDS" + TAB + coords);
    }

    /// <summary>
    /// Write out a key-pair as an indented line; the key alone if the value is missing.
    /// </summary>
    public void WriteSublineKeyPair(string key, string value)
    {
        WriteSubline(KeyPairString(key, value));
    }

    /// <summary>
    /// Write out a key-pair as a line; the key alone if the value is missing.
    /// </summary>
    public void WritelineKeyPair(string key, string value)
    {
        // Unlike WriteSublineKeyPair, there is no indent and no empty check, so a null key with a
        // null value still writes a blank line.
        m_writer.WriteLine(KeyPairString(key, value));
    }

    /// <summary>
    /// Global output for the model's attributes.
    /// </summary>
    public void GlobalAttributesToPCF(IsoModel isoModel)
    {
        AttributeDictionary attributes = isoModel.GlobalAttributes;
        foreach (string key in attributes.AllKeys)
            WritelineKeyPair(key, attributes[key]);
    }

    /// <summary>
    /// Output pipeline reference attributes for use in component files (spool or base drawings).
    /// </summary>
    public void PipelineReferenceAttributesToPCF(IsoModel isoModel)
    {
        // The header carries the model's file name, and the attributes below it are indented
        // beneath it.
        WriteHeader("PIPELINE-REFERENCE" + TAB + isoModel.FileName);

        AttributeDictionary attributes = isoModel.PipelienReferenceAttributes;
        foreach (string key in attributes.AllKeys)
        {
            string value = attributes[key];
            WriteSublineKeyPair(key, value);
        }
    }

    /// <summary>
    /// Write out a PCF for all end endpoints.
    /// </summary>
    public void EndpointToPCF(IsoModel isoModel)
    {
        // Split-mark end connections are skipped here because ContinuationToPCF pairs them across
        // models. BlockText goes out through Write, so it must carry its own line breaks.
        foreach (EndConnection connection in isoModel.Components.Select(c => c.Model as EndConnection).Where(c => c != null).Where(c => !c.SplitMark))
        {
            m_writer.Write(connection.BlockText);
        }

        if (isoModel.Controller.Config.Settings.Split.Auto.SpoolSplit)
        {
            // In automatic spool split mode, a pipe with exactly one connection has an open end.
            // Each of its connection points with no connected component gets an END-POSITION-NULL
            // header followed by its coordinates.
            foreach (IsoComponent pipe in isoModel.Components.Where(c => c.Model is Pipe && isoModel.FindConnections(c).Count() == 1))
            {
                foreach (Point3d point in pipe.Model.GetConnectionPoints().Where(c => Util.OnConnectionPointFindConnectedComponent(isoModel, pipe, c) == null))
                {
                    WriteHeader("END-POSITION-NULL");
                    WriteCOORDS(point);
                }
            }
        }
    }

    /// <summary>
    /// Maps each split-mark end connection of sourceModel to the split-mark end connections in the
    /// other models that share its CenterPoint, taking at most one per model. sourceModel itself is
    /// skipped, and unpaired connections are left out, so a single-model list gives an empty
    /// dictionary.
    /// </summary>
    private Dictionary<EndConnection, List<EndConnectionInfo>> GetConnectionInfo(IsoModel sourceModel, List<IsoModel> models)
    {
        var endConnections = sourceModel.Components.Select(c => c.Model as EndConnection).Where(c => c != null && c.SplitMark);

        var connections = new Dictionary<EndConnection, List<EndConnectionInfo>>();
        foreach (EndConnection endConnection in endConnections)
        {
            var endConnectionInfo = new List<EndConnectionInfo>();
            foreach (IsoModel model in models)
            {
                if (model != sourceModel)
                {
                    EndConnection other = model.Components.Select(c => c.Model as EndConnection)
                        .FirstOrDefault(c => c != null && c.SplitMark && (c.CenterPoint == endConnection.CenterPoint));

                    if (other != null)
                        endConnectionInfo.Add(new EndConnectionInfo { Model = model, Connection = other });
                }
            }

            if (endConnectionInfo.Count > 0)
                connections.Add(endConnection, endConnectionInfo);
        }

        return connections;
    }

    /// <summary>
    /// Go through and write out the continuation stuff.
    /// </summary>
    public void ContinuationToPCF(IsoModel isoModel, List<IsoModel> models, List<IsoComponent> splittedPipes)
    {
        // Continuation output is produced only when automatic spool split is off; otherwise the
        // method writes nothing.
        if (!isoModel.Controller.Config.Settings.Split.Auto.SpoolSplit)
        {
            var connectionInfo = GetConnectionInfo(isoModel, models);

            var found = new List<IsoComponent>();

            foreach (KeyValuePair<EndConnection, List<EndConnectionInfo>> kvp in connectionInfo)
            {
                var others = new List<IsoComponent>();

                foreach (EndConnectionInfo info in kvp.Value)
                    FindRelated(Util.GetIsoComponent(info.Model, info.Connection), info.Model, others);

                // Union drops components already reached through an earlier connection, so each
                // one is written once.
                found = found.Union(others).ToList();

                // The pipeline reference comes from the first annotation text connected to this
                // model's end connection. Without one, no END-CONNECTION-PIPELINE block is
                // written, but the related components are still collected.
                AnnotationText text = isoModel.FindRelated(RelationType.Connected, Util.GetIsoComponent(isoModel, kvp.Key))
                    .Select(c => c.Model as AnnotationText)
                    .FirstOrDefault();

                if (text != null)
                {
                    WriteHeader("END-CONNECTION-PIPELINE");
                    WriteCOORDS(kvp.Key.CenterPoint);
                    string[] parts = text.Content.Split(new string[] { @"\P" }, StringSplitOptions.None);
                    // Takes the second line of the annotation when the content has a "\P"
                    // paragraph break, otherwise the first, and uses its second space-separated
                    // word as the pipeline name. A line with no second word gives an empty
                    // pipeline reference.
                    string pipeline = (parts.Length > 1 ? parts[1] : parts[0]).Split(' ').ElementAtOrDefault(1);
                    WriteSublineKeyPair("PIPELINE-REFERENCE", pipeline ?? "");
                }
            }

            // Each component that FilterMPVStuff keeps is written and followed by an indented
            // CONTINUATION line. Split pipes are rewritten by WriteSplittedPipe.
            foreach (IsoComponent c in found.Where(c => !FilterMPVStuff(models, c)))
            {
                if (splittedPipes != null && splittedPipes.Contains(c))
                    WriteSplittedPipe(c.Model);
                else
                    m_writer.Write(c.Model.BlockText);

                WriteSubline("CONTINUATION");
            }

            // Multi-port valve subcomponents are grouped by ParentMPVID, and only the first of
            // each group is written, so a valve reached through several subcomponents gives one
            // block.
            foreach (IGrouping<int, IsoComponent> group in found
                .Where(c => Util.IsMPVSubComponent(c.Model))
                .GroupBy(c => (c.Model as MultiPortValveSubComponent).ParentMPVID))
            {
                IsoComponent parent = group.FirstOrDefault();
                if (parent != null)
                {
                    m_writer.Write(parent.Model.BlockText);
                    WriteSubline("CONTINUATION");
                }
            }

            // Last, this model's own continuation components and pipe split marks are written
            // unchanged.
            foreach (IsoComponent c in isoModel.Components.Where(c => Util.IsContinuationComponent(c) || Util.IsPipeSplitMark(c.Model)))
                m_writer.Write(c.Model.BlockText);
        }
    }

    /// <summary>
    /// Write out the components excluding continuation entries and end connections.
    /// Output to the writer member.
    /// </summary>
    public void WriteComponents(IsoModel isoModel, List<IsoComponent> splittedPipes)
    {
        // End connections are left out here; EndpointToPCF and ContinuationToPCF write them.
        IEnumerable<Component> components = isoModel.Components.Select(c => c.Model).Where(c => !Util.IsEndConnection(c));

        // search multi port valves an insert representation to file
        foreach (IsoComponent ic in Util.GetAllMultiPortValves(isoModel))
        {
            var mpv = ic.Representation as MultiPortValve;
            if (mpv != null)
            {
                var subComp = mpv.SubComponents.FirstOrDefault();
                // Only the first subcomponent of each valve representation is written, and not
                // when it lies on the "Continuation" layer.
                if (subComp != null && subComp.LayerName != "Continuation")
                    m_writer.Write(subComp.BlockText);
            }
        }

        foreach (Component component in components)
        {
            IsoComponent ic = Util.GetIsoComponent(isoModel, component);
            // The list holds only this model, so the filter checks relations within it.
            if (FilterMPVStuff(new List<IsoModel> { isoModel }, ic))
                continue;

            if (splittedPipes != null && splittedPipes.Contains(ic))
                WriteSplittedPipe(component);
            else
                m_writer.Write(component.BlockText);
        }
    }

    private void WriteSplittedPipe(Component pipeComp)
    {
        // überprüfen
        Pipe pipe = pipeComp as Pipe;
        if (pipe == null)
            return;

        // Rohr Objekt aufsplitten
        string[] parts = pipe.BlockText.Split(new char[] { '\r', '\n' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string newBlockText;

        // if header, start and end points
        if (parts.Count() == 3)
        {
            // start object
            Point3d neuP = pipe.Start.Point;

            for (int i = 1; i < 3; i++)
            {
                // 1 = Start, 2 = Ende
                if (i == 2)
                    neuP = pipe.End.Point;

                // split
                String[] linei = parts[i].Split(new string[] { TAB }, StringSplitOptions.RemoveEmptyEntries);

                // A line needs more than four fields, meaning the keyword, three coordinates and
                // at least one more, to be rewritten; shorter lines are kept as they were.
                if (linei.Count() > 4)
                {
                    // replace Coordinate
                    linei[1] = neuP.X.ToDefaultStyle();
                    linei[2] = neuP.Y.ToDefaultStyle();
                    linei[3] = neuP.Z.ToDefaultStyle();

                    // REBUILD!
                    parts[i] = String.Empty;
                    foreach (string coord in linei)
                    {
                        // Every rebuilt field, keyword included, is preceded by TAB, which
                        // restores the indent the split removed; wider gaps in the source become
                        // four spaces.
                        parts[i] = parts[i] + TAB + coord;
                    }
                }

            }
        }

        // rebuld new component
        newBlockText = String.Empty;
        for (int i = 0; i < parts.Count(); i++)
        {
            if (i == 0)
                newBlockText = parts[0];
            else
                newBlockText = newBlockText + "\r\n" + parts[i];
        }

        // write component to stream
        m_writer.Write(newBlockText);
    }

    /// <summary>
    /// For each paired split mark, collects the first pipe mechanically related to each partner
    /// model's end connection. This model's own related pipe is added after them only if at least
    /// one partner pipe was found. No duplicate check is made. The result suits the splittedPipes
    /// parameters of WriteComponents and ContinuationToPCF.
    /// </summary>
    public List<IsoComponent> GetSplittedPipe(IsoModel isoModel, List<IsoModel> models)
    {
        var connectionInfo = GetConnectionInfo(isoModel, models);
        var found = new List<IsoComponent>();

        foreach (var kvp in connectionInfo)
        {
            var ic = Util.GetIsoComponent(isoModel, kvp.Key);
            // only pipes
            var pipeComp = isoModel.FindRelated(RelationType.Mechanical, ic).Where(c => c.Model is Pipe).FirstOrDefault();
            if (pipeComp != null)
            {
                IsoComponent toAdd = null;
                var others = kvp.Value;
                var added = false;
                foreach (EndConnectionInfo info in others)
                {
                    var xyz = info.Model;
                    var icx = Util.GetIsoComponent(xyz, info.Connection);

                    // only pipes
                    toAdd = xyz.FindRelated(RelationType.Mechanical, icx).Where(c => c.Model is Pipe).FirstOrDefault();

                    if (toAdd != null)
                    {
                        added = true;
                        found.Add(toAdd);
                    }
                }

                if (added)
                    found.Add(pipeComp);
            }
        }

        return found;
    }

    /// <summary>
    /// Depth-first walk over mechanical relations that skips end connections. Pipes are added but
    /// not expanded, so each branch stops at its first pipe. The Contains check keeps a component
    /// from being visited twice, which also ends cycles.
    /// </summary>
    private void FindRelated(IsoComponent component, IsoModel model, List<IsoComponent> finds)
    {
        foreach (IsoComponent c in model.FindRelated(RelationType.Mechanical, component).Where(c => !Util.IsEndConnection(c.Model)))
        {
            if (!finds.Contains(c))
            {
                finds.Add(c);

                if (string.Compare(c.Model.OrigClassName, "pipe", StringComparison.OrdinalIgnoreCase) != 0)
                    FindRelated(c, model, finds);
            }
        }
    }

    /// <summary>
    /// Find all materials and store the "head" material block to stream.
    /// </summary>
    /// <param name="isoModel"></param>
    public void MaterialToPCF(IsoModel isoModel)
    {
        // search for all equal Code elements and take the first found
        IEnumerable<PipeRunComponent> components = from c in isoModel.Components.Select(c => c.Model).OfType<PipeRunComponent>()
                                                   where !string.IsNullOrEmpty(c.Code)
                                                   group c by c.Code into grp
                                                   select grp.FirstOrDefault() into first
                                                   where first != null
                                                   select first;

        // The MATERIALS header is written even when no component has a code, and codes missing
        // from Materials are skipped silently.
        WriteHeader("MATERIALS");

        // There is one entry per distinct non-empty Code, in first-seen order, since
        // Enumerable.GroupBy keeps the order in which keys first appear.
        foreach (PipeRunComponent component in components)
        {
            if (isoModel.Materials.ContainsKey(component.Code))
            {
                WriteHeader("ITEM-CODE" + TAB + component.Code);
                AttributeDictionary attributes = isoModel.Materials[component.Code];

                foreach (string key in attributes.AllKeys)
                    WriteSublineKeyPair(key, attributes[key]);
            }
        }
    }

    private string GetPointString(Point3d point)
    {
        string x = point.X.ToDefaultStyle();
        string y = point.Y.ToDefaultStyle();
        string z = point.Z.ToDefaultStyle();

        // Coordinates are joined by TAB with no indent; callers prepend the keyword, and
        // WriteSubline adds the indent.
        return $"{x}{TAB}{y}{TAB}{z}";
    }

    private bool FilterMPVStuff(List<IsoModel> models, IsoComponent comp)
    {
        // Returns false, keeping the component, when no model in the list contains it.
        IsoModel parentModel = models.FirstOrDefault(c => c.Components.Contains(comp));

        if (parentModel == null)
            return false;

        if (Util.IsMPVSubComponent(comp.Model))
            return true;

        // All is true on an empty sequence, so a component with no mechanical relations is
        // filtered out as well.
        if (parentModel.FindRelated(RelationType.Mechanical, comp).All(c => Util.IsMPVSubComponent(c.Model)))
            return true;

        return false;
    }

    /// <summary>
    /// Helper to combine key and value separated by TAB, or the key alone if the value is missing.
    /// </summary>
    private string KeyPairString(string key, string value)
    {
        // For example, ("ITEM-CODE", "A1") gives "ITEM-CODE    A1", while an empty value still
        // gives the key plus a trailing TAB.
        if (value != null)
            return key + TAB + value;

        // A null key with a null value gives an empty string, which WriteSubline then drops.
        return key ?? "";
    }

    public StreamWriter Writer
    {
        // Text written through this same writer lands in the stream between this class's own
        // lines.
        get { return m_writer; }
    }

    public string TAB
    {
        // A new four-space string is built on each access; Intern returns the one shared instance
        // for that value.
        get { return string.Intern(new String(' ', 4)); }
    }

    #region IDisposable Support

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes a second Dispose call do nothing, so the writer is flushed and closed
        // only once.
        if (!disposedValue)
        {
            if (disposing)
            {
                m_writer.Flush();
                m_writer.Dispose();
            }

            disposedValue = true;
        }
    }

    #endregion IDisposable Support

    private bool disposedValue = false;

    public void Dispose()
    {
        Dispose(true);
    }
}
