// Stand-in for the CAD host's command line editor (Autodesk.AutoCAD.EditorInput.Editor): each prompt writes its
// message to HostConsole.Out and reads one answer line from HostConsole.In (end of input cancels). Entities are
// answered by handle (hex), points as x,y[,z], selections as handles separated by spaces or "ALL".
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        private ObjectId[] m_impliedSelection = new ObjectId[0];

        internal Editor(Document document) { Document = document; }

        public Document Document { get; }
        public bool IsQuiescent => string.IsNullOrEmpty(Document.CommandInProgress);
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>The viewport entity of the current layout viewport; null while model space is tiled.</summary>
        public DatabaseServices.ObjectId CurrentViewportObjectId { get; set; }

        public void WriteMessage(string message, params object[] parameter)
        {
            HostConsole.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, parameter));
            HostConsole.Out.Flush();
        }

        /// <summary>Writes the prompt, reads one answer line (null at end of input) and echoes it.</summary>
        private static string Ask(string prompt)
        {
            HostConsole.Out.Write("\n" + (prompt ?? string.Empty).TrimStart('\n') + (prompt != null && prompt.TrimEnd().EndsWith(":", StringComparison.Ordinal) ? " " : ": "));
            string answer = HostConsole.In.ReadLine();
            HostConsole.Out.WriteLine(answer ?? "*Cancel*");
            return answer?.Trim();
        }

        private static PromptResult KeywordOrNull(PromptOptions options, string answer)
        {
            string keyword = options.Keywords.Match(answer);
            return keyword == null ? null : new PromptResult(PromptStatus.Keyword, keyword);
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = Ask(options.Text);
            if (answer == null)
                return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0 && options.UseDefaultValue)
                return new PromptResult(PromptStatus.OK, options.DefaultValue);
            // With AllowSpaces off, a space ends the answer, as in AutoCAD, where it acts like
            // Enter; here the rest of the line is dropped, so "ab cd" gives "ab".
            if (!options.AllowSpaces && answer.Contains(" "))
                answer = answer.Substring(0, answer.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options)
        {
            string answer = Ask(options.Text);
            if (answer == null)
                return new PromptFileNameResult(PromptStatus.Cancel, null);
            if (answer.Length == 0)
                answer = Path.GetFileName(options.InitialFileName ?? string.Empty);
            if (answer.Length == 0)
                return new PromptFileNameResult(PromptStatus.None, null);
            return new PromptFileNameResult(PromptStatus.OK, Path.IsPathRooted(answer) ? answer : Path.Combine(options.InitialDirectory ?? string.Empty, answer));
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var options = new PromptKeywordOptions(message);
            foreach (string keyword in globalKeywords)
                options.Keywords.Add(keyword);
            return GetKeywords(options);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptResult(PromptStatus.Cancel, null);
                if (answer.Length == 0)
                {
                    if (options.Keywords.Default != null)
                        return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone)
                        return new PromptResult(PromptStatus.None, string.Empty);
                }
                string keyword = options.Keywords.Match(answer);
                if (keyword != null)
                    return new PromptResult(PromptStatus.OK, keyword);
                if (options.AllowArbitraryInput)
                    return new PromptResult(PromptStatus.OK, answer);
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptIntegerResult(PromptStatus.Cancel, null, 0);
                if (answer.Length == 0)
                {
                    if (options.UseDefaultValue)
                        return new PromptIntegerResult(PromptStatus.OK, null, options.DefaultValue);
                    if (options.AllowNone)
                        return new PromptIntegerResult(PromptStatus.None, null, 0);
                }
                if (KeywordOrNull(options, answer) is PromptResult keyword)
                    return new PromptIntegerResult(PromptStatus.Keyword, keyword.StringResult, 0);
                if (int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                    && value >= options.LowerLimit && value <= options.UpperLimit
                    && (options.AllowZero || value != 0) && (options.AllowNegative || value >= 0))
                    return new PromptIntegerResult(PromptStatus.OK, null, value);
                WriteMessage("\nRequires an integer value.");
            }
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                if (answer.Length == 0)
                {
                    if (options.UseDefaultValue)
                        return new PromptDoubleResult(PromptStatus.OK, null, options.DefaultValue);
                    if (options.AllowNone)
                        return new PromptDoubleResult(PromptStatus.None, null, 0);
                }
                if (KeywordOrNull(options, answer) is PromptResult keyword)
                    return new PromptDoubleResult(PromptStatus.Keyword, keyword.StringResult, 0);
                if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out double value)
                    && (options.AllowZero || value != 0) && (options.AllowNegative || value >= 0))
                    return new PromptDoubleResult(PromptStatus.OK, null, value);
                WriteMessage("\nRequires a numeric value.");
            }
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptPointResult(PromptStatus.Cancel, null, Point3d.Origin);
                if (answer.Length == 0 && options.AllowNone)
                    return new PromptPointResult(PromptStatus.None, null, Point3d.Origin);
                if (KeywordOrNull(options, answer) is PromptResult keyword)
                    return new PromptPointResult(PromptStatus.Keyword, keyword.StringResult, Point3d.Origin);
                if (TryParsePoint(answer, out Point3d point))
                    return new PromptPointResult(PromptStatus.OK, null, point);
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        internal static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            string[] parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3)
                return false;
            var values = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            point = new Point3d(values);
            return true;
        }

        private ObjectId FindByHandle(string text)
        {
            try
            {
                return Document.Database.TryGetObjectId(Handle.Parse(text), out ObjectId id) && !id.IsErased ? id : ObjectId.Null;
            }
            catch (FormatException)
            {
                return ObjectId.Null;
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null, Point3d.Origin);
                if (answer.Length == 0 && options.AllowNone)
                    return new PromptEntityResult(PromptStatus.None, null, ObjectId.Null, Point3d.Origin);
                if (KeywordOrNull(options, answer) is PromptResult keyword)
                    return new PromptEntityResult(PromptStatus.Keyword, keyword.StringResult, ObjectId.Null, Point3d.Origin);
                ObjectId id = FindByHandle(answer);
                if (id.IsNull || !(id.Object is Entity entity))
                {
                    WriteMessage("\nNothing selected.");
                    continue;
                }
                // AllowObjectOnLockedLayer is not checked here, so an entity on a locked layer is
                // accepted; AutoCAD rejects such a pick when that option is false.
                if (!options.Allows(entity))
                {
                    WriteMessage("\n" + options.RejectMessage);
                    continue;
                }
                Point3d picked = Point3d.Origin;
                // In AutoCAD, PickedPoint is where the cursor picked the entity; here it is the
                // lower corner of the entity's extents, or the origin when the extents cannot be
                // computed.
                try { picked = entity.GeometricExtents.MinPoint; } catch (Runtime.Exception) { }
                return new PromptEntityResult(PromptStatus.OK, null, id, picked);
            }
        }

        private IEnumerable<ObjectId> CurrentSpaceEntities() =>
            ((BlockTableRecord)Document.Database.CurrentSpaceId.Object).Entities().Select(e => e.ObjectId);

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);

        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string answer = Ask(options.MessageForAdding);
            if (answer == null)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            IEnumerable<ObjectId> ids = answer.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                ? CurrentSpaceEntities()
                : answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(FindByHandle).Where(id => !id.IsNull && id.Object is Entity);
            // RejectObjectsOnLockedLayers and the options' keywords are not applied here: entities
            // on locked layers are kept, and a keyword answer is only looked up as a handle.
            // AutoCAD honours both.
            List<ObjectId> selected = ids.Where(id => filter == null || filter.Accepts((Entity)id.Object)).Distinct().ToList();
            if (options.SingleOnly && selected.Count > 1)
                selected = selected.Take(1).ToList();
            WriteMessage(selected.Count + " found");
            return selected.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        /// <summary>The current space's entities whose extents reach into the window (in plan).</summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2)
        {
            double minX = Math.Min(pt1.X, pt2.X), maxX = Math.Max(pt1.X, pt2.X), minY = Math.Min(pt1.Y, pt2.Y), maxY = Math.Max(pt1.Y, pt2.Y);
            List<ObjectId> selected = CurrentSpaceEntities().Where(id =>
            {
                try
                {
                    Extents3d ext = ((Entity)id.Object).GeometricExtents;
                    return ext.MinPoint.X <= maxX && ext.MaxPoint.X >= minX && ext.MinPoint.Y <= maxY && ext.MaxPoint.Y >= minY;
                }
                catch (Runtime.Exception)
                {
                    return false;
                }
            }).ToList();
            return selected.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            List<ObjectId> selected = CurrentSpaceEntities().Where(id => filter == null || filter.Accepts((Entity)id.Object)).ToList();
            return selected.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        public PromptSelectionResult SelectImplied() =>
            m_impliedSelection.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(m_impliedSelection));

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            m_impliedSelection = selectedObjects ?? new ObjectId[0];
            OnImpliedSelectionSet(m_impliedSelection);
        }

        public void SetImpliedSelection(SelectionSet selectionSet) => SetImpliedSelection(selectionSet?.GetObjectIds());

        /// <summary>One sample of the jig from the command line; Update runs unless the sample was cancelled.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            SamplerStatus status = jig.RunSampler(prompts);
            if (status == SamplerStatus.Cancel || prompts.LastStatus == PromptStatus.Cancel)
                return new PromptResult(PromptStatus.Cancel, null);
            if (prompts.LastStatus == PromptStatus.None)
                return new PromptResult(PromptStatus.None, null);
            jig.RunUpdate();
            return new PromptResult(PromptStatus.OK, null);
        }

        /// <summary>
        /// Regen, UpdateScreen and UpdateTiledViewportsFromDatabase do nothing in this stub. In
        /// AutoCAD they regenerate the drawing, redraw the screen and load the tiled views from the
        /// viewport table.
        /// </summary>
        public void Regen() { }

        public void UpdateScreen() { }

        public void UpdateTiledViewportsFromDatabase() { }
    }
}
